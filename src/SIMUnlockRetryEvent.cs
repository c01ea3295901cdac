namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void SIMUnlockRetryEventhandler(object sender, SIMUnlockRetryEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class SIMUnlockRetryEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SIMUnlockRetryEventArgs()
        {
        }
    }
}
