using Xunit;

namespace F3507gAPI.Tests
{
    /// <summary>
    /// Tests the GPS calls: the port from gps.port, the found event, enabling in a mode with a fix
    /// interval, changing interval and mode, disabling, and the codes returned when the receiver is
    /// off, missing or already on, or when the radio is off. The default settings put GPS on port 7
    /// unless a test changes them.
    /// </summary>
    public class GpsTests : DeviceTest
    {
        [Fact]
        public void GpsDeviceIsFoundOnItsPort()
        {
            OpenReady();
            int err = -1;
            // 7 is the gps.port value of the default settings.
            Assert.Equal(7, Device.GetGPSComPort(ref err));
            Assert.Equal(0, err);

            Recorder<GPSDeviceFoundEventArgs> found = new Recorder<GPSDeviceFoundEventArgs>();
            Device.RegisterCallback(EventType.GPSDeviceFoundEvent, new GPSDeviceFoundEventhandler(found.Add));
            // Registering alone delivers no found event; it comes only after StartNotify, although
            // the device was found during OpenReady.
            Assert.Empty(found.All);
            Device.StartNotify(EventType.GPSDeviceFoundEvent);
            GPSDeviceFoundEventArgs e = found.WaitFor(f => true);
            Assert.True(e.IsFound);
            Assert.Equal(7, e.Port);
        }

        [Fact]
        public void GpsReceiverTurnsOnInAModeAndOff()
        {
            OpenRegistered();
            Recorder<GPSStatusEventArgs> status = new Recorder<GPSStatusEventArgs>();
            Recorder<GPSModeChangedEventArgs> modes = new Recorder<GPSModeChangedEventArgs>();
            Device.RegisterCallback(EventType.GPSStatusEvent, new GPSStatusEventhandler(status.Add));
            Device.RegisterCallback(EventType.GPSModeChangedEvent, new GPSModeChangedEventhandler(modes.Add));
            Device.StartNotify(EventType.GPSStatusEvent);
            Device.StartNotify(EventType.GPSModeChangedEvent);

            // Enabling reports Searching through the status event and the mode with its interval
            // through the mode event.
            Assert.Equal(0, Device.EnableGPS(GPSMode.Standalone, 5));
            status.WaitFor(e => e.Status == GPSStatus.Searching);
            Assert.Equal(5, modes.WaitFor(e => e.Mode == GPSMode.Standalone).FixInterval);
            int err = -1;
            Assert.Equal(GPSMode.Standalone, Device.GetGPSMode(ref err));
            Assert.Equal(5, Device.GetGPSFixInterval(ref err));
            Assert.Equal(0, err);

            // The interval can be changed while the receiver is on.
            Assert.Equal(0, Device.SetGPSFixInterval(10));
            Assert.Equal(10, Device.GetGPSFixInterval(ref err));

            Assert.Equal(0, Device.DisableGPS());
            status.WaitFor(e => e.Status == GPSStatus.Off);
            Assert.Equal(GPSMode.Disabled, Device.GetGPSMode(ref err));
        }

        [Fact]
        public void GpsCallsRefuseWhatCannotBeDone()
        {
            OpenRegistered();
            // With GPS never enabled, DisableGPS gives 1801 and SetGPSMode 1802.
            Assert.Equal(1801, Device.DisableGPS());
            Assert.Equal(1802, Device.SetGPSMode(GPSMode.Standalone));
            // Intervals 61 and -1 are refused with 1010, while 1, 5 and 10 are accepted elsewhere.
            Assert.Equal(1010, Device.EnableGPS(GPSMode.Standalone, 61));
            Assert.Equal(1010, Device.EnableGPS(GPSMode.Standalone, -1));
            // Both assisted modes give 1007.
            Assert.Equal(1007, Device.EnableGPS(GPSMode.AssistedMEBased, 1));
            Assert.Equal(1007, Device.EnableGPS(GPSMode.AssistedMEAssist, 1));

            // Once on in LTO mode, enabling again gives 1805 and setting LTO 1803; Standalone is
            // accepted, and from there LTO gives 1007.
            Assert.Equal(0, Device.EnableGPS(GPSMode.LTO, 1));
            Assert.Equal(1805, Device.EnableGPS(GPSMode.Standalone, 1));
            Assert.Equal(1803, Device.SetGPSMode(GPSMode.LTO));
            Assert.Equal(0, Device.SetGPSMode(GPSMode.Standalone));
            Assert.Equal(1007, Device.SetGPSMode(GPSMode.LTO));
            // Interval 1 gives 1804 here though EnableGPS accepted it; 61 still gives 1010.
            Assert.Equal(1804, Device.SetGPSFixInterval(1));
            Assert.Equal(1010, Device.SetGPSFixInterval(61));

            // Turning the radio off turns GPS off too, so DisableGPS reports 1801 as if it had
            // never been enabled.
            Assert.Equal(0, Device.SetRadioState(false));
            Assert.Equal(1801, Device.DisableGPS());
        }

        [Fact]
        public void GpsNeedsTheRadioAndTheDevice()
        {
            OpenReady("radio.on=0");
            // With radio.on=0, EnableGPS is refused with 1600.
            Assert.Equal(1600, Device.EnableGPS(GPSMode.Standalone, 1));
            Device.Close();

            Device = new CalvalinWirelessDevice();
            OpenReady("gps.present=0");
            int err = -1;
            // With gps.present=0 there is no port: -1 and 1800, and EnableGPS and GetGPSMode give
            // the same 1800.
            Assert.Equal(-1, Device.GetGPSComPort(ref err));
            Assert.Equal(1800, err);
            Assert.Equal(1800, Device.EnableGPS(GPSMode.Standalone, 1));
            Device.GetGPSMode(ref err);
            Assert.Equal(1800, err);
        }
    }
}
