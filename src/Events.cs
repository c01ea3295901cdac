/*
 * Builds event-argument objects that capture device state when they are constructed: whether the
 * card is communicating, whether a card was found, and the connection state, connection type and
 * an error code. Each constructor is internal and reads from a Core_CalvalinWirelessDevice, mostly
 * through its CardCore. It stores what it reads in private fields, exposed through read-only
 * properties, so readers see the values as they were when the arguments were built.
 * ConnectionStatusEventArgs does the most work: it derives its error code from connection
 * diagnostics when those are valid, and otherwise from the connection reason followed by radio,
 * service and profile checks.
 */
using System;

namespace F3507gAPI
{
    #region DeviceCommunicating delegate and Eventargs

    public partial class DeviceCommunicatingEventArgs : System.EventArgs
    {
        /// <summary>
        /// Snapshot of the device's communicating flag plus an error code; nothing in this type
        /// sets the code to anything but 0.
        /// </summary>
        bool myIsCommunicating;
        int myErrorCode;
        /// <summary>
        /// Reads Startup.Communicating.IsCommunicating once here, so the IsCommunicating property
        /// does not follow later changes on the device.
        /// </summary>
        internal DeviceCommunicatingEventArgs(Core_CalvalinWirelessDevice myDevice)
        {
            myIsCommunicating = myDevice.CardCore.Startup.Communicating.IsCommunicating;
            myErrorCode = 0;
        }
        public bool IsCommunicating { get { return myIsCommunicating; } }
        public int ErrorCode { get { return myErrorCode;} }

    }

    #endregion

    #region DeviceInserted delegate and EventArgs  

    public partial class DeviceInsertedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Snapshot of whether a card was found, with an error code that this type always leaves at
        /// 0.
        /// </summary>
        bool myIsInserted;
        int myErrorCode;
 	    /// <summary>
 	    /// Reads Startup.CardFound.IsFound once, at construction.
 	    /// </summary>
 	    internal DeviceInsertedEventArgs(Core_CalvalinWirelessDevice myDevice)
	    {
		    myIsInserted = myDevice.CardCore.Startup.CardFound.IsFound;
            myErrorCode = 0;
	    }
        public bool IsInserted { get { return myIsInserted; } }

