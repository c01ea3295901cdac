namespace F3507gAPI
{
    /// <summary>
    /// Declaration of supported event types
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// 0
        /// indicates a new data device has been inserted
        /// </summary>
        DeviceInsertedEvent,

        /// <summary>
        /// 1
        /// Indicates data device is communicating
        /// </summary>
        DeviceCommunicatingEvent,

        /// <summary>
        /// 2
        /// Indicates data connection state
        /// </summary>    
        ConnectionStatusEvent,

        /// <summary>
        /// 3
        /// Indicates data connection statistics
        /// </summary>
        ConnectionStatisticsEvent,

        /// <summary>
        /// 4
        /// Indicates SIM lock status
        /// </summary>
        SIMLockStatusEvent,

        /// <summary>
        /// 5
        /// Indicates SIM unlock
        /// </summary>
        SIMUnlockEvent,

        /// <summary>
        /// 6
        /// Indicates SIM unlock retry
        /// </summary>
        SIMUnlockRetryEvent,

        /// <summary>
        /// 7
        /// Indicates Facility Lock status
        /// </summary>
        FacilityLockEvent,

        /// <summary>
        /// 8
        /// Indicates current radio state
        /// </summary>
        RadioEvent,

        /// <summary>
        /// 9
        /// Indicates signal change
        /// </summary>
        SignalStrengthEvent,

        /// <summary>
        /// 10
        /// Indicates network status change
        /// </summary>
        NetworkStatusEvent,

        /// <summary>
        /// 11
        /// Indicates performed network search Status
        /// </summary>
        PLMNsIdentifiedEvent,

        /// <summary>
        /// 12
        /// Indicates PLMN Select Mode change
        /// </summary>
        PLMNSelectionModeEvent,

        /// <summary>
        /// 13
        /// Indicates a GPS device has been found
        /// </summary>
        GPSDeviceFoundEvent,

        /// <summary>
        /// 14
        /// Indicates GPS Status change
        /// </summary>
        GPSStatusEvent,

        /// <summary>
        /// 15
        /// Indicates GPS Mode change
        /// </summary>
        GPSModeChangedEvent,

        /// <summary>
        /// 16
        /// Indicates an SMS notification
        /// </summary>
        SMSNotificationEvent
    }
}
