// STAND-IN for the mobile broadband module's card core (a device this machine lacks). CardCore
// simulates the module in memory from the settings that DeviceGcxx reads. Commands change the
// module's state at once; the notifications to the subscribed handlers are delivered in order
// from one background thread, the way a module's unsolicited reports arrive, so that those
// raised during Start() reach handlers that subscribe right after it.
using System;
using System.Collections.Generic;
using System.Threading;
using Semc.MobileComputing.Pcsw.Device;
using Semc.MobileComputing.Pcsw.GPS;

namespace Semc.MobileComputing.Pcsw.Card
{
    public interface ICardCore
    {
        StartupDomain Startup { get; }
        HardwareSettings Hardware { get; }
        NetworkDomain Network { get; }
        SubscriberDomain Subscriber { get; }
        ConnectionDomain Connection { get; }
        GpsDomain GPS { get; }
        MessagesDomain Messages { get; }
        bool IsSuspending { get; set; }
        int LastCfunSent { get; set; }
        void Start();
        void Stop();
        void StopListening();
        void SetUcs2State(bool enabled);
        void SetConnectionType(bool ras);
        void SetLogLevel(LogLevels levels);
        void LogString(LogLevels level, string text);
    }

    public class CardCore : ICardCore
    {
        /// <summary>Taken by every command and every change the module makes by itself.</summary>
        internal readonly object Sync = new object();
        internal readonly DeviceGcxx Module;

        private readonly object queueLock = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<Timer> timers = new List<Timer>();
        private Thread notifier;
        private bool running;
        private bool listening = true;

        public CardCore(IDevice device, IRas ras, IGpsDevice gps)
        {
            Module = (DeviceGcxx)device;
            Startup = new StartupDomain(this);
            Hardware = new HardwareSettings(this);
            Network = new NetworkDomain(this);
            Subscriber = new SubscriberDomain(this);
            Connection = new ConnectionDomain(this);
            GPS = new GpsDomain(this);
            Messages = new MessagesDomain(this);
        }

        public StartupDomain Startup { get; private set; }
        public HardwareSettings Hardware { get; private set; }
        public NetworkDomain Network { get; private set; }
        public SubscriberDomain Subscriber { get; private set; }
        public ConnectionDomain Connection { get; private set; }
        public GpsDomain GPS { get; private set; }
        public MessagesDomain Messages { get; private set; }
        public bool IsSuspending { get; set; }
        /// <summary>The radio level to restore after a suspend, 0 when there is none.</summary>
        public int LastCfunSent { get; set; }

        /// <summary>Starts the notification thread; the module reports in after its boot time.</summary>
        public void Start()
        {
            lock (queueLock)
            {
                running = true;
            }
            notifier = new Thread(Deliver);
            notifier.IsBackground = true;
            notifier.Start();
            After(Module.GetInt("boot.delay.ms", 100), Boot);
        }

        /// <summary>Drops the pending notifications and waits for the one being delivered.</summary>
        public void Stop()
        {
            lock (queueLock)
            {
                running = false;
                queue.Clear();
                Monitor.PulseAll(queueLock);
            }
            lock (timers)
            {
                foreach (Timer timer in timers)
                {
                    timer.Dispose();
                }
                timers.Clear();
            }
            if (notifier != null && notifier != Thread.CurrentThread)
            {
                notifier.Join(10000);
            }
        }

        /// <summary>Holds the notifications back until the module is resumed.</summary>
        public void StopListening()
        {
            lock (queueLock)
            {
                listening = false;
            }
        }

        internal void Listen()
        {
            lock (queueLock)
            {
                listening = true;
                Monitor.PulseAll(queueLock);
            }
        }

        /// <summary>The stand-in hands strings over as they are, so the character set changes nothing.</summary>
        public void SetUcs2State(bool enabled)
        {
        }

        public void SetConnectionType(bool ras)
        {
            Connection.ConnectionTypeNdis = !ras;
        }

        public void SetLogLevel(LogLevels levels)
        {
            Log.TheLog().SetLevels(levels);
        }

        public void LogString(LogLevels level, string text)
        {
            Log.TheLog().Add(level, text);
        }

