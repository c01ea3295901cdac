namespace F3507gAPI
{
    /// <summary>
    /// Connection state.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,

        /// <summary>
        /// Data connection up
        /// </summary>
        Connected,

        /// <summary>
        /// Connecting, Open in process
        /// </summary>
        ConnectingOpen,

        /// <summary>
        /// Connecting, find device is in process
        /// </summary>
        ConnectingDevice,

        /// <summary>
        /// Connecting, authentication in process
        /// </summary>
        ConnectingAuthenticating,

        /// <summary>
        /// Connecting, authentication succesful
        /// </summary>
        ConnectingAuthenticated,

        /// <summary>
        /// Disconnecting
        /// </summary>
        Disconnecting,

        Error,

        /// <summary>
        /// Undefined, no connection info available
        /// </summary>
        Unkonown,

        /// <summary>
        /// Connecting, checking for device
        /// </summary>
        ConnectingStart
    }

    public enum ConnectionType
    {
        Ndis,

        Ras
    }
}
