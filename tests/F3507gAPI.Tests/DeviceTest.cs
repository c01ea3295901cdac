using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The device is one object per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace F3507gAPI.Tests
{
    /// <summary>
    /// Base of the tests: writes the stand-in module's settings for one test, opens the API on
    /// them and closes it when the test ends. Profiles go to a folder of the test run.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        private static readonly string[] Defaults =
        {
            "module.present=1", "module.imei=354112030123456", "module.model=F3507g", "module.firmware=R1D06",
            "module.firmware.date=2008-10-14", "module.hardware=HW 1.2", "module.driver=5.2.1.12",
            "boot.delay.ms=20", "reset.delay.ms=100",
            "sim.present=1", "sim.imsi=240081234567890", "sim.iccid=89460800001234567890", "sim.msisdn=+46701234567",
            "sim.mnc.length=2", "sim.spn=Telenor", "sim.spn.condition=1", "sim.plmns=24008,24006",
            "sim.pin=1234", "sim.puk=12345678", "sim.pin.lock=0",
            "radio.on=1", "radio.level=1", "radio.wdisable=0",
            "network.1=24008,Telenor SE,Telenor,Umts,0A1B2C3D,4", "network.2=24001,TELIA,Telia,Hsdpa,00C0FFEE,3",
            "network.3=24007,Tele2 SE,Tele2,Edge,00001234,2,forbidden",
            "apns=internet.telenor.se,online.telia.se", "connection.rx.rate=20000", "connection.tx.rate=4000",
            "connection.statistics.ms=100", "gps.present=1", "gps.port=7", "gps.interval=1",
            "sms.delay.ms=100", "sms.1=+46709876543,2026-12-18 09:30:00,Welcome", "sms.2=+46705551234,2026-12-18 10:15:00,Hello, B"
        };

        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "F3507gAPI.Tests." + Environment.UserName);

        protected CalvalinWirelessDevice Device = new CalvalinWirelessDevice();

        /// <summary>Each test starts without stored profiles.</summary>
        protected DeviceTest()
        {
            foreach (string profiles in Directory.GetFiles(Folder, "config*", SearchOption.AllDirectories))
            {
                File.Delete(profiles);
            }
        }

        static DeviceTest()
        {
            // Profiles are written to the user's application data folder: one of this run's.
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
        }

        /// <summary>Opens the API on the default settings changed by "key=value" entries ("key=" drops one).</summary>
        protected void Open(params string[] settings)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string entry in Defaults.Concat(settings))
            {
                values[entry.Substring(0, entry.IndexOf('='))] = entry.Substring(entry.IndexOf('=') + 1);
            }
            string file = Path.Combine(Folder, "module.settings");
            File.WriteAllLines(file, values.Where(v => v.Value != "").Select(v => v.Key + "=" + v.Value));
            Environment.SetEnvironmentVariable("F3507GAPI_MODULE_SETTINGS", file);
            Assert.Equal(0, Device.Open());
        }

        /// <summary>Opens the API and waits until the module and its SIM have reported in.</summary>
        protected void OpenReady(params string[] settings)
        {
            Open(settings);
            int err = -1;
            WaitFor(() => { Device.GetIMEI(ref err); return err == 0; });
            // Past Initializing the SIM's state is known; 1001 (retry soon) until its files are read.
            WaitFor(() => { Device.GetIMSI(ref err); return Device.GetCurrentState() > RadioState.Initializing && err != 1001; });
        }

        /// <summary>Opens the API and waits until the module is registered on a network.</summary>
        protected void OpenRegistered(params string[] settings)
        {
            OpenReady(settings);
            int err = -1;
            WaitFor(() => Device.GetNetworkStatus(ref err).hasService);
        }

        internal static void WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Device.Close();
        }
    }

    /// <summary>Keeps the events of one kind that reach a callback.</summary>
    internal class Recorder<T>
    {
        private readonly List<T> events = new List<T>();

        internal void Add(object sender, T e)
        {
            lock (events)
            {
                events.Add(e);
            }
        }

        internal T[] All
        {
            get { lock (events) { return events.ToArray(); } }
        }

        /// <summary>Waits for an event that matches and returns the first one.</summary>
        internal T WaitFor(Func<T, bool> match)
        {
            DeviceTest.WaitFor(() => All.Any(match));
            return All.First(match);
        }
    }
}
