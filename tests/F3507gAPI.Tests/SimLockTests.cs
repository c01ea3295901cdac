/*
 * Tests PIN verification, the PUK path, turning the SIM PIN lock on and off, and changing the PIN.
 * The four Recorder fields hold each kind of SIM event. Listen registers and starts all four, so
 * it must run after an Open call has set up Device. xUnit builds a new instance for each test, so
 * the recorders start empty every time. Most calls return 0 when taken and report their outcome
 * through the events.
 */
using Xunit;

namespace F3507gAPI.Tests
{
    public class SimLockTests : DeviceTest
    {
        private readonly Recorder<SIMUnlockEventArgs> unlocks = new Recorder<SIMUnlockEventArgs>();
        private readonly Recorder<SIMLockStatusEventArgs> lockStates = new Recorder<SIMLockStatusEventArgs>();
        private readonly Recorder<SIMUnlockRetryEventArgs> retries = new Recorder<SIMUnlockRetryEventArgs>();
        private readonly Recorder<FacilityLockEventArgs> facilityLocks = new Recorder<FacilityLockEventArgs>();

        private void Listen()
        {
            Device.RegisterCallback(EventType.SIMUnlockEvent, new SIMUnlockEventhandler(unlocks.Add));
            Device.RegisterCallback(EventType.SIMLockStatusEvent, new SIMLockStatusEventhandler(lockStates.Add));
            Device.RegisterCallback(EventType.SIMUnlockRetryEvent, new SIMUnlockRetryEventhandler(retries.Add));
            Device.RegisterCallback(EventType.FacilityLockEvent, new FacilityLockEventhandler(facilityLocks.Add));
            foreach (EventType e in new[] { EventType.SIMUnlockEvent, EventType.SIMLockStatusEvent, EventType.SIMUnlockRetryEvent, EventType.FacilityLockEvent })
            {
                Device.StartNotify(e);
            }
        }

        [Fact]
        public void VerifyUnlocksAPinLockedSim()
        {
            // sim.pin.lock=1 opens with the SIM waiting for its PIN.
            OpenReady("sim.pin.lock=1");
            Listen();
            int err = -1;
            Assert.Equal(LockType.Pin, Device.GetSIMLockState(ref err));

            // Type 0 is PIN entry. A wrong PIN gives error 1209 in the unlock event and leaves 2
            // attempts; the next test uses three wrong entries to reach Puk.
            Assert.Equal(0, Device.SIMVerify(0, "0000", ""));
            SIMUnlockEventArgs refused = unlocks.WaitFor(e => true);
            Assert.False(refused.Success);
            Assert.Equal(1209, refused.ErrorCode);
            Assert.Equal(2, retries.WaitFor(e => true).Pin1Attempts);

            Assert.Equal(0, Device.SIMVerify(0, "1234", ""));
            // The correct PIN gives a successful unlock and then a Ready lock state.
            SIMUnlockEventArgs unlocked = unlocks.WaitFor(e => e.Success);
            Assert.Equal(0, unlocked.ErrorCode);
            Assert.Equal(0, lockStates.WaitFor(e => e.Lock == LockType.Ready).ErrorCode);
            Assert.Equal(LockType.Ready, Device.GetSIMLockState(ref err));
            Assert.Equal(0, err);
        }

        [Fact]
        public void LastWrongPinNeedsThePukWhichSetsANewPin()
        {
            OpenReady("sim.pin.lock=1");
            Listen();
            int err = -1;
            // Three wrong PINs use up the attempts, and the state becomes Puk.
            for (int i = 0; i < 3; i++)
            {
                Device.SIMVerify(0, "9999", "");
            }
            lockStates.WaitFor(e => e.Lock == LockType.Puk);
            Assert.Equal(LockType.Puk, Device.GetSIMLockState(ref err));
            // Even the correct PIN is now taken with 0 but fails: it adds a fourth unlock event,
            // and the state stays Puk.
            Assert.Equal(0, Device.SIMVerify(0, "1234", ""));
            WaitFor(() => unlocks.All.Length == 4);
            Assert.Equal(LockType.Puk, Device.GetSIMLockState(ref err));

            // Type 1 takes the new PIN and then the PUK. Disabling the lock with the new PIN 4321
            // succeeds, so the PUK set it.
            Assert.Equal(0, Device.SIMVerify(1, "4321", "12345678"));
            lockStates.WaitFor(e => e.Lock == LockType.Ready);
            WaitFor(() => Device.GetIMSI(ref err) != "");
            Assert.True(Device.GetSIMLock(ref err));
            Assert.Equal(0, Device.SetSIMLock(false, "4321"));
            Assert.Equal(0, facilityLocks.WaitFor(e => true).ErrorCode);
        }

