namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void DeviceInsertedEventhandler(object sender, DeviceInsertedEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class DeviceInsertedEventArgs
    {
        /// <summary>
        /// Indicates the Product ID of the related device.
        /// </summary>
        public string ProductID;

        /// <summary>
        /// Indicates the Device Path of the related device.
        /// </summary>
        public string Device_Path;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceInsertedEventArgs()
        {
        }
    }
}