        /// <summary>The module powers up as its settings say and reports each function domain.</summary>
        internal void Boot()
        {
            lock (Sync)
            {
                Startup.CardFound.IsFound = Module.GetBool("module.present");
                Startup.CardFound.IsValid = true;
                Report(Startup.CardFound);
                if (!Startup.CardFound.IsFound)
                {
                    return;
                }
                Startup.PowerOn();
                Connection.PowerOn();
                Hardware.PowerOn();
                Subscriber.PowerOn();
                Network.PowerOn();
                GPS.PowerOn();
                Messages.PowerOn();
                Hardware.Information.ResetDone = true;
            }
        }

        internal void Post(Action action)
        {
            lock (queueLock)
            {
                if (running)
                {
                    queue.Enqueue(action);
                    Monitor.PulseAll(queueLock);
                }
            }
        }

        /// <summary>Notifies the subscribers of a block once the reports before it are delivered.</summary>
        internal void Report(CardData data)
        {
            Post(data.Notify);
        }

        /// <summary>Runs action on the notification thread after dueTime ms, then every period ms.</summary>
        internal Timer After(int dueTime, Action action, int period = Timeout.Infinite)
        {
            Timer timer = new Timer(delegate { Post(action); }, null, dueTime, period);
            lock (timers)
            {
                timers.Add(timer);
            }
            return timer;
        }

        private void Deliver()
        {
            while (true)
            {
                Action action;
                lock (queueLock)
                {
                    while (running && (queue.Count == 0 || !listening))
                    {
                        Monitor.Wait(queueLock);
                    }
                    if (!running)
                    {
                        return;
                    }
                    action = queue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // A failing handler must not stop the module's reports.
                    Console.Error.WriteLine("card core: notification failed: " + e);
                    LogString(LogLevels.Error, "card core: notification failed: " + e);
                }
            }
        }
    }

    public class StartupDomain
    {
        private readonly CardCore card;

        internal StartupDomain(CardCore card)
        {
            this.card = card;
            CardFound = new CardFoundData();
            Communicating = new CommunicatingData();
        }

        public CardFoundData CardFound { get; private set; }
        public CommunicatingData Communicating { get; private set; }

        internal void PowerOn()
        {
            Communicating.DriverVersion = card.Module.Get("module.driver");
            Communicating.IsCommunicating = true;
            Communicating.IsValid = true;
            card.Report(Communicating);
        }

        /// <summary>The module lost power during the suspend: it comes back with the radio off.</summary>
        public void OnSystemResume(bool resumed)
        {
            lock (card.Sync)
            {
                card.IsSuspending = false;
                card.Hardware.RadioOff();
                Communicating.IsCommunicating = true;
                card.Report(Communicating);
            }
            card.Listen();
        }
    }

    public class HardwareSettings
    {
        /// <summary>The radio levels at which the radio is on: both radios, 2G only, 3G only.</summary>
        public enum CfunValues
        {
            FullFunctionality = 1,
            FullFunctionality_SIM_Reset = 5,
            FullFunctionality_UIM_Reset = 6
        }

        private const int RadioOffLevel = 4;
        private const int PinTries = 3;
        private const int PukTries = 10;
        private const int CmeOperationNotAllowed = 3;
        private const int CmeIncorrectPassword = 16;

        private readonly CardCore card;
        private string pin;
        private string puk;

        internal HardwareSettings(CardCore card)
        {
            this.card = card;
            Information = new InformationData();
            Radio = new RadioData();
            Lock = new LockData();
            UnlockState = new UnlockStateData();
            LockRetryData = new LockRetryData();
            FacilityLockData = new FacilityLockData();
        }

        public InformationData Information { get; private set; }
        public RadioData Radio { get; private set; }
        public LockData Lock { get; private set; }
        public UnlockStateData UnlockState { get; private set; }
        public LockRetryData LockRetryData { get; private set; }
        public FacilityLockData FacilityLockData { get; private set; }

