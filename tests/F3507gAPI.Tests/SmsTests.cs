/*
 * Tests SMS arrival events and the SMS utility window. OpenList finds the single open form and
 * returns its only ListView, or null while there is no form or it is hidden. SingleOrDefault
 * throws if more than one form is open. A launch is refused while a window is still open.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace F3507gAPI.Tests
{
    public class SmsTests : DeviceTest
    {
        private static ListView OpenList()
        {
            Form window = Application.OpenForms.Cast<Form>().SingleOrDefault();
            return window == null || !window.Visible ? null : window.Controls.OfType<ListView>().Single();
        }

        [Fact]
        public void SmsUtilityWindowListsTheMessages()
        {
            // Open is used here, not OpenReady. The test waits until both messages have been
            // notified before launching the window.
            Open("sms.delay.ms=10");
            Recorder<SMSNotificationEventArgs> messages = new Recorder<SMSNotificationEventArgs>();
            Device.RegisterCallback(EventType.SMSNotificationEvent, new SMSNotificationEventhandler(messages.Add));
            Device.StartNotify(EventType.SMSNotificationEvent);
            WaitFor(() => messages.All.Length == 2);

            Assert.Equal(0, Device.LaunchSMSUtility());
            WaitFor(() => OpenList() != null, 10000);
            ListView list = OpenList();
            // Row text is the sender address, and the third column of a row is the message body.
            Assert.Equal("+46709876543", list.Items[0].Text);
            Assert.Equal("Hello, B", list.Items[1].SubItems[2].Text);
            // A second launch while the window is open returns 1700.
            Assert.Equal(1700, Device.LaunchSMSUtility());

            Assert.Equal(0, Device.CloseSMSUtility());
            WaitFor(() => Application.OpenForms.Count == 0, 10000);
            // The window's thread ends just after the window: until then a launch is refused.
            WaitFor(() => Device.LaunchSMSUtility() == 0, 10000);
            WaitFor(() => OpenList() != null, 10000);
            Assert.Equal(0, Device.CloseSMSUtility());
            WaitFor(() => Application.OpenForms.Count == 0, 10000);
        }

        [Fact]
        public void EachArrivingMessageIsNotified()
        {
            Open();
            Recorder<SMSNotificationEventArgs> messages = new Recorder<SMSNotificationEventArgs>();
            Device.RegisterCallback(EventType.SMSNotificationEvent, new SMSNotificationEventhandler(messages.Add));
            Device.StartNotify(EventType.SMSNotificationEvent);
            WaitFor(() => messages.All.Length == 2);
            // Messages are notified in arrival order. The timestamp is compared with
            // DateTime.ToString, so its format follows the current culture.
            Assert.Equal(new[] { "+46709876543", "+46705551234" }, messages.All.Select(m => m.Address).ToArray());
            Assert.All(messages.All, m => Assert.Equal("Incoming", m.Type));
            Assert.Equal(new System.DateTime(2026, 12, 18, 9, 30, 0).ToString(), messages.All[0].Timestamp);
        }
    }
}
