namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void FacilityLockEventhandler(object sender, FacilityLockEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class FacilityLockEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FacilityLockEventArgs()
        {
        }
    }
}
