namespace F3507gAPI
{
    /// <summary>
    /// Error codes that ConnectionStatusEventArgs hands to the caller: the session-management
    /// causes the card reports for a failed or ended data session, and the API's own connection
    /// errors. Each is the Errors value of the same meaning.
    /// </summary>
    internal static class ConnectionErrorCodes
    {
        internal const int SM_CAUSE_01 = (int)Errors.MISSING_OR_UNKNOWN_APN;                    // Unknown or missing access point name
        internal const int SM_CAUSE_02 = (int)Errors.UNKNOWN_PDP_ADDRESS_OR_PDP_TYPE;           // Unknown PDP address or type
        internal const int SM_CAUSE_03 = (int)Errors.USER_AUTHENTICATION_FAILED;                // User authentication failed
        internal const int SM_CAUSE_04 = (int)Errors.OPERATOR_DETERMINED_BARRING;               // Activation rejected by operator
        internal const int SM_CAUSE_05 = (int)Errors.ACTIVATION_REJECTED_UNSPECIFIED;           // Activation rejected, unspecified
        internal const int SM_CAUSE_06 = (int)Errors.SERVICE_OPTION_NOT_SUPPORTED;              // Service option not supported
        internal const int SM_CAUSE_07 = (int)Errors.REQUESTED_SERVICE_OPTION_NOT_SUBSCRIBED;   // Service not supported
        internal const int SM_CAUSE_08 = (int)Errors.SERVICE_OPTION_TEMPORARILY_OUT_OF_ORDER;   // Service out of order
        internal const int SM_CAUSE_09 = (int)Errors.SERVICE_OPTION_TEMPORARILY_OUT_OF_ORDER;   // Service option temporarily out of order
        internal const int SM_CAUSE_10 = (int)Errors.INSUFFICIENT_RESOURCES;                    // Insufficient resources
        internal const int SM_CAUSE_11 = (int)Errors.MISSING_OR_UNKNOWN_APN;                    // Unknown access point name
        internal const int SM_CAUSE_12 = (int)Errors.UNKNOWN_PDP_ADDRESS_OR_PDP_TYPE;           // Unknown PDP address type
        internal const int SM_CAUSE_13 = (int)Errors.ACTIVATION_REJECTED_BY_GGSN;               // Activation rejected by GGSN
        internal const int SM_CAUSE_14 = (int)Errors.PROTOCOL_ERROR_UNSPECIFIED;                // Collision with network initiated request
        internal const int SM_CAUSE_15 = (int)Errors.APN_RESTRICTION_VALUE_INCOMPATIBLE_WITH_ACTIVE_PDP_CONTEXT; // Unsupported APN
        internal const int SM_CAUSE_16 = (int)Errors.INVALID_TRANSACTION_IDENTIFIER_VALUE;      // Invalid transaction id value
        internal const int SM_CAUSE_17 = (int)Errors.SEMANTIC_ERROR_IN_THE_TFT_OPERATION;       // Semantic error in the TFT operation
        internal const int SM_CAUSE_18 = (int)Errors.SYNTACTICAL_ERROR_IN_THE_TFT_OPERATION;    // Syntactical error in the TFT operation
        internal const int SM_CAUSE_19 = (int)Errors.SEMANTIC_ERRORS_IN_PACKET_FILTER;          // Semantic error in packet filter
        internal const int SM_CAUSE_20 = (int)Errors.SYNTACTICAL_ERRORS_IN_PACKET_FILTER;       // Syntactical error in packet filter
        internal const int SM_CAUSE_21 = (int)Errors.UNKNOWN_PDP_CONTEXT;                       // Invalid PDP context id value
        internal const int SM_CAUSE_22 = (int)Errors.SEMANTICALLY_INCORRECT_MESSAGE;            // Invalid modification parameter
        internal const int SM_CAUSE_23 = (int)Errors.INVALID_MANDATORY_INFORMATION;             // Invalid mandatory element
        internal const int SM_CAUSE_24 = (int)Errors.CONDITIONAL_IE_ERROR;                      // Invalid optional element
        internal const int SM_CAUSE_25 = (int)Errors.INFORMATION_ELEMENT_NONEXISTENT_OR_NOT_IMPLEMENTED; // Unknown information element
        internal const int SM_CAUSE_26 = (int)Errors.MESSAGE_TYPE_NOT_COMPATIBLE_WITH_THE_PROTOCOL_STATE; // Message type not compatible with protocol state
        internal const int SM_CAUSE_27 = (int)Errors.NETWORK_FAILURE;                           // Network failure
        internal const int SM_CAUSE_28 = (int)Errors.REACTIVATION_REQUIRED;                     // Reactivation required
        internal const int SM_CAUSE_29 = (int)Errors.INSUFFICIENT_RESOURCES;                    // Insufficient resources for specific slice
        internal const int SM_CAUSE_30 = (int)Errors.FEATURE_NOT_SUPPORTED;                     // Feature not supported
        internal const int SM_CAUSE_31 = (int)Errors.QOS_NOT_ACCEPTED;                          // Semantic error in the QoS operation
        internal const int SM_CAUSE_32 = (int)Errors.QOS_NOT_ACCEPTED;                          // Syntactical error in the QoS operation
        internal const int SM_CAUSE_33 = (int)Errors.UNKNOWN_PDP_CONTEXT;                       // Invalid mapped EPS bearer context value
        internal const int SM_CAUSE_34 = (int)Errors.SYNTACTICAL_ERRORS_IN_PACKET_FILTER;       // Packet filters exceeded
        internal const int SM_CAUSE_35 = (int)Errors.NSAPI_ALREADY_USED;                        // Duplication
        internal const int SM_CAUSE_36 = (int)Errors.ACTIVATION_REJECTED_BCM_VIOLATION;         // Invalid bearer capability indication
        internal const int SM_CAUSE_37 = (int)Errors.PROTOCOL_ERROR_UNSPECIFIED;                // Collision with network requested upgrade

        internal const int WP_ERROR_OK = (int)Errors.NO_ERROR;
        internal const int WP_ERROR_UNSPECIFIED = (int)Errors.UNKNOWN;
        internal const int WP_ERROR_SMCAUSE_TYPE_CASTING_ERROR = (int)Errors.UNKNOWN;
        internal const int WP_ERROR_3G_ONLY_NOT_SUPPORTED = (int)Errors.OPERATION_NOT_SUPPORTED;
        internal const int WP_ERROR_RADIO_OFF = (int)Errors.RADIO_OFF;
        internal const int WP_ERROR_NO_SERVICE = (int)Errors.NO_NETWORK_SERVICE;
        internal const int WP_ERROR_NO_ACTIVE_PROFILE = (int)Errors.NO_ACTIVE_PROFILE;
    }
}
