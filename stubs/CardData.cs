// STAND-IN for the mobile broadband module's card core (a device this machine lacks): the data
// blocks in which the card keeps what the module last reported. A caller reads a block and
// subscribes to it; CardCore changes the values and notifies the subscribers from its one
// notification thread.
using System;
using F3507gAPI;

namespace Semc.MobileComputing.Pcsw.Card
{
    /// <summary>A block of module data that can be subscribed to.</summary>
    public class CardData
    {
        private event EventHandler changed;

        /// <summary>False until the module has reported this block.</summary>
        public bool IsValid { get; internal set; }

        public void Subscribe(EventHandler handler)
        {
            changed += handler;
        }

        public void Unsubscribe(EventHandler handler)
        {
            changed -= handler;
        }

        internal void Notify()
        {
            EventHandler handler = changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A block whose values come from a command, with the module's answer to it.</summary>
    public class CardCommandData : CardData
    {
        public ATCmdResult LatestATCmdresult { get; internal set; }

        public ATCmdResult LatestATCmdResult
        {
            get { return LatestATCmdresult; }
        }

        /// <summary>The CME error of the latest command, 0 when it succeeded.</summary>
        public int ErrorCode { get; internal set; }

        internal void SetResult(int cmeError)
        {
            LatestATCmdresult = cmeError == 0 ? ATCmdResult.Success : ATCmdResult.Error_CME;
            ErrorCode = cmeError;
        }
    }

    public class CardFoundData : CardData
    {
        public bool IsFound { get; internal set; }
    }

    public class CommunicatingData : CardData
    {
        public bool IsCommunicating { get; internal set; }
        public string DriverVersion { get; internal set; } = "";
    }

    public class InformationData : CardData
    {
        public string SerialNumber { get; internal set; } = "";
        public string Model { get; internal set; } = "";
        public string Version { get; internal set; } = "";
        public string FwBuildDate { get; internal set; } = "";
        public string HardwareVersion { get; internal set; } = "";
        /// <summary>True once the module has started up after power-on or a reset.</summary>
        public bool ResetDone { get; internal set; }
    }

    public class RadioData : CardData
    {
        public bool IsOn { get; internal set; }
        public bool IsTurningOn { get; internal set; }
        public bool IsTurningOff { get; internal set; }
        public bool IsRadioShutdown { get; internal set; }
        /// <summary>The +CFUN level: 1 both radios, 5 2G only, 6 3G only, 4 off.</summary>
        public int FunctionLevel { get; internal set; }
        public bool W_DisableIsBlocking { get; internal set; }
        public bool CfunEnableSent { get; set; }
    }

    public class LockData : CardCommandData
    {
        public LockType Lock { get; internal set; }
        public bool IsSimInserted { get; internal set; }

        public bool IsSimLocked
        {
            get { return IsSimInserted && Lock != LockType.Ready && Lock != LockType.Unknown && Lock != LockType.SimOutOfUse; }
        }

        public bool IsSimUnlocked
        {
            get { return Lock == LockType.Ready; }
        }
    }

    public class UnlockStateData : CardCommandData
    {
        public bool Success { get; internal set; }
        public bool IsSimUnlocking { get; internal set; }
    }

    public class LockRetryData : CardData
    {
        public int Chv1 { get; internal set; }
        public int Chv2 { get; internal set; }
        public int Unbl_chv1 { get; internal set; }
        public int Unbl_chv2 { get; internal set; }
    }

    public class FacilityLockData : CardCommandData
    {
        /// <summary>True when the SIM PIN lock ("SC" facility) is on.</summary>
        public bool IsActiveSC { get; internal set; }
        public FacilityLockResponse FacilityLockResponse { get; internal set; }
    }

    public class ServiceData : CardCommandData
    {
        public bool HasService { get; internal set; }
        public ServiceType ServiceType { get; internal set; }
        public RegistrationType Registration { get; internal set; }
        public string Plmn { get; internal set; } = "";
        public string LongOperatorName { get; internal set; } = "";
        public string ShortOperatorName { get; internal set; } = "";
        public string CellId { get; internal set; } = "";
    }

    public class SignalData : CardData
    {
        public int Bars { get; internal set; }
    }

    public class PlmnData : CardCommandData
    {
        public NetworkData[] Networks { get; internal set; } = new NetworkData[0];
        public bool Searching { get; internal set; }
    }

    public class PlmnSelectionData : CardCommandData
    {
        /// <summary>0 automatic, 1 manual.</summary>
        public int Mode { get; internal set; }
        public bool IsSettingSelection { get; internal set; }
    }

    public class SimData : CardData
    {
        public string Imsi { get; internal set; } = "";
        public int MobileCountryCode { get; internal set; }
        public int MobileNetworkCode2Digit { get; internal set; }
        public int MobileNetworkCode3Digit { get; internal set; }
        public MncLengthType MncLengthEfad { get; internal set; }
        public MncLengthType MncLengthOperator { get; set; }
        public string ServiceProviderName { get; internal set; } = "";
        public int DisplayCondition { get; internal set; }
        /// <summary>The networks the SIM lists, padded with empty strings.</summary>
        public string[] PlmnStrings { get; internal set; }
    }

    public class SubscriberNetworkData : CardData
    {
        public string ICCID { get; internal set; } = "";
        public string VoicemailNumber { get; internal set; } = "";
    }

    public class ConnectionStatusData : CardData
    {
        public ConnectionState State { get; internal set; }
        public ConnectionReason Reason { get; internal set; }

        public bool IsConnected
        {
            get { return State == ConnectionState.Connected; }
        }

        public bool IsDisconnected
        {
            get { return State == ConnectionState.Disconnected; }
        }

        public bool IsDisconnecting
        {
            get { return State == ConnectionState.Disconnecting; }
        }

        public bool IsConnecting
        {
            get
            {
                return State == ConnectionState.ConnectingStart || State == ConnectionState.ConnectingDevice ||
                    State == ConnectionState.ConnectingOpen || State == ConnectionState.ConnectingAuthenticating ||
                    State == ConnectionState.ConnectingAuthenticated;
            }
        }
    }

    public class StatisticsData : CardData
    {
        public ulong RxBytes { get; internal set; }
        public ulong TxBytes { get; internal set; }
        public ulong RxRate { get; internal set; }
        public ulong TxRate { get; internal set; }
        public ulong Milliseconds { get; internal set; }
    }

    /// <summary>The network's report at the end of a data session; valid when it gives a cause.</summary>
    public class DiagnosticData : CardData
    {
        public SMCauses SMCause { get; internal set; }
        public CmeeErrorCodes CMEError { get; internal set; }
    }
}

namespace Semc.MobileComputing.Pcsw.GPS
{
    using F3507gAPI;
    using Semc.MobileComputing.Pcsw.Card;

    public class GpsFoundData : CardData
    {
        public bool IsFound { get; internal set; }
        public int GPSComPortNumber { get; internal set; }
    }

    public class GpsReceiverData : CardData
    {
        public bool GPSReceiverOn { get; internal set; }
        public GPSStatus Status { get; internal set; }
    }

    public class GpsControlData : CardData
    {
        public GPSMode Mode { get; internal set; }
        public int FixInterval { get; internal set; }
        public int CMEErrorCode { get; internal set; }
    }
}