        public int ErrorCode { get { return myErrorCode; } }
    }

    #endregion

    #region ConnectionStatusChanged delegate and EventArgs
    public partial class ConnectionStatusEventArgs : System.EventArgs
    {
        /// <summary>
        /// Connection state, connection type and derived error code, all read when the constructor
        /// runs.
        /// </summary>
        ConnectionState myState;
        ConnectionType myConnectionType;
        int myErrorCode;

        /// <summary>
        /// The order of the checks below decides which error code wins when several conditions hold
        /// at once, so reordering them changes what callers receive.
        /// </summary>
        internal ConnectionStatusEventArgs(Core_CalvalinWirelessDevice myDevice)
        {
            myState = myDevice.CardCore.Connection.Status.State;
            // ConnectionTypeNdis picks between only two outcomes: true gives Ndis, and any other
            // value gives Ras.
            if (myDevice.CardCore.Connection.ConnectionTypeNdis == true)
            {
                myConnectionType = F3507gAPI.ConnectionType.Ndis;
            }
            else
            {
                myConnectionType = F3507gAPI.ConnectionType.Ras;
            }

            // Valid diagnostics take priority: the code then comes from the SM cause or the CME
            // error. Only when diagnostics are invalid is Status.Reason consulted.
            if (myDevice.CardCore.Connection.Diagnostic.IsValid == true)
            {
                Log.API("Connection Diagnostic data available");
                // A non-None SM cause is checked before the CME error, so when both are present
                // the SM cause mapping is the one that applies.
                if (myDevice.CardCore.Connection.Diagnostic.SMCause != global::Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_None)
                {
                    // Each listed cause maps to a distinct SM_CAUSE_nn constant, numbered 01 to 37
                    // in the order the cases appear. For example, SMCause_NetworkFailure gives
                    // SM_CAUSE_27 and SMCause_Duplication gives SM_CAUSE_35.
                    switch (myDevice.CardCore.Connection.Diagnostic.SMCause)
                    {
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UnknownOrMissingAccessPointName: myErrorCode = ConnectionErrorCodes.SM_CAUSE_01; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UnknownPdpAddressOrType: myErrorCode = ConnectionErrorCodes.SM_CAUSE_02; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UserAthenticationFailed: myErrorCode = ConnectionErrorCodes.SM_CAUSE_03; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ActivationRejectedByOperator: myErrorCode = ConnectionErrorCodes.SM_CAUSE_04; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ActivationRejectedUnspecified: myErrorCode = ConnectionErrorCodes.SM_CAUSE_05; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ServiceOptionNotSupported: myErrorCode = ConnectionErrorCodes.SM_CAUSE_06; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ServiceNotSupported: myErrorCode = ConnectionErrorCodes.SM_CAUSE_07; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ServiceOutOfOrder: myErrorCode = ConnectionErrorCodes.SM_CAUSE_08; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ServiceOptionTemporaryOutOfOrder: myErrorCode = ConnectionErrorCodes.SM_CAUSE_09; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InsufficientResources: myErrorCode = ConnectionErrorCodes.SM_CAUSE_10; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UnknownAccesspointName: myErrorCode = ConnectionErrorCodes.SM_CAUSE_11; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UnknownPdpAddressType: myErrorCode = ConnectionErrorCodes.SM_CAUSE_12; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ActivationRejectedGgsn: myErrorCode = ConnectionErrorCodes.SM_CAUSE_13; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InCollisionWithNetworkInitiatedRequest: myErrorCode = ConnectionErrorCodes.SM_CAUSE_14; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UnsupportedApn: myErrorCode = ConnectionErrorCodes.SM_CAUSE_15; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidTransactionIdValue: myErrorCode = ConnectionErrorCodes.SM_CAUSE_16; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_SemanticErrorInTheTftOperation: myErrorCode = ConnectionErrorCodes.SM_CAUSE_17; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_SyntacticalErrorInTheTftOperation: myErrorCode = ConnectionErrorCodes.SM_CAUSE_18; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_SemenaticErrorInPacketFilter: myErrorCode = ConnectionErrorCodes.SM_CAUSE_19; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_SyntacticalErrorInPacketFilter: myErrorCode = ConnectionErrorCodes.SM_CAUSE_20; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidPdpContextIdValue: myErrorCode = ConnectionErrorCodes.SM_CAUSE_21; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidModificationParameter: myErrorCode = ConnectionErrorCodes.SM_CAUSE_22; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidMandatoryElement: myErrorCode = ConnectionErrorCodes.SM_CAUSE_23; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidOptionalElement: myErrorCode = ConnectionErrorCodes.SM_CAUSE_24; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_UnknownInformationElement: myErrorCode = ConnectionErrorCodes.SM_CAUSE_25; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_MessageTypeNotCompatibleProtocolState: myErrorCode = ConnectionErrorCodes.SM_CAUSE_26; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_NetworkFailure: myErrorCode = ConnectionErrorCodes.SM_CAUSE_27; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_ReactivationRequired: myErrorCode = ConnectionErrorCodes.SM_CAUSE_28; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InsuficcientResourcesForSpecificSlice: myErrorCode = ConnectionErrorCodes.SM_CAUSE_29; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_NotificationOfFeatureUnsupported: myErrorCode = ConnectionErrorCodes.SM_CAUSE_30; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_SemanticErrorInTheQosOperation: myErrorCode = ConnectionErrorCodes.SM_CAUSE_31; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_SyntacticalErrorInTheQosOperation: myErrorCode = ConnectionErrorCodes.SM_CAUSE_32; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidMappedEpsbContextValue: myErrorCode = ConnectionErrorCodes.SM_CAUSE_33; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_L2errorExceedingPacketFilters: myErrorCode = ConnectionErrorCodes.SM_CAUSE_34; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_Duplication: myErrorCode = ConnectionErrorCodes.SM_CAUSE_35; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_InvalidBearerLibilityIndication: myErrorCode = ConnectionErrorCodes.SM_CAUSE_36; break;
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_CollisionWithNetwrokRequestedUpgrade: myErrorCode = ConnectionErrorCodes.SM_CAUSE_37; break;
                        // SMCause_None sets nothing, so myErrorCode keeps its field default of 0.
                        case Semc.MobileComputing.Pcsw.Card.SMCauses.SMCause_None:
                            break;
                        // Any SM cause value not listed above falls through to
                        // WP_ERROR_SMCAUSE_TYPE_CASTING_ERROR instead of being left at 0.
                        default: myErrorCode = ConnectionErrorCodes.WP_ERROR_SMCAUSE_TYPE_CASTING_ERROR; break;
                    }
                    // Logs the chosen integer code, not the cause name.
                    Log.API("SM cause decided: " + myErrorCode);
                }
                else if (myDevice.CardCore.Connection.Diagnostic.CMEError != Semc.MobileComputing.Pcsw.Card.CmeeErrorCodes.CmeCauseInvalidPasswordEntry)
                {
                    // Any CME error other than an invalid password entry is reported as
                    // WP_ERROR_UNSPECIFIED. The else branch yields the same code; the two differ
                    // only in that this branch logs.
                    myErrorCode = ConnectionErrorCodes.WP_ERROR_UNSPECIFIED;
                    Log.API("CME Error decided: " + myErrorCode);
                }
                else
                {
                    //User rejected the connection attempt silently. No way of telling from current API if user choice is available
                    //in any way through the API.
                    myErrorCode = ConnectionErrorCodes.WP_ERROR_UNSPECIFIED;
                }

            }
            else
            {
                // Without valid diagnostics, the error has to be inferred from the connection
                // reason and the current device state.
                Log.API("Connection Diagnostic not available");

                // Two reasons map directly to a code; every other reason falls to the default
                // branch.
                switch (myDevice.CardCore.Connection.Status.Reason)
                {
                    case Semc.MobileComputing.Pcsw.Card.ConnectionReason.ConnectionReasonGsmOnlyNotSupported:
                        // A reason of GSM-only not supported is reported as
                        // WP_ERROR_3G_ONLY_NOT_SUPPORTED.
                        myErrorCode = ConnectionErrorCodes.WP_ERROR_3G_ONLY_NOT_SUPPORTED;
                        break;
                    case Semc.MobileComputing.Pcsw.Card.ConnectionReason.ConnectionReasonUnknown:
                        myErrorCode = ConnectionErrorCodes.WP_ERROR_UNSPECIFIED;
                        break;
                    default:
                        // Checks radio, then network service, then active profile, and the first
                        // failing check decides the code. For example, with the radio off and no
                        // service the result is WP_ERROR_RADIO_OFF, not WP_ERROR_NO_SERVICE.
                        if (!myDevice.CardCore.Hardware.Radio.IsOn)   //check radio settings
                        {
                            myErrorCode = ConnectionErrorCodes.WP_ERROR_RADIO_OFF;
                        }
                        else if (!myDevice.CardCore.Network.Service.HasService)//Checks for network service        
                        {
                            myErrorCode = ConnectionErrorCodes.WP_ERROR_NO_SERVICE;
                        }
                        else if (!myDevice.ConnectionProfileManager.HasActiveProfile)//Check for connection profile  
                        {
                            myErrorCode = ConnectionErrorCodes.WP_ERROR_NO_ACTIVE_PROFILE;
                        }
                        else //No error
                        {
                            Log.API("No Connection error");
                            // WP_ERROR_OK is produced only on this path: no valid diagnostics, a
                            // reason other than the two above, and radio, service and profile all
                            // present.
                            myErrorCode = ConnectionErrorCodes.WP_ERROR_OK;
                        }
                        break;
                } //switch (Connection Reason)
            }

        }
        /// <summary>
        /// These properties only return the values fixed in the constructor; nothing here re-reads
        /// the device.
        /// </summary>
        public ConnectionState State { get { return myState; } }
        public ConnectionType ConnectionType { get { return myConnectionType; } }
        public int ErrorCode { get { return myErrorCode; } }
    }
    #endregion
}