        internal void PowerOn()
        {
            DeviceGcxx module = card.Module;
            Information.SerialNumber = module.Get("module.imei");
            Information.Model = module.Get("module.model");
            Information.Version = module.Get("module.firmware");
            Information.FwBuildDate = module.Get("module.firmware.date");
            Information.HardwareVersion = module.Get("module.hardware");
            Information.IsValid = true;

            pin = module.Get("sim.pin");
            puk = module.Get("sim.puk");
            bool pinLock = module.GetBool("sim.pin.lock");
            Lock.IsSimInserted = module.GetBool("sim.present");
            Lock.Lock = !Lock.IsSimInserted ? LockType.NoSim : (pinLock ? LockType.Pin : LockType.Ready);
            Lock.SetResult(0);
            Lock.IsValid = true;
            FacilityLockData.IsActiveSC = pinLock;
            FacilityLockData.FacilityLockResponse = FacilityLockResponse.Empty;
            FacilityLockData.SetResult(0);
            FacilityLockData.IsValid = Lock.IsSimInserted;
            LockRetryData.Chv1 = PinTries;
            LockRetryData.Chv2 = PinTries;
            LockRetryData.Unbl_chv1 = PukTries;
            LockRetryData.Unbl_chv2 = PukTries;
            LockRetryData.IsValid = Lock.IsSimInserted;
            UnlockState.Success = false;
            UnlockState.SetResult(0);
            card.Report(Lock);

            Radio.W_DisableIsBlocking = module.GetBool("radio.wdisable");
            Radio.IsOn = module.GetBool("radio.on") && !Radio.W_DisableIsBlocking;
            Radio.FunctionLevel = Radio.IsOn ? module.GetInt("radio.level", 1) : RadioOffLevel;
            Radio.IsValid = true;
            card.Report(Radio);
        }

        /// <summary>Turns the radio on at a level; W_DISABLE keeps it off.</summary>
        public void EnableGsmRadio(int functionLevel)
        {
            lock (card.Sync)
            {
                if (!Radio.W_DisableIsBlocking)
                {
                    Radio.IsOn = true;
                    Radio.FunctionLevel = functionLevel;
                }
                card.Report(Radio);
                card.Network.Update();
            }
        }

        public void DisableGsmRadio()
        {
            lock (card.Sync)
            {
                RadioOff();
            }
        }

        internal void RadioOff()
        {
            card.Connection.Drop();
            Radio.IsOn = false;
            Radio.FunctionLevel = RadioOffLevel;
            card.Report(Radio);
            card.Network.Update();
        }

        /// <summary>The stand-in keeps the level saved at suspend in LastCfunSent itself.</summary>
        public void GetRegistryLastCfun()
        {
        }

        public void Unlock(string code)
        {
            lock (card.Sync)
            {
                UnlockState.Success = false;
                if (Lock.Lock != LockType.Pin)
                {
                    UnlockState.SetResult(CmeOperationNotAllowed);
                    card.Report(UnlockState);
                }
                else if (code == pin)
                {
                    Unlocked();
                }
                else
                {
                    WrongPin(UnlockState);
                }
            }
        }

        /// <summary>The right PUK sets newPin as the PIN and unlocks; the last wrong one blocks the SIM.</summary>
        public void UnlockPuk(string code, string newPin)
        {
            lock (card.Sync)
            {
                UnlockState.Success = false;
                if (Lock.Lock != LockType.Puk)
                {
                    UnlockState.SetResult(CmeOperationNotAllowed);
                    card.Report(UnlockState);
                }
                else if (code == puk)
                {
                    pin = newPin;
                    Unlocked();
                }
                else
                {
                    UnlockState.SetResult(CmeIncorrectPassword);
                    LockRetryData.Unbl_chv1--;
                    card.Report(UnlockState);
                    card.Report(LockRetryData);
                    if (LockRetryData.Unbl_chv1 == 0)
                    {
                        Lock.Lock = LockType.SimOutOfUse;
                        card.Report(Lock);
                    }
                }
            }
        }

        /// <summary>Turns the SIM PIN lock on or off when pin is right.</summary>
        public void FacilityLockScControl(string code, bool enable)
        {
            lock (card.Sync)
            {
                if (code == pin)
                {
                    FacilityLockData.IsActiveSC = enable;
                    FacilityLockSucceeded();
                }
                else
                {
                    FacilityLockData.FacilityLockResponse = FacilityLockResponse.CmeError;
                    WrongPin(FacilityLockData);
                }
            }
        }

