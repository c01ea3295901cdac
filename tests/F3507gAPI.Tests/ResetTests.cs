/*
 * Tests that a reset restarts the module while keeping the open session, its registered callbacks
 * and other open objects working. It also checks that a reset ends an open connection. The first
 * test resets once through Core_CalvalinWirelessDevice, with a session got from GetCalvalinDevice,
 * before any callbacks exist.
 */
using System.Threading;
using Xunit;

namespace F3507gAPI.Tests
{
    public class ResetTests : DeviceTest
    {
        [Fact]
        public void ResetBringsTheSessionAndItsCallbacksBack()
        {
            // The module resets when no reset subscriber is there too.
            int session = 0;
            // session is passed by ref. The Close in finally releases the core object even when
            // the assert fails.
            Core_CalvalinWirelessDevice core = Core_CalvalinWirelessDevice.GetCalvalinDevice(ref session);
            try
            {
                Assert.Equal(0, core.Reset());
            }
            finally
            {
                core.Close();
            }

            OpenReady();
            Recorder<RadioEventArgs> radio = new Recorder<RadioEventArgs>();
            Device.RegisterCallback(EventType.RadioEvent, new RadioEventhandler(radio.Add));
            Device.StartNotify(EventType.RadioEvent);

            Assert.Equal(0, Device.Reset());
            int err = -1;
            // GetIMEI is polled until err is 0, which marks the module as answering again. The
            // radio event that follows comes from a callback registered before the reset.
            WaitFor(() => { Device.GetIMEI(ref err); return err == 0; });
            Assert.Equal(0, Device.SetRadioState(false));
            radio.WaitFor(e => !e.IsOn);
        }

        [Fact]
        public void ResetEndsTheConnectionAndRefusesOpen()
        {
            OpenRegistered();
            Recorder<ConnectionStatusEventArgs> status = new Recorder<ConnectionStatusEventArgs>();
            Device.RegisterCallback(EventType.ConnectionStatusEvent, new ConnectionStatusEventhandler(status.Add));
            Device.StartNotify(EventType.ConnectionStatusEvent);
            int err = -1;
            // The new profile is made current before Connect, which uses it.
            Device.SetCurrentProfile(Device.AddProfile(new Profile { profileName = "Reset", apn = "internet.telenor.se", authenticationProtocols = "00001" }, ref err));
            Assert.Equal(0, Device.Connect(ConnectionType.Ndis));
            status.WaitFor(e => e.State == ConnectionState.Connected);

            int reset = -1;
            // Reset runs on its own thread, and the sleep lets it get under way. While it runs,
            // Open on this object returns 1004 and on a new object returns 1101.
            Thread resetting = new Thread(() => reset = Device.Reset());
            resetting.Start();
            Thread.Sleep(1000);
            Assert.Equal(1004, Device.Open());
            Assert.Equal(1101, new CalvalinWirelessDevice().Open());
            resetting.Join();

            Assert.Equal(0, reset);
            // The reset drops the connection; afterwards GetDataCounters sets err to 1500.
            status.WaitFor(e => e.State == ConnectionState.Disconnected);
            WaitFor(() => Device.GetNetworkStatus(ref err).hasService);
            Device.GetDataCounters(ref err);
            Assert.Equal(1500, err);
        }

        [Fact]
        public void AnotherObjectKeepsItsGpsEventsAfterAReset()
        {
            OpenRegistered();
            // The second object opens on its own and is reset only through Device. Its GPS
            // callback still fires, with the FixInterval given to EnableGPS.
            CalvalinWirelessDevice other = new CalvalinWirelessDevice();
            Assert.Equal(0, other.Open());
            Recorder<GPSModeChangedEventArgs> modes = new Recorder<GPSModeChangedEventArgs>();
            other.RegisterCallback(EventType.GPSModeChangedEvent, new GPSModeChangedEventhandler(modes.Add));
            other.StartNotify(EventType.GPSModeChangedEvent);

            Assert.Equal(0, Device.Reset());
            int err = -1;
            WaitFor(() => other.GetNetworkStatus(ref err).hasService);
            Assert.Equal(0, other.EnableGPS(GPSMode.Standalone, 4));
            Assert.Equal(4, modes.WaitFor(e => e.Mode == GPSMode.Standalone).FixInterval);
            other.Close();
        }
    }
}
