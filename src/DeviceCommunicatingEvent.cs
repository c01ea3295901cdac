namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void DeviceCommunicatingEventhandler(object sender, DeviceCommunicatingEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class DeviceCommunicatingEventArgs
    {
        /// <summary>
        /// Indicates the Device Path of the related device.
        /// </summary>
        public string DevicePath;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceCommunicatingEventArgs()
        {
        }
    }
}
