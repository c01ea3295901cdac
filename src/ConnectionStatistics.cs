using System;

namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void ConnectionStatisticsEventhandler(object sender, ConnectionStatisticsEventArgs e);

    public struct DataCount
    {
        public UInt64 TxBytes;
        public UInt64 RxBytes;
    }
}
