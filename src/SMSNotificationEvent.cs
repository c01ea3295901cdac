namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void SMSNotificationEventhandler(object sender, SMSNotificationEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class SMSNotificationEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SMSNotificationEventArgs()
        {
        }
    }
}
