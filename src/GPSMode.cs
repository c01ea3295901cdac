namespace F3507gAPI
{
    /// <summary>
    /// Different modes of operation for GPS Receiver.
    /// </summary>
    public enum GPSMode
    {
        /// <summary>
        /// 0
        /// GPS is disabled.
        /// </summary>
        Disabled,

        /// <summary>
        /// 1
        /// Autonomous GPS standalone mode with no assistance to the GPS receiver. Receiver must search for a new fix and download broadcast ephemerides regardless of any requests from previous sessions.
        /// </summary>
        Standalone,

        /// <summary>
        /// 2
        /// Standalone with LTO assistance. While receiving assistance, GPS receiver will not perform autonomous position calculations unless allowed by the LTO server. Will operate without assistance if no LTO data is available.
        /// </summary>
        LTO,

        /// <summary>
        /// 3
        /// Assisted MS-Based mode. In response to the LTO file download, GPS Receiver will have position calculation fallback and downloading satellite information unless server controls is disallowing this.
        /// </summary>
        AssistedMEBased,

        /// <summary>
        /// 4
        /// Assisted ME-Assist mode. In this mode GPS Receiver will use Position server to help calculating position (DCM is only done by UE).
        /// </summary>
        AssistedMEAssist
    }
}