        public void FacilityLockScChangePin(string oldPin, string newPin)
        {
            lock (card.Sync)
            {
                if (oldPin == pin)
                {
                    pin = newPin;
                    FacilityLockSucceeded();
                }
                else
                {
                    FacilityLockData.FacilityLockResponse = FacilityLockResponse.CmeError;
                    WrongPin(FacilityLockData);
                }
            }
        }

        /// <summary>Hands the authentication entry to the module, which the stand-in notes in its log.</summary>
        public void SetPapChapData(PapChapEntry entry)
        {
            card.LogString(LogLevels.Card, "PAP/CHAP entry " + entry.index + ": user " + entry.userID +
                ", protocols " + entry.authenticationProtocols);
        }

        /// <summary>The module drops off and comes back after its reset time, as from its settings.</summary>
        public void ResetModule()
        {
            lock (card.Sync)
            {
                Information.ResetDone = false;
                card.Connection.Drop();
                card.Startup.Communicating.IsCommunicating = false;
                card.Report(card.Startup.Communicating);
            }
            card.After(card.Module.GetInt("reset.delay.ms", 500), card.Boot);
        }

        private void Unlocked()
        {
            UnlockState.Success = true;
            UnlockState.SetResult(0);
            LockRetryData.Chv1 = PinTries;
            LockRetryData.Unbl_chv1 = PukTries;
            Lock.Lock = LockType.Ready;
            card.Report(UnlockState);
            card.Report(LockRetryData);
            card.Report(Lock);
            card.Subscriber.Read();
            card.Network.Update();
        }

        private void FacilityLockSucceeded()
        {
            FacilityLockData.FacilityLockResponse = FacilityLockResponse.Empty;
            FacilityLockData.SetResult(0);
            card.Report(FacilityLockData);
        }

        /// <summary>A wrong PIN is refused with CME error 16 and costs a try; after the last the SIM needs its PUK.</summary>
        private void WrongPin(CardCommandData command)
        {
            command.SetResult(CmeIncorrectPassword);
            LockRetryData.Chv1--;
            card.Report(command);
            card.Report(LockRetryData);
            if (LockRetryData.Chv1 == 0)
            {
                Lock.Lock = LockType.Puk;
                card.Report(Lock);
                card.Network.Update();
            }
        }
    }

    public class SubscriberDomain
    {
        private const int SimPlmnEntries = 16;
        private readonly CardCore card;

        internal SubscriberDomain(CardCore card)
        {
            this.card = card;
            Sim = new SimData();
            Network = new SubscriberNetworkData();
        }

        public SimData Sim { get; private set; }
        public SubscriberNetworkData Network { get; private set; }

        /// <summary>MCC and MNC of the SIM's home network, with the MNC length the SIM gives.</summary>
        internal string HomePlmn
        {
            get
            {
                bool threeDigits = Sim.MncLengthEfad == MncLengthType.ThreeDigits ||
                    (Sim.MncLengthEfad == MncLengthType.Operator && Sim.MncLengthOperator == MncLengthType.Mnc3Digit);
                int length = threeDigits ? 6 : 5;
                return Sim.Imsi.Length >= length ? Sim.Imsi.Substring(0, length) : "";
            }
        }

        internal void PowerOn()
        {
            Sim.IsValid = false;
            Network.IsValid = false;
            Sim.Imsi = "";
            if (card.Hardware.Lock.Lock == LockType.Ready)
            {
                Read();
            }
        }

