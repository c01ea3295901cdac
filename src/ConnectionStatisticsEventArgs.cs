namespace F3507gAPI
{
    /// <summary>
    /// Arguments for View connection statistic Events.
    /// </summary>
    public class ConnectionStatisticsEventArgs : System.EventArgs
    {
        private ulong myRxBytes;
        private ulong myTxBytes;
        private ulong myRxRate;
        private ulong myTxRate;
        private ulong myMilliseconds;
        private int myErrorCode;

        internal ConnectionStatisticsEventArgs(Core_CalvalinWirelessDevice myDevice)
        {
            myRxBytes = myDevice.CardCore.Connection.Statistics.RxBytes;
            myTxBytes = myDevice.CardCore.Connection.Statistics.TxBytes;
            myRxRate = myDevice.CardCore.Connection.Statistics.RxRate;
            myTxRate = myDevice.CardCore.Connection.Statistics.TxRate;
            myMilliseconds = myDevice.CardCore.Connection.Statistics.Milliseconds;
            myErrorCode = 0;
        }

        /// <summary>
        /// Received Bytes in the connection occured.
        /// </summary>
        public ulong RxBytes
        {
            get
            {
                return myRxBytes;
            }
        }

        /// <summary>
        /// Transmitted Bytes in the connection occured.
        /// </summary>
        public ulong TxBytes
        {
            get
            {
                return myTxBytes;
            }
        }

        /// <summary>
        /// Received rate in the connection occured.
        /// </summary>
        public ulong RxRate
        {
            get
            {
                return myRxRate;
            }
        }

        /// <summary>
        /// Transmitted rate in the connection occured.
        /// </summary>
        public ulong TxRate
        {
            get
            {
                return myTxRate;
            }
        }

        /// <summary>
        /// Connection duration in this session in the connection occured.
        /// </summary>
        public ulong Milliseconds
        {
            get
            {
                return myMilliseconds;
            }
        }

        /// <summary>
        /// Result code for the statistics request, 0 means OK.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return myErrorCode;
            }
        }
    }
}
