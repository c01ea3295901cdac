/*
 * Tests radio power and mode, network registration, the operator display string and network search
 * and selection on a device opened with key=value settings. Each test subscribes a Recorder to
 * events with RegisterCallback and then StartNotify, makes a call, and mostly waits for the
 * matching event before reading the getter. A setter returning 0 only means the request was taken:
 * selection failures can still arrive later as an event error code. Refused calls are checked
 * either by their return value or by the err argument.
 */
using System.Linq;
using Xunit;

namespace F3507gAPI.Tests
{
    public class RadioNetworkTests : DeviceTest
    {
        [Fact]
        public void RadioTurnsOnInAModeAndOff()
        {
            // With radio.on=0 the device opens with the radio off, so the first GetRadioState must
            // return false.
            OpenReady("radio.on=0");
            Recorder<RadioEventArgs> radio = new Recorder<RadioEventArgs>();
            Device.RegisterCallback(EventType.RadioEvent, new RadioEventhandler(radio.Add));
            Device.StartNotify(EventType.RadioEvent);
            // err starts at -1 so that a later Assert.Equal(0, err) proves a getter actually wrote
            // it.
            int err = -1;
            Assert.False(Device.GetRadioState(ref err));

            Assert.Equal(0, Device.SetRadioState(true));
            // Turning on without naming a mode gives ThreeGPreferred, both in the event's RAT and
            // from GetRadioMode.
            Assert.Equal(RadioMode.ThreeGPreferred, radio.WaitFor(e => e.IsOn).RAT);
            Assert.True(Device.GetRadioState(ref err));
            Assert.Equal(RadioMode.ThreeGPreferred, Device.GetRadioMode(ref err));

            Assert.Equal(0, Device.SetRadioMode(RadioMode.TwoG));
            // The test waits for the mode event before reading GetRadioMode, so the getter is not
            // read mid-change.
            radio.WaitFor(e => e.RAT == RadioMode.TwoG);
            Assert.Equal(RadioMode.TwoG, Device.GetRadioMode(ref err));

            Assert.Equal(0, Device.SetRadioState(false));
            radio.WaitFor(e => !e.IsOn);
            Assert.False(Device.GetRadioState(ref err));

            // The two-argument overload powers on and sets the mode in one call; here the getter
            // is read straight away with no event wait.
            Assert.Equal(0, Device.SetRadioState(true, RadioMode.ThreeG));
            Assert.Equal(RadioMode.ThreeG, Device.GetRadioMode(ref err));
            // err holds the result of the last getter, GetRadioMode.
            Assert.Equal(0, err);
        }

        [Fact]
        public void NetworkStatusFollowsTheRegistration()
        {
            OpenReady("radio.on=0");
            Recorder<NetworkStatusEventArgs> status = new Recorder<NetworkStatusEventArgs>();
            Recorder<SignalStrengthEventArgs> signal = new Recorder<SignalStrengthEventArgs>();
            Device.RegisterCallback(EventType.NetworkStatusEvent, new NetworkStatusEventhandler(status.Add));
            Device.RegisterCallback(EventType.SignalStrengthEvent, new SignalStrengthEventhandler(signal.Add));
            Device.StartNotify(EventType.NetworkStatusEvent);
            Device.StartNotify(EventType.SignalStrengthEvent);

            Device.SetRadioState(true);
            // Events before registration have no service, so the test waits for the first event
            // that has it.
            NetworkStatusEventArgs registered = status.WaitFor(e => e.HasService);
            Assert.Equal("24008", registered.NetworkCode);
            Assert.Equal(RegistrationType.Home, registered.Registration);
            // The 4 bars match the last field of a network entry, as in the theory's settings
            // below. The wait skips any zero-bar reports.
            Assert.Equal(4, signal.WaitFor(e => e.Bars > 0).Bars);

            int err = -1;
            NetworkStatus network = Device.GetNetworkStatus(ref err);
            Assert.Equal(0, err);
            Assert.True(network.hasService);
            // Umts is the fourth field of a network entry.
            Assert.Equal(ServiceType.Umts, network.service);
            Assert.Equal("Telenor SE", network.OperatorName);
            Assert.Equal(RegistrationType.Home, network.registration);
            Assert.Equal("24008", network.networkCode);
            Assert.Equal(4, Device.GetRssiBar(ref err));
            Assert.Equal("0A1B2C3D", Device.GetCellID(ref err));
            Assert.Equal(0, err);
        }

