namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void NetworkStatusEventhandler(object sender, NetworkStatusEventArgs e);

    /// <summary>
    /// Network status info
    /// </summary>
    public struct NetworkStatus
    {
        /// <summary>
        /// true or false
        /// </summary>
        public bool hasService;

        /// <summary>
        /// What kind of service is available
        /// </summary>
        public ServiceType service;

        /// <summary>
        /// The name of the current network
        /// </summary>
        public string OperatorName;

        /// <summary>
        /// How is phone registered to network
        /// </summary>
        public RegistrationType registration;

        /// <summary>
        /// Network code
        /// </summary>
        public string networkCode;
    }

    /// <summary>
    /// Registration type
    /// </summary>
    public enum RegistrationType
    {
        None,

        Home,

        Searching,

        Denied,

        Unknown,

        Roaming
    }

    public enum ServiceType
    {
        None,
        Unknown,
        Hsdpa,
        Umts,
        Gprs,
        Edge,
        ThreeG
    }
}