        [Fact]
        public void SimPinLockTurnsOffAndOnWithThePin()
        {
            OpenReady();
            Listen();
            int err = -1;
            Assert.False(Device.GetSIMLock(ref err));
            Assert.Equal(0, err);

            // The wrong PIN is accepted as a call, the event carries 1209, and the lock stays off.
            Assert.Equal(0, Device.SetSIMLock(true, "0000"));
            Assert.Equal(1209, facilityLocks.WaitFor(e => true).ErrorCode);
            Assert.False(Device.GetSIMLock(ref err));

            // After the PIN changes, enabling with the old PIN leaves the lock off, and only the
            // new PIN turns it on.
            Assert.Equal(0, Device.SetSIMPassword("1234", "4321"));
            WaitFor(() => facilityLocks.All.Length == 2);
            Assert.Equal(0, Device.SetSIMLock(true, "1234"));
            WaitFor(() => facilityLocks.All.Length == 3);
            Assert.False(Device.GetSIMLock(ref err));
            Assert.Equal(0, Device.SetSIMLock(true, "4321"));
            Assert.Equal(0, facilityLocks.WaitFor(e => e.SIMLockEnabled).ErrorCode);
            Assert.True(Device.GetSIMLock(ref err));

            Assert.Equal(0, Device.SetSIMLock(false, "4321"));
            WaitFor(() => !Device.GetSIMLock(ref err));
        }

        [Fact]
        public void SimLockCallsRefuseWhatCannotBeDone()
        {
            OpenReady("sim.pin.lock=1");
            int err = -1;
            // While the PIN is pending, lock and password calls return 1203, verify type 2 returns
            // 1010, and GetIMSI sets err to 1206.
            Assert.Equal(1203, Device.SetSIMLock(false, "1234"));
            Assert.Equal(1203, Device.SetSIMPassword("1234", "4321"));
            Device.GetSIMLock(ref err);
            Assert.Equal(1203, err);
            Assert.Equal(1010, Device.SIMVerify(2, "1234", ""));
            Device.GetIMSI(ref err);
            Assert.Equal(1206, err);

            Assert.Equal(0, Device.SIMVerify(0, "1234", ""));
            // Once unlocked, verifying again returns 1201 for either type. Enabling an enabled
            // lock returns 1204; disabling a disabled one returns 1205.
            WaitFor(() => Device.GetIMSI(ref err) == "240081234567890");
            Assert.Equal(1201, Device.SIMVerify(0, "1234", ""));
            Assert.Equal(1201, Device.SIMVerify(1, "1234", "12345678"));
            Assert.Equal(1204, Device.SetSIMLock(true, "1234"));
            Assert.Equal(0, Device.SetSIMLock(false, "1234"));
            WaitFor(() => !Device.GetSIMLock(ref err));
            Assert.Equal(1205, Device.SetSIMLock(false, "1234"));
        }

        [Fact]
        public void SimLockCallsNeedASim()
        {
            // With sim.present=0, every SIM lock call and getter gives 1206.
            OpenReady("sim.present=0");
            int err = -1;
            Assert.Equal(1206, Device.SetSIMLock(true, "1234"));
            Assert.Equal(1206, Device.SetSIMPassword("1234", "4321"));
            Assert.Equal(1206, Device.SIMVerify(0, "1234", ""));
            Device.GetSIMLock(ref err);
            Assert.Equal(1206, err);
        }
    }
}
