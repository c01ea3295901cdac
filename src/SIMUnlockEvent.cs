namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void SIMUnlockEventhandler(object sender, SIMUnlockEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class SIMUnlockEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SIMUnlockEventArgs()
        {
        }
    }
}
