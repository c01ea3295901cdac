namespace F3507gAPI
{
    /// <summary>
    /// Profile info
    /// </summary>
    public struct CurrentProfile
    {
        /// <summary>
        /// ID of the selected profile
        /// </summary>
        public int id;

        /// <summary>
        /// Name of the selected profile
        /// </summary>
        public string profileName;

        /// <summary>
        /// APN username
        /// </summary>
        public string name;

        /// <summary>
        /// APN password
        /// </summary>
        public string password;

        /// <summary>
        /// Access point name
        /// </summary>
        public string apn;
    }
}
