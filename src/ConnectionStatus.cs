namespace F3507gAPI
{
    /// <summary>
    /// Defines the method that will handle the event
    /// </summary>
    public delegate void ConnectionStatusEventhandler(object sender, ConnectionStatusEventArgs e);

    /// <summary>
    /// Errors codes passed with ConnetionStatus event
    /// </summary>
    internal enum Errors    //Original: APIE_ Error set with all possible API errors
    {
        NO_ERROR                                   = 0,     ///< No error
        NO_VALID_DATA                              = 1001,  ///< Data has not been received
        OPERATION_NOT_ALLOWED_IN_CURRENT_STATE     = 1002,  ///< Operation not valid in that operation state
        API_NOT_OPEN                               = 1003,  ///< API has not been opened
        API_ALREADY_OPEN                           = 1004,  ///< API is already open
        API_NOT_READY_FOR_OPERATION                = 1005,  ///< API is not ready for operation yet
        TIMEOUT                                    = 1006,  ///< Operation timed out
        FUNCTION_NOT_SUPPORTED                     = 1007,  ///< Function is not supported
        INVALID_CHARACTERS_IN_TEXT_STRING          = 1008,  ///< Invalid characters in text string
        OPERATION_NOT_SUPPORTED                    = 1009,  ///< Operation not supported
        INVALID_PARAMETER                          = 1010,  ///< Invalid parameter
        UNKNOWN                                    = 1011,  ///< Unknown error

        NO_DEVICE                                  = 1100, ///< No data device
        NO_DEVICE_ACCESS                           = 1101, ///< The data device can not be accessed

        NO_SIM_CARD_ACCESS                         = 1200,  ///< Accessing SIM card failed
        SIM_ALREADY_UNLOCKED                       = 1201,  ///< SIM is already unlocked
        NOT_VALID_PIN_CODE                         = 1202,  ///< Not valid PIN code
        SIM_LOCKED                                 = 1203,  ///< SIM has been locked
        SIM_LOCK_ALREADY_ENABLED                   = 1204,  ///< SIM lock is already enabled
        SIM_LOCK_ALREADY_DISABLED                  = 1205,  ///< SIM lock is already disabled
        SIM_NOT_INSERTED                           = 1206,  ///< SIM has not been inserted
        SIM_PIN_REQUIRED                           = 1207,  ///< SIM PIN code is required
        SIM_PUK_REQUIRED                           = 1208,  ///< SIM PUK code is requried
        INCORRECT_PASSWORD                         = 1209,  ///< Incorrect password
        
        NO_ACTIVE_PROFILE                          = 1300, ///< No active profile set
        NO_PROFILE_MATCHING_ID                     = 1301, ///< Profile doesn't exist in Profile Archive
        PROFILE_NOT_SAVED                          = 1302, ///< Profile could not be saved
        CANNOT_DELETE_STANDARD_PROFILES            = 1303, ///< Standard profiles cannot be deleted
        NOT_VALID_PROFILE                          = 1304, ///< Invalid profile settings
        PROFILE_ALREADY_EXISTS                     = 1305, ///< Profile with given ID already exists
        AUTOMATIC_PROFILE_SELECTION_NOT_AVAILABLE  = 1306, ///< Profile must be selected manually
        CANNOT_MODIFY_STANDARD_PROFILES            = 1307, ///< Standard profiles cannot be modified/changed

        NO_NETWORK_SERVICE                         = 1400, ///< No network service available
        
        NOT_CONNECTED                              = 1500, ///< Connection not active, operation failed (and probably timed out)
        NOT_READY_TO_CONNECT                       = 1501, ///< Connection services are not ready for operation
        ALREADY_CONNECTED                          = 1502, ///< Connecting not allowed, connection is already active
        AUTHENTICATION_FAILED                      = 1503, ///< Authentication failed
        PDP_AUTHENTICATION_FAILURE                 = 1504,
        OPERATOR_DETERMINED_BARRING                = 1505,
        MBMS_BEARER_CAPABILITIES_INSUFFICIENT_FOR_THE_SERVICE = 1506,
        LLC_OR_SNDCP_FAILURE                       = 1507,
        INSUFFICIENT_RESOURCES                     = 1508,
        MISSING_OR_UNKNOWN_APN                     = 1509,
        UNKNOWN_PDP_ADDRESS_OR_PDP_TYPE            = 1510,
        USER_AUTHENTICATION_FAILED                 = 1511,
        ACTIVATION_REJECTED_BY_GGSN                = 1512,
        ACTIVATION_REJECTED_UNSPECIFIED            = 1513,
        SERVICE_OPTION_NOT_SUPPORTED               = 1514,
        REQUESTED_SERVICE_OPTION_NOT_SUBSCRIBED    = 1515,
        SERVICE_OPTION_TEMPORARILY_OUT_OF_ORDER    = 1516,
        NSAPI_ALREADY_USED                         = 1517,
        REGULAR_DEACTIVATION                       = 1518,
        QOS_NOT_ACCEPTED                           = 1519,
        NETWORK_FAILURE                            = 1520,
        REACTIVATION_REQUIRED                      = 1521,
        FEATURE_NOT_SUPPORTED                      = 1522,

        SEMANTIC_ERROR_IN_THE_TFT_OPERATION        = 1523,
        SYNTACTICAL_ERROR_IN_THE_TFT_OPERATION     = 1524,
        UNKNOWN_PDP_CONTEXT                        = 1525,
        SEMANTIC_ERRORS_IN_PACKET_FILTER           = 1526,
        SYNTACTICAL_ERRORS_IN_PACKET_FILTER        = 1527,
        PDP_CONTEXT_WITHOUT_TFT_ALREADY_ACTIVATED  = 1528,
        MULTICAST_GROUP_MEMBERSHIP_TIMEOUT         = 1529,

        ACTIVATION_REJECTED_BCM_VIOLATION          = 1530,
        INVALID_TRANSACTION_IDENTIFIER_VALUE       = 1531,
        SEMANTICALLY_INCORRECT_MESSAGE             = 1532,
        INVALID_MANDATORY_INFORMATION              = 1533,
        MESSAGE_TYPE_NONEXISTENT_OR_NOT_IMPLEMENTED = 1534,
        MESSAGE_TYPE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE = 1535,
        INFORMATION_ELEMENT_NONEXISTENT_OR_NOT_IMPLEMENTED = 1536,
        CONDITIONAL_IE_ERROR                       = 1537,
        MESSAGE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE = 1538,
        PROTOCOL_ERROR_UNSPECIFIED                 = 1539,
        APN_RESTRICTION_VALUE_INCOMPATIBLE_WITH_ACTIVE_PDP_CONTEXT = 1540,
        
        RADIO_OFF                                  = 1600, ///< Radio Power Mode is off so command cannot be performed (except for command to change Radio Power Mode)
        RADIO_ALREADY_ON                           = 1601, ///< Radio Power Mode is already On (ON-request was ignored)
        RADIO_ALREADY_OFF                          = 1602, ///< Radio Power Mode is already Off (OFF-request was ignored)
        RADIOMODE_ALREADY_SET                      = 1603, ///< Radio Mode is already set (SetRadioMode request was ignored)
        W_DISABLE_ACTIVE                           = 1604, ///< W_DISABLE pin is active, so Radio Power Mode cannot be changed

        SMS_APP_ALREADY_STARTED                    = 1700, ///< Trying to start SMSApp when it's already running

        NO_GPS_RECEIVER                            = 1800, ///< No GPS device
        GPS_RECEIVER_ALREADY_OFF                   = 1801, ///< GPS Device is already turned OFF
        GPS_RECEIVER_OFF                           = 1802, ///< Can't get or set GPSMode when GPS reciver is OFF
        GPS_MODE_ALREADY_SET                       = 1803, ///< New GPS Mode is already in use
        GPS_FIX_INTERVAL_ALREADY_SET               = 1804, ///< New GPS Fix interval is already in use
        GPS_ALREADY_ENABLED                        = 1805  ///< Trying to enable GPS when it's already enabled
    }

    /// <summary>
    /// Connection status event parameter
    /// </summary>
    public partial class ConnectionStatusEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionStatusEventArgs()
        {
            state = ConnectionState.Unkonown;
        }

        /// <summary>
        /// Connection state
        /// </summary>
        public ConnectionState state;
    }
}
