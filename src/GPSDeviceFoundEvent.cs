namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void GPSDeviceFoundEventhandler(object sender, GPSDeviceFoundEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class GPSDeviceFoundEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GPSDeviceFoundEventArgs()
        {
        }
    }
}
