// STAND-IN for the mobile broadband module's card core (a device this machine lacks): the
// enums and small data types of its card library that the project's files use, with the names
// and casings those files call. Where the files use two names in one role, both name one value.
using System;
using System.Collections.Generic;

namespace Semc.MobileComputing.Pcsw.Card
{
    /// <summary>Log categories; a line is kept when its level is among those set.</summary>
    [Flags]
    public enum LogLevels
    {
        None = 0,
        API = 1,
        Api = API,
        Ip = 2,
        Serial = 4,
        Raw = 8,
        Card = 16,
        Driver = 32,
        Warning = 64,
        Error = 128
    }

    /// <summary>The SIM's lock as the module reports it.</summary>
    public enum LockType
    {
        Unknown,
        NoSim,
        SimOutOfUse = NoSim,
        Ready,
        Opened = Ready,
        Pin,
        Puk,
        Simlock,
        SIMLOCK_NCK,
        PhoneToSim,
        NetworkSubset
    }

    /// <summary>How the module answered the latest command of a data block.</summary>
    public enum ATCmdResult
    {
        Success,
        Error_CME,
        Canceled_Cmd,
        Timeout_Cmd
    }

    /// <summary>Empty when the latest facility-lock command was accepted.</summary>
    public enum FacilityLockResponse
    {
        Empty,
        CmeError
    }

    /// <summary>Length of the mobile network code: from the SIM (EF_AD) or from the operator table.</summary>
    public enum MncLengthType
    {
        Undefined,
        TwoDigits,
        Mnc2Digit = TwoDigits,
        ThreeDigits,
        Mnc3Digit = ThreeDigits,
        Operator,
        InvalidChecksum
    }

    /// <summary>Session-management causes the network gives for a refused or ended data session.</summary>
    public enum SMCauses
    {
        SMCause_None,
        SMCause_UnknownOrMissingAccessPointName,
        SMCause_UnknownPdpAddressOrType,
        SMCause_UserAthenticationFailed,
        SMCause_ActivationRejectedByOperator,
        SMCause_ActivationRejectedUnspecified,
        SMCause_ServiceOptionNotSupported,
        SMCause_ServiceNotSupported,
        SMCause_ServiceOutOfOrder,
        SMCause_ServiceOptionTemporaryOutOfOrder,
        SMCause_InsufficientResources,
        SMCause_UnknownAccesspointName,
        SMCause_UnknownPdpAddressType,
        SMCause_ActivationRejectedGgsn,
        SMCause_InCollisionWithNetworkInitiatedRequest,
        SMCause_UnsupportedApn,
        SMCause_InvalidTransactionIdValue,
        SMCause_SemanticErrorInTheTftOperation,
        SMCause_SyntacticalErrorInTheTftOperation,
        SMCause_SemenaticErrorInPacketFilter,
        SMCause_SyntacticalErrorInPacketFilter,
        SMCause_InvalidPdpContextIdValue,
        SMCause_InvalidModificationParameter,
        SMCause_InvalidMandatoryElement,
        SMCause_InvalidOptionalElement,
        SMCause_UnknownInformationElement,
        SMCause_MessageTypeNotCompatibleProtocolState,
        SMCause_NetworkFailure,
        SMCause_ReactivationRequired,
        SMCause_InsuficcientResourcesForSpecificSlice,
        SMCause_NotificationOfFeatureUnsupported,
        SMCause_SemanticErrorInTheQosOperation,
        SMCause_SyntacticalErrorInTheQosOperation,
        SMCause_InvalidMappedEpsbContextValue,
        SMCause_L2errorExceedingPacketFilters,
        SMCause_Duplication,
        SMCause_InvalidBearerLibilityIndication,
        SMCause_CollisionWithNetwrokRequestedUpgrade
    }

    /// <summary>CME error codes of a connection's diagnostic report.</summary>
    public enum CmeeErrorCodes
    {
        CmeCauseInvalidPasswordEntry = 16
    }

    /// <summary>Why a connection is in its state.</summary>
    public enum ConnectionReason
    {
        Success,
        ConnectionReasonUnknown,
        ConnectionReasonGsmOnlyNotSupported
    }

    /// <summary>One network found by a network search.</summary>
    public class NetworkData
    {
        public int availability;   // 0 unknown, 1 available, 2 current, 3 forbidden
        public string name;
        public string networkCode;
        public int rat;            // 0 2G, 1 3G
    }

    /// <summary>The authentication entry used for the data connection.</summary>
    public class PapChapEntry
    {
        public int index;
        public int bearerType;
        public string userID;
        public string password;
        public string authenticationProtocols;
        public bool ask4password;
    }

    /// <summary>A text message on the card.</summary>
    public class TextMessage
    {
        public string Address { get; internal set; }
        public DateTime DateTime { get; internal set; }
        public string Type { get; internal set; }
        public string Text { get; internal set; }
    }

    /// <summary>The messages on the card, oldest first.</summary>
    public class DataMessages
    {
        private readonly List<TextMessage> messages = new List<TextMessage>();

        public int Count
        {
            get { lock (messages) { return messages.Count; } }
        }

        public TextMessage GetMessage(int index)
        {
            lock (messages) { return messages[index]; }
        }

        internal void Add(TextMessage message)
        {
            lock (messages) { messages.Add(message); }
        }
    }
}

namespace Semc.MobileComputing.Pcsw.Card.Resources
{
    /// <summary>Names of the authentication protocols in the operator list.</summary>
    public static class MiscStrings
    {
        public const string AuthenticationProtocol_PAP = "PAP";
        public const string AuthenticationProtocol_CHAP = "CHAP";
        public const string AuthenticationProtocol_MSCHAP = "MSCHAP";
        public const string AuthenticationProtocol_MSCHAPv2 = "MSCHAPv2";
    }
}
