using Xunit;

namespace F3507gAPI.Tests
{
    /// <summary>
    /// Checks that a callback fires only once it is both registered and switched on with
    /// StartNotify, and that StopNotify or DeregisterCallback each silence its kind again. Radio
    /// events are caused with SetRadioState, and signal events serve as the marker that the module
    /// has handled each change.
    /// </summary>
    public class EventsTests : DeviceTest
    {
        [Fact]
        public void CallbacksGetTheKindsSwitchedOn()
        {
            Recorder<RadioEventArgs> radio = new Recorder<RadioEventArgs>();
            Recorder<SignalStrengthEventArgs> signal = new Recorder<SignalStrengthEventArgs>();
            Recorder<DeviceCommunicatingEventArgs> communicating = new Recorder<DeviceCommunicatingEventArgs>();
            Recorder<DeviceInsertedEventArgs> inserted = new Recorder<DeviceInsertedEventArgs>();
            // Before Open both calls return 1003, whose message ErrorMessageTests checks as "API
            // has not been opened".
            Assert.Equal(1003, Device.RegisterCallback(EventType.RadioEvent, new RadioEventhandler(radio.Add)));
            Assert.Equal(1003, Device.StartNotify(EventType.RadioEvent));

            // boot.delay.ms=500 instead of the default 20 makes the module report in well after
            // the communicating and inserted callbacks are in place.
            Open("boot.delay.ms=500");
            Device.RegisterCallback(EventType.DeviceCommunicatingEvent, new DeviceCommunicatingEventhandler(communicating.Add));
            Device.StartNotify(EventType.DeviceCommunicatingEvent);
            Assert.True(communicating.WaitFor(e => true).IsCommunicating);
            Device.RegisterCallback(EventType.DeviceInsertedEvent, new DeviceInsertedEventhandler(inserted.Add));
            Device.StartNotify(EventType.DeviceInsertedEvent);
            Assert.True(inserted.WaitFor(e => true).IsInserted);

            Device.RegisterCallback(EventType.RadioEvent, new RadioEventhandler(radio.Add));
            Device.RegisterCallback(EventType.SignalStrengthEvent, new SignalStrengthEventhandler(signal.Add));
            Device.StartNotify(EventType.SignalStrengthEvent);
            Device.StartNotify(EventType.RadioEvent);
            Device.SetRadioState(false);
            radio.WaitFor(e => !e.IsOn);

            // The radio's report comes before the signal's: once the signal changed, a radio event would be in.
            Assert.Equal(0, Device.StopNotify(EventType.RadioEvent));
            Device.SetRadioState(true);
            signal.WaitFor(e => e.Bars > 0);
            // Single shows that only the radio-off event of the first switch was recorded, with
            // the radio-on event stopped.
            Assert.Single(radio.All);

            Device.StartNotify(EventType.RadioEvent);
            // A new delegate for the same target and method equals the registered one, so it
            // removes it; with notify still on, the next switch adds no radio event.
            Assert.Equal(0, Device.DeregisterCallback(EventType.RadioEvent, new RadioEventhandler(radio.Add)));
            Device.SetRadioState(false);
            signal.WaitFor(e => e.Bars == 0);
            Assert.Single(radio.All);
        }
    }
}
