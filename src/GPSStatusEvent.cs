namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void GPSStatusEventhandler(object sender, GPSStatusEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class GPSStatusEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GPSStatusEventArgs()
        {
        }
    }
}
