namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void RadioEventhandler(object sender, RadioEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class RadioEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RadioEventArgs()
        {
        }
    }
}
