namespace F3507gAPI
{
    /// <summary>
    /// Possible network properties
    /// </summary>
    public struct PLMNData
    {
        /// <summary>
        /// Network code of the network
        /// </summary>
        public string networkCode;

        /// <summary>
        /// Which of the supported RATs are supported by the network
        /// </summary>
        public int rat;
    }
}
