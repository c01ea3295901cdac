namespace F3507gAPI
{
    /// <summary>
    /// The availability of the network.
    /// </summary>
    public enum Availability
    {
        /// <summary>
        /// Availability is unkown
        /// </summary>
        Unavail,
        Unknown = 0,

        /// <summary>
        /// Network is available
        /// </summary>
        Available,

        /// <summary>
        /// Network is a current network
        /// </summary>
        Current,

        /// <summary>
        /// Network is forbidden
        /// </summary>
        Forbidden
    };   // Availablity

    /// <summary>
    /// Network availability info
    /// </summary>
    public struct NetworkData
    {
        /// <summary>
        /// Availability
        /// </summary>
        public Availability availability;

        /// <summary>
        /// The name of the network
        /// </summary>
        public string name;

        /// <summary>
        /// Code
        /// </summary>
        public string networkCode;

        /// <summary>
        /// the supported rat's by network
        /// </summary>
        public int rat;
    }
}
