namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void GPSModeChangedEventhandler(object sender, GPSModeChangedEventArgs e);
    
    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class GPSModeChangedEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GPSModeChangedEventArgs()
        {
        }
    }
}
