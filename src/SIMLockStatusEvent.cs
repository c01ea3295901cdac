namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void SIMLockStatusEventhandler(object sender, SIMLockStatusEventArgs e);

    /// <summary>
    /// Defines the event and contains needed data
    /// </summary>
    public partial class SIMLockStatusEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SIMLockStatusEventArgs()
        {
        }
    }
}