        /// <summary>Reads the SIM's files, which the SIM gives only once it is unlocked.</summary>
        internal void Read()
        {
            DeviceGcxx module = card.Module;
            string imsi = module.Get("sim.imsi");
            Sim.Imsi = imsi;
            Sim.MobileCountryCode = Digits(imsi, 0, 3);
            Sim.MobileNetworkCode2Digit = Digits(imsi, 3, 2);
            Sim.MobileNetworkCode3Digit = Digits(imsi, 3, 3);
            switch (module.Get("sim.mnc.length"))
            {
                case "2":
                    Sim.MncLengthEfad = MncLengthType.TwoDigits;
                    break;
                case "3":
                    Sim.MncLengthEfad = MncLengthType.ThreeDigits;
                    break;
                case "operator":
                    Sim.MncLengthEfad = MncLengthType.Operator;
                    break;
                default:
                    Sim.MncLengthEfad = MncLengthType.Undefined;
                    break;
            }
            Sim.ServiceProviderName = module.Get("sim.spn");
            Sim.DisplayCondition = module.GetInt("sim.spn.condition", 0);
            string[] plmns = new string[SimPlmnEntries];
            string[] listed = module.Get("sim.plmns").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < plmns.Length; i++)
            {
                plmns[i] = i < listed.Length ? listed[i].Trim() : String.Empty;
            }
            Sim.PlmnStrings = plmns;
            Network.ICCID = module.Get("sim.iccid");
            Network.VoicemailNumber = module.Get("sim.msisdn");
            Sim.IsValid = true;
            Network.IsValid = true;
            card.Report(Sim);
        }