        [Fact]
        public void OperatorDisplayStringJoinsProviderAndNetworkNames()
        {
            OpenRegistered();
            int err = -1;
            // The display string is the SIM's provider name, a space, then the registered
            // network's name.
            Assert.Equal("Telenor Telenor SE", Device.GetOperatorDisplayString(ref err));
            Assert.Equal(0, err);
        }

        /// <summary>
        /// Tracing the cases: condition 0 on code 24008 gives the provider name alone; condition 1
        /// on another code gives the provider name then the network name; condition 0 on a foreign
        /// code gives the network name then the provider name; condition 2 on that code gives the
        /// network name alone.
        /// </summary>
        [Theory]
        [InlineData("sim.spn.condition=0", "network.1=24008,Telenor SE,Telenor,Umts,1,4", "Telenor")]
        [InlineData("sim.spn.condition=1", "network.1=24006,Net 6,N6,Umts,1,4", "Telenor Net 6")]
        [InlineData("sim.spn.condition=0", "network.1=24001,TELIA,Telia,Umts,1,4", "TELIA Telenor")]
        [InlineData("sim.spn.condition=2", "network.1=24001,TELIA,Telia,Umts,1,4", "TELIA")]
        public void OperatorDisplayStringFollowsTheDisplayCondition(string condition, string network, string expected)
        {
            // Blanking network.2 and network.3 leaves only the given entry, so registration can
            // only be on it.
            OpenRegistered(condition, network, "network.2=", "network.3=");
            int err = -1;
            Assert.Equal(expected, Device.GetOperatorDisplayString(ref err));
        }

        [Fact]
        public void SearchFindsTheNetworksAndManualSelectionRegistersOnOne()
        {
            OpenRegistered();
            Recorder<PLMNsIdentifiedEventArgs> found = new Recorder<PLMNsIdentifiedEventArgs>();
            Recorder<PLMNSelectionModeEventArgs> modes = new Recorder<PLMNSelectionModeEventArgs>();
            Device.RegisterCallback(EventType.PLMNsIdentifiedEvent, new PLMNSIdentifiedEventhandler(found.Add));
            Device.RegisterCallback(EventType.PLMNSelectionModeEvent, new PLMNSelectionModeEventhandler(modes.Add));
            Device.StartNotify(EventType.PLMNsIdentifiedEvent);
            Device.StartNotify(EventType.PLMNSelectionModeEvent);

            // The call returns 0 at once, and the results arrive later in one PLMNsIdentified
            // event.
            Assert.Equal(0, Device.GetPLMNSelection());
            // Networks is cast element by element to NetworkData before LINQ reads its fields.
            NetworkData[] networks = found.WaitFor(e => true).Networks.Cast<NetworkData>().ToArray();
            Assert.Equal(new[] { "24008", "24001", "24007" }, networks.Select(n => n.networkCode).ToArray());
            // Availability lines up with the code order above, so 24007 is the forbidden one that
            // SelectionRefusesWhatCannotBeChosen later tries.
            Assert.Equal(new[] { Availability.Current, Availability.Available, Availability.Forbidden }, networks.Select(n => n.availability).ToArray());

            int err = -1;
            // Mode 1 with a code and rat is manual selection; its outcome comes back in a
            // PLMNSelectionMode event.
            Assert.Equal(0, Device.SetPLMNSelectionMode(1, new PLMNData { networkCode = "24001", rat = 1 }));
            PLMNSelectionModeEventArgs manual = modes.WaitFor(e => true);
            Assert.Equal(0, manual.ErrorCode);
            Assert.Equal(1, manual.SelectionMode);
            Assert.Equal(1, Device.GetPLMNSelectionMode(ref err));
            // Registration moves to the chosen network some time after the event, so the status is
            // polled. 24001 then counts as Roaming.
            WaitFor(() => Device.GetNetworkStatus(ref err).networkCode == "24001");
            Assert.Equal(RegistrationType.Roaming, Device.GetNetworkStatus(ref err).registration);

            // Mode 0 with an empty PLMNData goes back to automatic, which registers on 24008
            // again.
            Assert.Equal(0, Device.SetPLMNSelectionMode(0, new PLMNData()));
            WaitFor(() => Device.GetNetworkStatus(ref err).networkCode == "24008");
            Assert.Equal(0, Device.GetPLMNSelectionMode(ref err));
        }

