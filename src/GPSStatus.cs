namespace F3507gAPI
{
    /// <summary>
    /// GPS Status.
    /// </summary>
    public enum GPSStatus
    {
        /// <summary>
        /// 0
        /// GPS Device is not yet turned ON.
        /// </summary>
        Off,

        /// <summary>
        /// 1
        /// Receiver tries to find at least 3 satellites and connect them. When Receiver has locked the positions of enough satellites, it goes on with "Locked and tracking" state.
        /// </summary>
        Searching,

        /// <summary>
        /// 2
        /// GPSReceiver is searching satellites and has downloaded satellite state and has locked to at least 3 satellites.
        /// </summary>
        LockedAndTracking
    }
}
