namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void SignalStrengthEventhandler(object sender, SignalStrengthEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class SignalStrengthEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SignalStrengthEventArgs()
        {
        }
    }
}