        [Fact]
        public void RadioCallsRefuseWhatCannotBeDone()
        {
            // With the radio off, turning it off returns 1602, while SetRadioMode and a network
            // search both return 1600.
            OpenReady("radio.on=0");
            int err = -1;
            Assert.Equal(1602, Device.SetRadioState(false));
            Assert.Equal(1600, Device.SetRadioMode(RadioMode.TwoG));
            Assert.Equal(1600, Device.GetPLMNSelection());
            // GetPLMNSelectionMode returns -1 and reports its error through err.
            Assert.Equal(-1, Device.GetPLMNSelectionMode(ref err));
            Assert.Equal(1600, err);
            // The network getters return a value but set err to 1400 while there is no service.
            Assert.False(Device.GetNetworkStatus(ref err).hasService);
            Assert.Equal(1400, err);
            Device.GetRssiBar(ref err);
            Assert.Equal(1400, err);
            Device.GetOperatorDisplayString(ref err);
            Assert.Equal(1400, err);

            // Asking again for the state and mode already in force returns 1601; setting the
            // current mode alone returns 1603.
            Assert.Equal(0, Device.SetRadioState(true, RadioMode.TwoG));
            Assert.Equal(1601, Device.SetRadioState(true, RadioMode.TwoG));
            Assert.Equal(1603, Device.SetRadioMode(RadioMode.TwoG));
        }

        [Fact]
        public void WDisableKeepsTheRadioOff()
        {
            // radio.wdisable=1 makes SetRadioState(true) return 1604, and the radio stays off.
            OpenReady("radio.wdisable=1");
            int err = -1;
            Assert.Equal(1604, Device.SetRadioState(true));
            Assert.False(Device.GetRadioState(ref err));
        }

        [Fact]
        public void NoNetworkInRangeGivesNoService()
        {
            // Blanking all three network entries leaves nothing in range. The radio still comes
            // on, which the poll below waits for.
            OpenReady("network.1=", "network.2=", "network.3=");
            int err = -1;
            WaitFor(() => Device.GetRadioState(ref err));
            Assert.False(Device.GetNetworkStatus(ref err).hasService);
            Assert.Equal(1400, err);
            // GetCellID also reports 1400 through err without service.
            Device.GetCellID(ref err);
            Assert.Equal(1400, err);
        }

        [Fact]
        public void Network24004CountsAsHomeForItsPartners()
        {
            // An IMSI starting 24002 on network 24004 is reported as Home. The operator name "3"
            // replaces the entry's configured name.
            OpenReady("sim.imsi=240021234567890", "network.1=24004,Sweden 3G,SE3G,Umts,1,3", "network.2=", "network.3=");
            Recorder<NetworkStatusEventArgs> status = new Recorder<NetworkStatusEventArgs>();
            Device.RegisterCallback(EventType.NetworkStatusEvent, new NetworkStatusEventhandler(status.Add));
            Device.StartNotify(EventType.NetworkStatusEvent);
            // Switching off then on forces a new registration while the Recorder is already
            // listening.
            Device.SetRadioState(false);
            Device.SetRadioState(true);

            NetworkStatusEventArgs registered = status.WaitFor(e => e.HasService);
            Assert.Equal(RegistrationType.Home, registered.Registration);
            Assert.Equal("3", registered.OperatorName);
            int err = -1;
            NetworkStatus network = Device.GetNetworkStatus(ref err);
            Assert.Equal(RegistrationType.Home, network.registration);
            Assert.Equal("3", network.OperatorName);
        }

        [Fact]
        public void SelectionRefusesWhatCannotBeChosen()
        {
            OpenRegistered();
            Recorder<PLMNSelectionModeEventArgs> modes = new Recorder<PLMNSelectionModeEventArgs>();
            Device.RegisterCallback(EventType.PLMNSelectionModeEvent, new PLMNSelectionModeEventhandler(modes.Add));
            Device.StartNotify(EventType.PLMNSelectionModeEvent);
            int err = -1;

            // rat 2 is refused at once with 1010. The forbidden 24007 is accepted with 0 but fails
            // in the event with 1011.
            Assert.Equal(1010, Device.SetPLMNSelectionMode(1, new PLMNData { networkCode = "24001", rat = 2 }));
            Assert.Equal(0, Device.SetPLMNSelectionMode(1, new PLMNData { networkCode = "24007", rat = 0 }));
            Assert.Equal(1011, modes.WaitFor(e => true).ErrorCode);
            // An unknown code is also accepted, and its failure comes as the second event, with
            // 1400.
            Assert.Equal(0, Device.SetPLMNSelectionMode(1, new PLMNData { networkCode = "99999", rat = 0 }));
            WaitFor(() => modes.All.Length == 2);
            Assert.Equal(1400, modes.All[1].ErrorCode);
            // After both failures the mode is still automatic and registration stays on 24008.
            Assert.Equal(0, Device.GetPLMNSelectionMode(ref err));
            Assert.Equal("24008", Device.GetNetworkStatus(ref err).networkCode);
        }
    }
}
