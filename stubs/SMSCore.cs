// STAND-IN for the module maker's SMS utility, outside code that can't be had: SMSCore with the
// three members Core_CalvalinWirelessDevice calls, and a plain window that lists the messages
// on the card.
using System;
using System.Windows.Forms;
using Semc.MobileComputing.Pcsw.Card;
using Semc.MobileComputing.Pcsw.SMS.Utility;

namespace F3507gAPI_SMS
{
    public class SMSCore
    {
        private readonly ICardCore card;
        private readonly object sync = new object();
        private SmsWindow window;

        public SMSCore(ICardCore card, bool moduleMode)
        {
            this.card = card;
        }

        /// <summary>Shows the window on the calling thread and returns when it is closed.</summary>
        public void StartSMSDialog()
        {
            SmsWindow shown = new SmsWindow(card.Messages.List);
            lock (sync)
            {
                window = shown;
            }
            Application.Run(shown);
            lock (sync)
            {
                window = null;
            }
        }

        /// <summary>Closes the window from any thread.</summary>
        public void Stop()
        {
            lock (sync)
            {
                if (window != null)
                {
                    window.CloseFromOtherThread();
                }
            }
        }
    }
}

namespace Semc.MobileComputing.Pcsw.SMS.Utility
{
    /// <summary>Lists the messages on the card: sender, time and text.</summary>
    public class SmsWindow : Form
    {
        private bool closeRequested;

        public SmsWindow(DataMessages messages)
        {
            Text = "SMS Utility";
            Width = 520;
            Height = 300;
            ListView list = new ListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.Columns.Add("From", 130);
            list.Columns.Add("Time", 140);
            list.Columns.Add("Message", 230);
            for (int i = 0; i < messages.Count; i++)
            {
                TextMessage message = messages.GetMessage(i);
                list.Items.Add(new ListViewItem(new string[] { message.Address, message.DateTime.ToString("yyyy-MM-dd HH:mm"), message.Text }));
            }
            Controls.Add(list);
        }

        internal void CloseFromOtherThread()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(Close));
            }
            else
            {
                closeRequested = true;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (closeRequested)
            {
                Close();
            }
        }
    }
}
