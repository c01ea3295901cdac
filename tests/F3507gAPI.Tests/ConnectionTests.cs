/*
 * Exercises the profile and connection calls of CalvalinWirelessDevice against the module settings
 * written by DeviceTest: storing, changing and deleting profiles, making one current, connecting
 * over NDIS, and the error codes each call returns when its precondition is not met. Most tests
 * open to a registered state, make a profile current with UseProfile, connect, then follow status
 * or counters through Recorder callbacks or by polling with WaitFor. Only APNs listed in the
 * default apns setting connect; for any other, Connect still returns 0 and the refusal comes later
 * as an event.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace F3507gAPI.Tests
{
    public class ConnectionTests : DeviceTest
    {
        /// <summary>
        /// Every profile here has the same user, password and five-character protocol string;
        /// ConnectHandsTheProfileToTheCard looks for exactly these in the log, and
        /// ProfileCallsRefuseBadProfiles changes one field at a time from this valid base.
        /// </summary>
        private static Profile NewProfile(string name, string apn)
        {
            return new Profile { profileName = name, apn = apn, name = "carol", password = "secret", authenticationProtocols = "00111" };
        }

        /// <summary>
        /// GetProfileList returns a non-generic ArrayList; Cast throws if any element is not a
        /// Profile.
        /// </summary>
        private static Profile[] Profiles(ArrayList list)
        {
            return list.Cast<Profile>().ToArray();
        }

        /// <summary>Adds a profile, makes it current and waits until a connection may start.</summary>
        private int UseProfile(string name, string apn)
        {
            // err starts at -1 so the assertion below passes only if AddProfile really set it to
            // 0.
            int err = -1;
            int id = Device.AddProfile(NewProfile(name, apn), ref err);
            Assert.Equal(0, err);
            // Connect gives 1300 when no profile is current, as ConnectRefusesWhatCannotBeDone
            // shows, so every connecting test goes through this step first.
            Assert.Equal(0, Device.SetCurrentProfile(id));
            return id;
        }

        [Fact]
        public void ProfilesAreKeptAcrossSessions()
        {
            OpenReady();
            int err = -1;
            int id = Device.AddProfile(NewProfile("Work", "internet.telenor.se"), ref err);
            Assert.Equal(0, err);
            // A stored profile gets a positive id; DeleteProfile(0) is refused with 1303 in
            // ProfileCallsRefuseBadProfiles.
            Assert.True(id > 0);
            // Single fails unless exactly one listed profile has the new id; the DeviceTest
            // constructor deletes the stored config files, so none are left over from another
            // test.
            Profile added = Profiles(Device.GetProfileList(ref err)).Single(p => p.id == id);
            Assert.Equal("Work", added.profileName);
            Assert.Equal("internet.telenor.se", added.apn);
            Assert.Equal("00111", added.authenticationProtocols);

            Profile changed = added;
            changed.apn = "online.telia.se";
            // ModifyProfile finds the stored profile by its id; an id no profile has gives 1301 in
            // ProfileCallsRefuseBadProfiles.
            Assert.Equal(0, Device.ModifyProfile(changed));
            // The profile's listeners see the chosen profile from the first notice on.
            int session = 0;
            // Reaches the core object behind the open API so the test can watch its
            // ConnectionProfileManager directly; it is closed right after SetCurrentProfile, with
            // no wait, so the assertions count only notices raised during that call.
            Core_CalvalinWirelessDevice core = Core_CalvalinWirelessDevice.GetCalvalinDevice(ref session);
            List<string> seen = new List<string>();
            // The handler reads ActiveProfile when each notice arrives, so a notice raised before
            // the switch would record another name, or null through ?., and fail the Assert.All
            // below.
            core.ConnectionProfileManager.ProfileEventHandler += (sender, e) => seen.Add(core.ConnectionProfileManager.ActiveProfile?.Name);
            Assert.Equal(0, Device.SetCurrentProfile(id));
            core.Close();
            // NotEmpty guards the Assert.All below, which would pass on an empty list.
            Assert.NotEmpty(seen);
            Assert.All(seen, name => Assert.Equal("Work", name));
            CurrentProfile current = Device.GetCurrentProfile(ref err);
            Assert.Equal(0, err);
            Assert.Equal(id, current.id);
            Assert.Equal("online.telia.se", current.apn);

            Device.Close();
            // A fresh object holds no profiles in memory, so the one read back here can only come
            // from the config folder DeviceTest points XDG_CONFIG_HOME at.
            Device = new CalvalinWirelessDevice();
            Open();
            // Reading the operator list leaves no file open.
            File.Open("test.txt", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            // The APN set by ModifyProfile survives closing and reopening.
            Assert.Equal("online.telia.se", Profiles(Device.GetProfileList(ref err)).Single(p => p.id == id).apn);
            Assert.Equal(0, Device.DeleteProfile(id));
            Assert.DoesNotContain(Profiles(Device.GetProfileList(ref err)), p => p.id == id);
        }

        [Fact]
        public void DataConnectionComesUpCountsAndGoesDown()
        {
            // Connecting needs network service, so this test starts from OpenRegistered rather
            // than OpenReady.
            OpenRegistered();
            Recorder<ConnectionStatusEventArgs> status = new Recorder<ConnectionStatusEventArgs>();
            Recorder<ConnectionStatisticsEventArgs> statistics = new Recorder<ConnectionStatisticsEventArgs>();
            Device.RegisterCallback(EventType.ConnectionStatusEvent, new ConnectionStatusEventhandler(status.Add));
            Device.RegisterCallback(EventType.ConnectionStatisticsEvent, new ConnectionStatisticsEventhandler(statistics.Add));
            // A registered callback receives nothing until StartNotify switches its kind on, as
            // EventsTests checks.
            Device.StartNotify(EventType.ConnectionStatusEvent);
            Device.StartNotify(EventType.ConnectionStatisticsEvent);
            UseProfile("Data", "internet.telenor.se");

            Assert.Equal(0, Device.Connect(ConnectionType.Ndis));
            // Recorder.WaitFor polls for up to five seconds and returns the first match, while
            // every earlier state stays in status.All for the next check.
            ConnectionStatusEventArgs connected = status.WaitFor(e => e.State == ConnectionState.Connected);
            Assert.Equal(0, connected.ErrorCode);
            Assert.Equal(ConnectionType.Ndis, connected.ConnectionType);
            Assert.Contains(status.All, e => e.State == ConnectionState.ConnectingAuthenticating);
            // With the default rx and tx rates and statistics every 100 ms, the first event that
            // shows received bytes must also show sent bytes.
            Assert.True(statistics.WaitFor(e => e.RxBytes > 0).TxBytes > 0);

            int err = -1;
            DataCount first = Device.GetDataCounters(ref err);
            Assert.Equal(0, err);
            // The counters are read again until they pass the first reading, showing they keep
            // growing while connected.
            WaitFor(() => Device.GetDataCounters(ref err).RxBytes > first.RxBytes);

            // SetupRasParameters returns 0 even while an NDIS connection is up.
            Assert.Equal(0, Device.SetupRasParameters());
            Assert.Equal(0, Device.Disconnect());
            // A requested hang-up ends with error 0, unlike the 1509 in
            // NetworkRefusesAnUnknownApn.
            Assert.Equal(0, status.WaitFor(e => e.State == ConnectionState.Disconnected).ErrorCode);
            // Polled until GetDataCounters reports 1500, the same code it gives before any
            // connection in ConnectRefusesWhatCannotBeDone.
            WaitFor(() => { Device.GetDataCounters(ref err); return err == 1500; });
            // Disconnecting again with nothing up returns that same 1500.
            Assert.Equal(1500, Device.Disconnect());
        }

        [Fact]
        public void ConnectHandsTheProfileToTheCard()
        {
            OpenRegistered();
            UseProfile("Card", "online.telia.se");
            // The log goes to the run's Folder, which the static constructor of DeviceTest
            // recreates empty.
            string log = Path.Combine(Folder, "connect.log");
            // Logging is switched on before SetupRasParameters and Connect, so their lines are
            // kept for WriteLogToFile.
            Device.EnableLogging();
            Assert.Equal(0, Device.SetupRasParameters());
            Assert.Equal(0, Device.Connect(ConnectionType.Ndis));
            Assert.Equal(0, Device.WriteLogToFile(log));
            Device.DisableLogging();
            string text = File.ReadAllText(log);
            // Both lines show Connect handing the current profile's APN, user and protocol string
            // to the card.
            Assert.Contains("RAS entry set up for APN online.telia.se", text);
            Assert.Contains("PAP/CHAP entry 1: user carol, protocols 00111", text);
        }

        [Fact]
        public void ProfileCallsRefuseBadProfiles()
        {
            OpenReady();
            int err = -1;
            // An empty profile name is refused: AddProfile returns -1 as the id and sets err to
            // 1304.
            Assert.Equal(-1, Device.AddProfile(NewProfile("", "apn"), ref err));
            Assert.Equal(1304, err);
            Profile shortProtocols = NewProfile("Short", "apn");
            // Three protocol characters instead of five give the same 1304.
            shortProtocols.authenticationProtocols = "011";
            Device.AddProfile(shortProtocols, ref err);
            Assert.Equal(1304, err);
            // The id of the first "Twice" is kept so the test can delete it at the end; adding the
            // name again gives 1305.
            int id = Device.AddProfile(NewProfile("Twice", "apn"), ref err);
            Device.AddProfile(NewProfile("Twice", "apn"), ref err);
            Assert.Equal(1305, err);

            Profile system = NewProfile("System", "apn");
            // A profile that was never added and has no id set is refused by ModifyProfile with
            // 1307.
            Assert.Equal(1307, Device.ModifyProfile(system));
            Assert.Equal(1303, Device.DeleteProfile(0));
            // An id no profile has gives 1301 from each of ModifyProfile, DeleteProfile and
            // SetCurrentProfile.
            system.id = 9999;
            Assert.Equal(1301, Device.ModifyProfile(system));
            Assert.Equal(1301, Device.DeleteProfile(9999));
            Assert.Equal(1301, Device.SetCurrentProfile(9999));
            Assert.Equal(0, Device.DeleteProfile(id));
        }

        [Fact]
        public void ConnectRefusesWhatCannotBeDone()
        {
            OpenRegistered();
            int err = -1;
            // Ras gives 1009 even with no profile current, so that check comes before the profile
            // check; Ndis then gives 1300 for the missing profile.
            Assert.Equal(1009, Device.Connect(ConnectionType.Ras));
            Assert.Equal(1300, Device.Connect(ConnectionType.Ndis));
            // GetCurrentProfile reports the same 1300, and GetDataCounters gives 1500 while
            // nothing is connected.
            Device.GetCurrentProfile(ref err);
            Assert.Equal(1300, err);
            Device.GetDataCounters(ref err);
            Assert.Equal(1500, err);

            UseProfile("Twice", "internet.telenor.se");
            Assert.Equal(0, Device.Connect(ConnectionType.Ndis));
            // The counters answer 0 once the connection is up; a second Connect is then refused
            // with 1502.
            WaitFor(() => { Device.GetDataCounters(ref err); return err == 0; });
            Assert.Equal(1502, Device.Connect(ConnectionType.Ndis));
        }

        [Fact]
        public void NetworkRefusesAnUnknownApn()
        {
            OpenRegistered();
            Recorder<ConnectionStatusEventArgs> status = new Recorder<ConnectionStatusEventArgs>();
            Device.RegisterCallback(EventType.ConnectionStatusEvent, new ConnectionStatusEventhandler(status.Add));
            Device.StartNotify(EventType.ConnectionStatusEvent);
            // This APN is not in the apns setting, so the network refuses it after Connect has
            // returned 0.
            UseProfile("Unknown", "no.such.apn");

            Assert.Equal(0, Device.Connect(ConnectionType.Ndis));
            // The refusal arrives only as a Disconnected event carrying 1509, and Connected is
            // never recorded.
            Assert.Equal(1509, status.WaitFor(e => e.State == ConnectionState.Disconnected).ErrorCode);
            Assert.DoesNotContain(status.All, e => e.State == ConnectionState.Connected);
        }

        [Fact]
        public void RadioOffEndsTheConnection()
        {
            OpenRegistered();
            UseProfile("Radio", "internet.telenor.se");
            Assert.Equal(0, Device.Connect(ConnectionType.Ndis));
            int err = -1;
            // Waits until the counters answer 0, that is until the connection is up, before the
            // radio goes off.
            WaitFor(() => { Device.GetDataCounters(ref err); return err == 0; });

            Assert.Equal(0, Device.SetRadioState(false));
            // Read at once, with no wait: switching the radio off has already ended the
            // connection, so the counters give 1500.
            Device.GetDataCounters(ref err);
            Assert.Equal(1500, err);
            Assert.False(Device.GetRadioState(ref err));
        }
    }
}
