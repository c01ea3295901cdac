using Xunit;

namespace F3507gAPI.Tests
{
    /// <summary>
    /// Checks that the module's identity comes from the module settings and the SIM's from the sim
    /// settings, how MCC and MNC are split from the IMSI, and the codes given while the module has
    /// not reported in, when it reports no card, and when the SIM is locked or absent.
    /// </summary>
    public class IdentityTests : DeviceTest
    {
        [Fact]
        public void ModuleIdentityComesFromTheModule()
        {
            OpenReady();
            int err = -1;
            Assert.Equal("354112030123456", Device.GetIMEI(ref err));
            Assert.Equal(0, err);
            Assert.Equal("F3507g", Device.GetDeviceType(ref err));
            Assert.Equal("R1D06", Device.GetFirmwareVersion(ref err));
            Assert.Equal("2008-10-14", Device.GetFirmwareBuildDate(ref err));
            Assert.Equal("HW 1.2", Device.GetHardwareVersion(ref err));
            Assert.Equal("5.2.1.12", Device.GetDriverVersion(ref err));
            Assert.Equal(0, err);
        }

        [Fact]
        public void SimIdentityComesFromTheSim()
        {
            OpenReady();
            int err = -1;
            Assert.Equal("240081234567890", Device.GetIMSI(ref err));
            Assert.Equal(0, err);
            Assert.Equal("89460800001234567890", Device.GetICCID(ref err));
            // MCC is the IMSI's first three digits, 240; with sim.mnc.length=2 the next two, "08",
            // give MNC 8.
            Assert.Equal(240, Device.GetMCC(ref err));
            Assert.Equal(8, Device.GetMNC(ref err));
            Assert.Equal("+46701234567", Device.GetMSISDN(ref err));
            Assert.Equal(0, err);
        }

        [Fact]
        public void MncFollowsTheSimsMncLength()
        {
            // With a three-digit MNC length the IMSI 310150123456789 gives MNC 150 rather than 15.
            OpenReady("sim.imsi=310150123456789", "sim.mnc.length=3");
            int err = -1;
            Assert.Equal(150, Device.GetMNC(ref err));
            Assert.Equal(0, err);
        }

        [Fact]
        public void DeviceCallsWaitForTheModule()
        {
            // Starting: the module has not reported in yet.
            Open("boot.delay.ms=3000");
            int err = -1;
            // boot.delay.ms=3000 keeps the module from reporting in during this call, so GetIMEI
            // gives 1100.
            Device.GetIMEI(ref err);
            Assert.Equal(1100, err);
            Device.Close();

            // NoDevice: the module reported that there is no card.
            Device = new CalvalinWirelessDevice();
            Open("module.present=0");
            // Once the module has reported no card, module calls still give 1100, now with an
            // empty string.
            WaitFor(() => Device.GetCurrentState() == RadioState.NoDevice);
            Assert.Equal("", Device.GetDeviceType(ref err));
            Assert.Equal(1100, err);
        }

        [Theory]
        [InlineData("sim.pin.lock=1")]
        [InlineData("sim.present=0")]
        public void SimCallsNeedAnUnlockedSim(string sim)
        {
            // A locked or missing SIM makes SIM calls give 1206 and an empty string, while module
            // calls such as GetDeviceType still answer.
            OpenReady(sim);
            int err = -1;
            Assert.Equal("", Device.GetIMSI(ref err));
            Assert.Equal(1206, err);
            Device.GetMNC(ref err);
            Assert.Equal(1206, err);
            Assert.Equal("F3507g", Device.GetDeviceType(ref err));
        }
    }
}
