namespace F3507gAPI
{
    /// <summary>
    /// Network Profile settings.
    /// </summary>
    public struct Profile
    {
        /// <summary>
        /// ID number
        /// </summary>
        public int id;
        /// <summary>
        /// APN username
        /// </summary>
        public string name;
        /// <summary>
        /// Password for network.
        /// </summary>
        public string password;
        /// <summary>
        /// Access point name
        /// </summary>
        public string apn;
        /// <summary>
        /// The name of the profile as showed in Connection Wizard and the NAP
        /// </summary>
        public string profileName;
        /// <summary>
        /// Authentication protocols, PAP, CHAP, MSCHAP ALL or NONE
        /// </summary>
        public string authenticationProtocols;
        /// <summary>
        /// Should you ask for password before dialing connection
        /// </summary>
        public bool askForPwd;
    }
}