        private static int Digits(string text, int start, int length)
        {
            int value;
            return text.Length >= start + length && Int32.TryParse(text.Substring(start, length), out value) ? value : 0;
        }
    }

    public class NetworkDomain
    {
        private const int CmeOperationNotSupported = 4;
        private const int CmeNoNetworkService = 30;
        private const int CmeNetworkNotAllowed = 32;

        /// <summary>A network in range, from a line "code,long name,short name,service,cell,bars[,forbidden]".</summary>
        private class Cell
        {
            internal string Code;
            internal string LongName;
            internal string ShortName;
            internal F3507gAPI.ServiceType Service;
            internal string CellId;
            internal int Bars;
            internal bool Forbidden;
        }

        private readonly CardCore card;
        private readonly List<Cell> cells = new List<Cell>();
        private string manualCode;

        internal NetworkDomain(CardCore card)
        {
            this.card = card;
            Service = new ServiceData();
            Signal = new SignalData();
            PLMN = new PlmnData();
            PLMNSelection = new PlmnSelectionData();
        }

        public ServiceData Service { get; private set; }
        public SignalData Signal { get; private set; }
        public PlmnData PLMN { get; private set; }
        public PlmnSelectionData PLMNSelection { get; private set; }

        internal void PowerOn()
        {
            cells.Clear();
            foreach (string line in card.Module.GetList("network"))
            {
                string[] part = line.Split(',');
                Cell cell = new Cell();
                cell.Code = part[0].Trim();
                cell.LongName = part.Length > 1 ? part[1].Trim() : "";
                cell.ShortName = part.Length > 2 ? part[2].Trim() : "";
                cell.Service = part.Length > 3 ? (F3507gAPI.ServiceType)Enum.Parse(typeof(F3507gAPI.ServiceType), part[3].Trim(), true) : F3507gAPI.ServiceType.Unknown;
                cell.CellId = part.Length > 4 ? part[4].Trim() : "";
                cell.Bars = part.Length > 5 ? Int32.Parse(part[5].Trim()) : 0;
                cell.Forbidden = part.Length > 6 && part[6].Trim() == "forbidden";
                cells.Add(cell);
            }
            manualCode = null;
            PLMNSelection.Mode = 0;
            PLMNSelection.SetResult(0);
            PLMNSelection.IsValid = true;
            Service.IsValid = false;
            Update();
        }

        /// <summary>
        /// Registers as the module would: with the radio on and the SIM ready, on the network chosen
        /// by hand, else on the home network, else on the first network in range not forbidden.
        /// Reports service and signal when the registration changed.
        /// </summary>
        internal void Update()
        {
            bool canRegister = card.Hardware.Radio.IsOn && card.Hardware.Lock.Lock == LockType.Ready;
            string home = card.Subscriber.HomePlmn;
            Cell cell = null;
            if (canRegister)
            {
                cell = manualCode != null ? Find(manualCode) : (Find(home) ?? cells.Find(c => !c.Forbidden));
            }
            F3507gAPI.RegistrationType registration = cell == null
                ? (canRegister ? F3507gAPI.RegistrationType.Searching : F3507gAPI.RegistrationType.None)
                : (cell.Code == home ? F3507gAPI.RegistrationType.Home : F3507gAPI.RegistrationType.Roaming);
            string code = cell == null ? "" : cell.Code;
            if (Service.IsValid && code == Service.Plmn && registration == Service.Registration)
            {
                return;
            }
            Service.HasService = cell != null;
            Service.Plmn = code;
            Service.Registration = registration;
            Service.ServiceType = cell == null ? F3507gAPI.ServiceType.None : cell.Service;
            Service.LongOperatorName = cell == null ? "" : cell.LongName;
            Service.ShortOperatorName = cell == null ? "" : cell.ShortName;
            Service.CellId = cell == null ? "" : cell.CellId;
            Service.SetResult(0);
            Service.IsValid = true;
            Signal.Bars = cell == null ? 0 : cell.Bars;
            Signal.IsValid = true;
            card.Report(Service);
            card.Report(Signal);
        }

        /// <summary>Searches the networks in range; the result is reported when the search ends.</summary>
        public void GetPLMNList()
        {
            lock (card.Sync)
            {
                PLMN.Searching = true;
            }
            card.Post(delegate
            {
                lock (card.Sync)
                {
                    List<NetworkData> found = new List<NetworkData>();
                    foreach (Cell cell in cells)
                    {
                        NetworkData network = new NetworkData();
                        network.networkCode = cell.Code;
                        network.name = cell.LongName;
                        network.rat = cell.Service == F3507gAPI.ServiceType.Gprs || cell.Service == F3507gAPI.ServiceType.Edge ? 0 : 1;
                        network.availability = cell.Forbidden ? 3 : (Service.HasService && cell.Code == Service.Plmn ? 2 : 1);
                        found.Add(network);
                    }
                    PLMN.Networks = found.ToArray();
                    PLMN.SetResult(0);
                    PLMN.IsValid = true;
                    PLMN.Searching = false;
                }
                PLMN.Notify();
            });
        }

        /// <summary>Mode 0 selects automatically; mode 1 registers on networkCode or refuses with a CME error.</summary>
        public void SetPLMNSelectionMode(int mode, string networkCode, int accessTechnology)
        {
            lock (card.Sync)
            {
                int error = 0;
                if (mode == 0)
                {
                    manualCode = null;
                }
                else if (mode == 1)
                {
                    Cell cell = Find(networkCode);
                    if (cell == null)
                    {
                        error = CmeNoNetworkService;
                    }
                    else if (cell.Forbidden)
                    {
                        error = CmeNetworkNotAllowed;
                    }
                    else
                    {
                        manualCode = networkCode;
                    }
                }
                else
                {
                    error = CmeOperationNotSupported;
                }
                if (error == 0)
                {
                    PLMNSelection.Mode = mode;
                }
                PLMNSelection.SetResult(error);
                card.Report(PLMNSelection);
                Update();
            }
        }

        private Cell Find(string code)
        {
            return cells.Find(c => c.Code == code);
        }
    }

    public class ConnectionDomain
    {
        private static readonly F3507gAPI.ConnectionState[] Steps =
        {
            F3507gAPI.ConnectionState.ConnectingDevice, F3507gAPI.ConnectionState.ConnectingOpen,
            F3507gAPI.ConnectionState.ConnectingAuthenticating, F3507gAPI.ConnectionState.ConnectingAuthenticated,
            F3507gAPI.ConnectionState.Connected
        };
        private const int AuthenticatedStep = 3;

        private readonly CardCore card;
        private Timer statisticsTimer;
        private DateTime connectedAt;

        internal ConnectionDomain(CardCore card)
        {
            this.card = card;
            Status = new ConnectionStatusData();
            Statistics = new StatisticsData();
            Diagnostic = new DiagnosticData();
        }

        public ConnectionStatusData Status { get; private set; }
        public StatisticsData Statistics { get; private set; }
        public DiagnosticData Diagnostic { get; private set; }
        public bool ConnectionTypeNdis { get; internal set; }

        internal void PowerOn()
        {
            StopStatistics();
            Status.State = F3507gAPI.ConnectionState.Disconnected;
            Status.Reason = ConnectionReason.Success;
            Status.IsValid = true;
            Diagnostic.IsValid = false;
        }

        /// <summary>Starts a data session; it goes through the connecting states on the module's own time.</summary>
        public void Connect(string apn, string userName, string password, string dnsAddress,
            string alternateDnsAddress, int authenticationProtocols, bool ndis)
        {
            lock (card.Sync)
            {
                if (!Status.IsDisconnected)
                {
                    return;
                }
                ConnectionTypeNdis = ndis;
                Diagnostic.IsValid = false;
                Diagnostic.SMCause = SMCauses.SMCause_None;
                Status.Reason = ConnectionReason.Success;
                Status.State = F3507gAPI.ConnectionState.ConnectingStart;
                card.Report(Status);
                card.Post(delegate { Progress(apn, 0); });
            }
        }

        /// <summary>One step of the session set-up; the network refuses an APN it does not accept.</summary>
        private void Progress(string apn, int step)
        {
            lock (card.Sync)
            {
                if (!Status.IsConnecting)
                {
                    return;
                }
                if (step == AuthenticatedStep && !Accepts(apn))
                {
                    Status.Reason = ConnectionReason.ConnectionReasonUnknown;
                    Diagnostic.SMCause = SMCauses.SMCause_UnknownOrMissingAccessPointName;
                    Diagnostic.IsValid = true;
                    End();
                    return;
                }
                Status.State = Steps[step];
                card.Report(Status);
                if (step + 1 < Steps.Length)
                {
                    card.Post(delegate { Progress(apn, step + 1); });
                }
                else
                {
                    StartStatistics();
                }
            }
        }

        public void Disconnect()
        {
            lock (card.Sync)
            {
                if (!Status.IsConnected && !Status.IsConnecting)
                {
                    return;
                }
                StopStatistics();
                Status.State = F3507gAPI.ConnectionState.Disconnecting;
                card.Report(Status);
                card.Post(delegate
                {
                    lock (card.Sync)
                    {
                        if (Status.IsDisconnecting)
                        {
                            Diagnostic.IsValid = false;
                            End();
                        }
                    }
                });
            }
        }

        /// <summary>Sets up the dial-up entry for an APN, which the stand-in notes in its log.</summary>
        public void SetUpRas(string apn)
        {
            card.LogString(LogLevels.Card, "RAS entry set up for APN " + apn);
        }

        /// <summary>The session ends at once, as when the radio goes off.</summary>
        internal void Drop()
        {
            if (Status.IsConnected || Status.IsConnecting || Status.IsDisconnecting)
            {
                StopStatistics();
                Diagnostic.IsValid = false;
                End();
            }
        }

        /// <summary>The session is over; the network's diagnostic report follows the status.</summary>
        private void End()
        {
            Status.State = F3507gAPI.ConnectionState.Disconnected;
            card.Report(Status);
            card.Report(Diagnostic);
        }

        private bool Accepts(string apn)
        {
            foreach (string accepted in card.Module.Get("apns").Split(','))
            {
                if (apn != null && apn.Length > 0 && String.Equals(accepted.Trim(), apn, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private void StartStatistics()
        {
            connectedAt = DateTime.UtcNow;
            Statistics.RxRate = (ulong)card.Module.GetInt("connection.rx.rate", 0);
            Statistics.TxRate = (ulong)card.Module.GetInt("connection.tx.rate", 0);
            Statistics.RxBytes = 0;
            Statistics.TxBytes = 0;
            Statistics.Milliseconds = 0;
            Statistics.IsValid = true;
            int period = card.Module.GetInt("connection.statistics.ms", 1000);
            statisticsTimer = card.After(period, CountBytes, period);
        }

        /// <summary>While connected, the counters grow at the rates of the settings.</summary>
        private void CountBytes()
        {
            lock (card.Sync)
            {
                if (!Status.IsConnected)
                {
                    return;
                }
                Statistics.Milliseconds = (ulong)(DateTime.UtcNow - connectedAt).TotalMilliseconds;
                Statistics.RxBytes = Statistics.RxRate * Statistics.Milliseconds / 1000;
                Statistics.TxBytes = Statistics.TxRate * Statistics.Milliseconds / 1000;
                card.Report(Statistics);
            }
        }

        private void StopStatistics()
        {
            if (statisticsTimer != null)
            {
                statisticsTimer.Dispose();
                statisticsTimer = null;
            }
        }
    }

    public class MessagesDomain
    {
        private readonly CardCore card;
        private bool arriving;

        internal MessagesDomain(CardCore card)
        {
            this.card = card;
            List = new DataMessages();
            NewSMSReceived = new CardData();
        }

        public DataMessages List { get; private set; }
        public CardData NewSMSReceived { get; private set; }

        /// <summary>The messages of the settings ("sender,time,text") arrive one by one, sms.delay.ms apart.</summary>
        internal void PowerOn()
        {
            if (arriving)
            {
                return;
            }
            arriving = true;
            int delay = card.Module.GetInt("sms.delay.ms", 1000);
            int arrival = 0;
            foreach (string line in card.Module.GetList("sms"))
            {
                string[] part = line.Split(new char[] { ',' }, 3);
                TextMessage message = new TextMessage();
                message.Address = part[0].Trim();
                DateTime sent;
                message.DateTime = part.Length > 1 && DateTime.TryParse(part[1], System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out sent) ? sent : DateTime.Now;
                message.Type = "Incoming";
                message.Text = part.Length > 2 ? part[2].Trim() : "";
                arrival += delay;
                card.After(arrival, delegate
                {
                    List.Add(message);
                    NewSMSReceived.Notify();
                });
            }
        }

        /// <summary>The stand-in keeps its messages in memory through a suspend, so nothing is to restore.</summary>
        public void RestoreAfterS1_S2()
        {
        }
    }
}

namespace Semc.MobileComputing.Pcsw.GPS
{
    using Semc.MobileComputing.Pcsw.Card;

    public class GpsDomain
    {
        private readonly CardCore card;

        internal GpsDomain(CardCore card)
        {
            this.card = card;
            GPSDeviceFound = new GpsFoundData();
            GPSReceiverStatus = new GpsReceiverData();
            GPSControl = new GpsControlData();
        }

        public GpsFoundData GPSDeviceFound { get; private set; }
        public GpsReceiverData GPSReceiverStatus { get; private set; }
        public GpsControlData GPSControl { get; private set; }

        internal void PowerOn()
        {
            GPSReceiverStatus.GPSReceiverOn = false;
            GPSReceiverStatus.Status = F3507gAPI.GPSStatus.Off;
            GPSControl.Mode = F3507gAPI.GPSMode.Disabled;
            GPSControl.FixInterval = card.Module.GetInt("gps.interval", 1);
            if (card.Module.GetBool("gps.present"))
            {
                GPSDeviceFound.IsFound = true;
                GPSDeviceFound.GPSComPortNumber = card.Module.GetInt("gps.port", 0);
                GPSDeviceFound.IsValid = true;
                GPSReceiverStatus.IsValid = true;
                GPSControl.IsValid = true;
                card.Report(GPSDeviceFound);
            }
        }

        /// <summary>Turns the receiver on in a mode and fix interval; false without a GPS device.</summary>
        public bool EnableGPS(F3507gAPI.GPSMode mode, int fixInterval)
        {
            lock (card.Sync)
            {
                if (!GPSDeviceFound.IsFound)
                {
                    return false;
                }
                GPSControl.Mode = mode;
                GPSControl.FixInterval = fixInterval;
                card.Report(GPSControl);
                if (!GPSReceiverStatus.GPSReceiverOn)
                {
                    GPSReceiverStatus.GPSReceiverOn = true;
                    GPSReceiverStatus.Status = F3507gAPI.GPSStatus.Searching;
                    card.Report(GPSReceiverStatus);
                }
                return true;
            }
        }

        public void DisableGPS()
        {
            lock (card.Sync)
            {
                GPSControl.Mode = F3507gAPI.GPSMode.Disabled;
                GPSReceiverStatus.GPSReceiverOn = false;
                GPSReceiverStatus.Status = F3507gAPI.GPSStatus.Off;
                card.Report(GPSControl);
                card.Report(GPSReceiverStatus);
            }
        }
    }
}
