/*
 * Wraps one shared card-core object for the mobile broadband module and exposes device, SIM,
 * network, radio, PIN-lock, profile, connection, GPS, SMS-window and logging operations as methods
 * that return integer codes from the Errors enum. One instance per process is handed out by
 * GetCalvalinDevice and counted, and Close only tears the device down when the last holder
 * releases it. Nearly every operation first switches on the GsmStateMachine state: Starting and
 * NoDevice map to a missing-device error, and Communicating maps to a busy error. Only after that
 * check does an operation read the card's cached data or send a command. Values the card has not
 * read yet (IsValid false) come back as a retry-soon error with an empty, zero or default value.
 * Results of long operations such as PLMN searches, unlocks and connection changes arrive later
 * through the callbacks registered with the SystemEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using Microsoft.Win32;
using Semc.MobileComputing.Pcsw.Card;
using Semc.MobileComputing.Pcsw.Device;
using System.Diagnostics;
using System.Threading;
using F3507gAPI_SMS;
using F3507gAPI.Resources;
using System.Resources;
using System.Globalization;
using System.Reflection;

[assembly: AssemblyVersion("1.0.1046.2")]
[assembly: AssemblyFileVersion("1.0.1046.2")]

namespace F3507gAPI
{
    /// <summary>
    /// Single process-wide facade over the card core: the private constructor and the static
    /// instance field ensure that every caller of GetCalvalinDevice shares the same card, state
    /// machine, profile manager and event handler.
    /// </summary>
    internal sealed class Core_CalvalinWirelessDevice
    {

        /// <summary>
        /// The card core built in the constructor from the device, RAS and GPS objects; every read
        /// and command in this class goes through it, and Close stops it but does not replace it.
        /// </summary>
        private ICardCore myCard;
        private ConnectionProfileManager myConnectionProfileManager;
        /// <summary>
        /// Starts false here and is set to true by the constructor; outside code reads and writes
        /// it only through the Persistence property.
        /// </summary>
        private bool myPersistence = false;
        /// <summary>
        /// Its State is the gate checked at the top of almost every operation; it is created with a
        /// reference to this object and set to null by Close.
        /// </summary>
        private GsmStateMachine myGsmStateMachine = null;

        /// <summary>
        /// Receives card events and forwards them to callbacks registered per EventType;
        /// StartNotify, StopNotify and the RegisterCallback/DeregisterCallback overloads all
        /// delegate to it.
        /// </summary>
        private SystemEventHandler mySystemEventHandler;
        /// <summary>
        /// Raised by Reset just before the module reset is requested, so that subscribers added
        /// through RegisterResetCallback can react before the card goes away.
        /// </summary>
        public event ResetEventHandler ResetEvent;

        
        /// <summary>
        /// SMS core bound to the same card; LaunchSMSUtility runs its dialog on a separate thread
        /// and CloseSMSUtility stops it.
        /// </summary>
        SMSCore mySMSCore;

        internal ConnectionProfileManager ConnectionProfileManager
        {
            get { return myConnectionProfileManager; }
            private set { myConnectionProfileManager = value; }
        }

        internal ICardCore CardCore
        {
            get { return myCard; }
        }

        internal GsmStateMachine GsmStateMachine
        {
            get { return myGsmStateMachine; }
        }

        /// <summary>
        /// The constructor makes this true; apart from this property, nothing in this class reads
        /// or changes the value.
        /// </summary>
        internal bool Persistence
        {
            get { return myPersistence; }
            set { myPersistence = value; }
        }

        
        /// <summary>
        /// Singleton - This is the private constructor for this class. Singleton pattern is used,
        /// based on this pattern we need a private constructor to make sure it can't be instanciated
        /// from outside. Also this class is 'sealed' which means it cannot be inherited.
        /// </summary>
        private Core_CalvalinWirelessDevice()
        {
            // The valuable log files are saved into a file.
            Semc.MobileComputing.Pcsw.Card.Log.SaveToFileSupported(true);

            //Calvalin setup and run driver in the following folder:
            try
            {
                // Reads the module's registry key under HKLM; when it has a BinPath value, the
                // process working directory is switched to it before any device object is created,
                // so paths resolved relative to the working directory from then on point there.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Calvalin\\WirelessModule");
                if (key != null)
                {
                    string[] valueNames = key.GetValueNames();
                    foreach (string valueName in valueNames)
                    {
                        if (valueName == "BinPath")
                        {
                            // Changes the current directory for the whole process, not just for
                            // this object, so any other relative file access in the host
                            // application is affected too.
                            System.Environment.CurrentDirectory = (string)key.GetValue(valueName);
                        }
                    }
                }
            }
            catch (SystemException)
            {
            }

            // The device, RAS and GPS back ends are created fresh here and handed to the card
            // core, which owns them from then on.
            IDevice device = new DeviceGcxx();
            IRas ras = new Ras();
            IGpsDevice gps = new GpsDevice();

            myCard = new CardCore(device, ras, gps);           

            // Applied after the card exists but before any helper is created.
            myPersistence = true;    //default = enabled

            Log.Start(myCard);   //Information: Has to be called after device is initialized
            Log.API("CalvalinWirelessDevice constructor");
                        
            // The event handler, profile manager and state machine all receive this object, so
            // they have to be created only after myCard is assigned; Start must run last because
            // it calls into all of them.
            mySystemEventHandler = new SystemEventHandler(this);
            myConnectionProfileManager = new ConnectionProfileManager(this);
            myGsmStateMachine = new GsmStateMachine(this);
            // The second argument is the module-mode flag named in the trailing comment; the SMS
            // core shares the same card instance as everything else here.
            mySMSCore = new SMSCore(myCard,true); //Start in Module mode = true

            // Start runs inside the constructor, so by the time GetCalvalinDevice returns the
            // instance, the card has been started and the initial device-inserted handling has
            // been triggered.
            Start();
        }

        ~Core_CalvalinWirelessDevice()
        {
            
        }

        /// <summary>
        /// Hands out the shared instance and a session id through the ref parameter. On success id
        /// takes the next value of sessionId, so the first call in a process gets 1001 and the next
        /// gets 1002. On failure it returns null with id set to 101. Each successful call raises
        /// instanceCount by one, and every call should be balanced by one Close.
        /// </summary>
        public static Core_CalvalinWirelessDevice GetCalvalinDevice(ref int id)
        {
            bool createdNew = true;
            //1. Create instance count in order to get current number of apps running
            try
            {
                // The named mutex handle is opened only once per process and kept in the static
                // field. Later calls skip this block, so createdNew keeps its initial true value
                // for them.
                if (mutex == null)
                {               
                    // The mutex is created without initial ownership and is never waited on. Only
                    // createdNew matters here: it is false when a mutex with this name already
                    // existed when the handle was opened.
                    mutex = new Mutex(false, "Local+emIAemICKE+2008", out createdNew);
                }
            }
            catch (SystemException)
            {
                id = 101;
                return null;
            }
            // This is only reached with createdNew false on the call that just opened the handle.
            // If the named mutex already existed and this process has no instance yet, the handle
            // is dropped and null is returned. The field is then null again, so the next call
            // tries afresh.
            if (!createdNew && instance == null && mutex != null)
            {
                // In case of hang during creation the instancecount stays at 0 and the mutex is alive.
                // To avoid deadlock we kill the mutex and then carry on.
                id = 101;
                mutex.Close();
                mutex = null;
                return null;
            }

            // The count and the id both advance before the object is built, so the caller holding
            // id 1001 is also counted in instanceCount even when it is the one that triggers
            // construction.
            instanceCount++;
            id = ++sessionId;
            //2. Create the object if not already created.
            if (instance == null)
            {
                // Only the first successful caller pays for construction, which starts the card;
                // later callers get the same object with its current state.
                instance = new Core_CalvalinWirelessDevice();
            }
            //3. return the single object created
            return instance;
        }

        /// <summary>
        /// Brings the card up in a fixed order: the UCS2 and RAS connection settings are applied
        /// before myCard.Start, then event handling starts. A device-inserted pass is forced for a
        /// module that is already present, and the profile manager starts last, once events can
        /// reach it.
        /// </summary>
        private void Start()
        {                
            Log.API("CalvalinWirelessDevice Start");          

            // Settings that should always be True
            myCard.SetUcs2State(true);  //USC2 needed by Api Dll and TextConverter
            myCard.SetConnectionType(true);  //Ras needed for connection
                        
            // Must come after the two settings above so that the card starts with UCS2 and RAS
            // already selected.
            myCard.Start();
            mySystemEventHandler.Start();            
            // Calls the inserted handler directly with null sender and args, as if the insertion
            // event had just arrived, because a module present at startup would otherwise never
            // produce that event.
            mySystemEventHandler.OnDeviceInserted(null, null); //Initiate DeviceInserted
            // Started after the event handler so that the profile manager starts only once card
            // events are being handled.
            myConnectionProfileManager.Start();
        }

        /// <summary>
        /// Releases one reference; same as Close(false).
        /// </summary>
        internal void Close()
        {
            Close(false);            
        }

        /// <summary>
        /// Reference-counted shutdown. With three holders, two plain Close calls only decrement (3
        /// to 2, then 2 to 1), and the third performs the full teardown. Passing force collapses
        /// the count to 1 first, so a single call tears down regardless of other holders.
        /// </summary>
        internal void Close(bool force)
        {
            // Forcing does not skip any teardown step; it only makes the count look like the last
            // holder so that the code below runs.
            if (force && instanceCount > 1)
            {
                instanceCount = 1;
            }
            // Other holders remain, so the card, mutex and singleton stay alive and only the count
            // drops.
            if (instanceCount > 1)
            {
                --instanceCount;
                //normal instance shutdown
                return;
            }

            // Guards against a second full close: after teardown, instanceCount is 0 and instance
            // is null, so repeated calls return immediately.
            if (instanceCount == 0 || instance == null)
            {
                return;
            }

            Log.API("CalvalinWirelessDevice Application closing");

            //Check for connection
            if (myCard.Connection.Status.IsConnected || myCard.Connection.Status.IsConnecting)
            {
                // An active or pending data session is torn down before the card is stopped, then
                // the connection status is polled until it reports disconnected.
                Disconnect();
                // Polls every 200 ms for at most 5000 ms, so at most 25 sleeps; after that,
                // shutdown continues even if the connection never reported disconnected.
                int timer = 5000;
                do
                {
                    Thread.Sleep(200);
                    timer = timer - 200;
                    if (timer <= 0)
                        break;  //Failsafe if unit hangs or no dunReady. 5sec
                }
                while (!myCard.Connection.Status.IsDisconnected);
            }            

            // Event handling stops before the card so that no callbacks fire into helpers that are
            // about to be released.
            mySystemEventHandler.Stop();
            myCard.Stop();
            
            // Closing the handle and clearing the field lets the next GetCalvalinDevice open a
            // fresh handle and rerun its createdNew check.
            mutex.Close();
            mutex = null;
            instanceCount = 0;

            // Clearing the static instance makes the next GetCalvalinDevice build a new object and
            // run the constructor again; this object's helper references are cleared as well, so
            // it is not meant to be reused.
            instance = null;
            myGsmStateMachine = null;
            myConnectionProfileManager = null;
            mySystemEventHandler = null;
            
        }

        /// <summary>
        /// Returns the module serial number from the hardware information. This is the guard
        /// pattern used throughout: Starting or NoDevice gives NO_DEVICE, Communicating gives
        /// NO_DEVICE_ACCESS, and both return an empty string. Any other state reads cached card data.
        /// </summary>
        internal string GetIMEI(ref int err)
        {         
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    // IsValid is false until the card has read this block from the module; the
                    // caller gets NO_VALID_DATA with an empty string and is expected to ask again.
                    if (myCard.Hardware.Information.IsValid)
                    {
                        return myCard.Hardware.Information.SerialNumber;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Returns the SIM's IMSI. Unlike the hardware getters, it also refuses while the state is
        /// Initializing, NoSim or SimLocked, reporting SIM_NOT_INSERTED, because SIM data cannot be
        /// read in those states.
        /// </summary>
        internal string GetIMSI(ref int err)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                case RadioState.Initializing:
                case RadioState.NoSim:
                case RadioState.SimLocked:
                    err = (int)Errors.SIM_NOT_INSERTED;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Subscriber.Sim.IsValid)
                    {
                        return myCard.Subscriber.Sim.Imsi;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Same SIM-state gating as GetIMSI, but the ICCID comes from the Subscriber.Network block,
        /// so its validity flag is the one checked.
        /// </summary>
        internal string GetICCID(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                case RadioState.Initializing:
                case RadioState.NoSim:
                case RadioState.SimLocked:
                    err = (int)Errors.SIM_NOT_INSERTED;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Subscriber.Network.IsValid)
                    {
                        return myCard.Subscriber.Network.ICCID;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Returns the mobile country code from the SIM block, or 0 with an error code; callers
        /// must check err because 0 is also the error return value.
        /// </summary>
        internal int GetMCC(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return 0;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return 0;
                case RadioState.Initializing:
                case RadioState.NoSim:
                case RadioState.SimLocked:
                    err = (int)Errors.SIM_NOT_INSERTED;
                    return 0;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Subscriber.Sim.IsValid)
                    {
                        return myCard.Subscriber.Sim.MobileCountryCode;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return 0;
                    }
            }
        }

        /// <summary>
        /// Returns the mobile network code, choosing its digit count from the SIM data. The length
        /// from MncLengthEfad wins when it is known; otherwise MncLengthOperator decides. If
        /// neither gives two or three digits, the code is treated as not yet known and NO_VALID_DATA
        /// is reported.
        /// </summary>
        internal int GetMNC(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return 0;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return 0;
                case RadioState.Initializing:
                case RadioState.NoSim:
                case RadioState.SimLocked:
                    err = (int)Errors.SIM_NOT_INSERTED;
                    return 0;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Subscriber.Sim.IsValid)
                    {
                        // Example: when MncLengthEfad says TwoDigits, the two-digit code is
                        // returned even if MncLengthOperator says ThreeDigits, because the Efad
                        // checks come first in this chain.
                        if (myCard.Subscriber.Sim.MncLengthEfad == MncLengthType.TwoDigits)
                        {
                            return myCard.Subscriber.Sim.MobileNetworkCode2Digit;
                        }
                        else if (myCard.Subscriber.Sim.MncLengthEfad == MncLengthType.ThreeDigits)
                        {
                            return myCard.Subscriber.Sim.MobileNetworkCode3Digit;
                        }
                        else if (myCard.Subscriber.Sim.MncLengthOperator == MncLengthType.TwoDigits)
                        {
                            return myCard.Subscriber.Sim.MobileNetworkCode2Digit;
                        }
                        else if (myCard.Subscriber.Sim.MncLengthOperator == MncLengthType.ThreeDigits)
                        {
                            return myCard.Subscriber.Sim.MobileNetworkCode3Digit;
                        }
                        else
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return 0;
                        }
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return 0;
                    }
            }
        }

        /// <summary>
        /// The returned value is taken from Subscriber.Network.VoicemailNumber. An empty value is
        /// still returned, but err is set to NO_VALID_DATA, so callers cannot tell an unread value
        /// from an empty one except through err.
        /// </summary>
        internal string GetMSISDN(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Subscriber.Network.IsValid)
                    {
                        string msisdn = myCard.Subscriber.Network.VoicemailNumber;
                        if (msisdn.Equals("")){
                            err = (int)Errors.NO_VALID_DATA;
                        }
                        return msisdn;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Turns the radio on in the requested mode or turns it off. The mode maps to a function
        /// level: TwoG gives 5, ThreeG gives 6, and any other mode gives 1; GetRadioMode applies
        /// the reverse mapping. Turning off first ends any data session. The return value only says
        /// whether the command was issued, not whether the radio has reached the new state.
        /// </summary>
        internal int SetRadioState(bool turnOn, RadioMode radioMode)
        {
           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                                
                default:
                    int funcLevel;
                    int timer;
                    if (turnOn)
                    {
                        // Example: SetRadioState(true, RadioMode.ThreeG) computes funcLevel 6 and
                        // sends it through EnableGsmRadio unless the radio is already on at level
                        // 6.
                        switch (radioMode)
                        {
                            case RadioMode.TwoG:
                                funcLevel = 5;
                                break;
                            case RadioMode.ThreeG:
                                funcLevel = 6;
                                break;
                            default:
                                funcLevel = 1;
                                break;
                        }
                        // A blocking W_Disable state refuses the request before anything else. A
                        // radio already on at the same function level returns RADIO_ALREADY_ON, which
                        // SetRadioMode turns into RADIOMODE_ALREADY_SET.
                        if (myCard.Hardware.Radio.W_DisableIsBlocking)
                        {
                            return (int)Errors.W_DISABLE_ACTIVE;
                        }
                        else if (myCard.Hardware.Radio.IsOn &&
                            funcLevel == myCard.Hardware.Radio.FunctionLevel)    //No change needed
                        {
                            return (int)Errors.RADIO_ALREADY_ON;
                        }
                        else
                        {
                            // The same call covers switching on and changing the mode of a radio
                            // that is already on, since only the level differs.
                            myCard.Hardware.EnableGsmRadio(funcLevel);                            
                        }
                    }
                    else
                    {
                        // Turning off a radio that is already off is reported as its own error
                        // code, not as success.
                        if (!myCard.Hardware.Radio.IsOn)
                        {
                            return (int)Errors.RADIO_ALREADY_OFF;
                        }
                        // An active or connecting session is disconnected before the radio is
                        // disabled, then polled until disconnected or until the timeout below.
                        if (myCard.Connection.Status.IsConnected || myCard.Connection.Status.IsConnecting)
                        {
                            Disconnect();
                            // Polls every 200 ms; 2600 ms gives at most 13 sleeps, after which the
                            // radio is disabled whether or not the disconnect completed. This is
                            // shorter than the 5000 ms used by Close and Reset.
                            timer = 2600;
                            do
                            {
                                Thread.Sleep(200);
                                timer = timer - 200;
                                if (timer <= 0)
                                    break;  //Failsafe if unit hangs or no dunReady.
                            }
                            while (!myCard.Connection.Status.IsDisconnected);
                        }

                        myCard.Hardware.DisableGsmRadio();                        
                    }
                    break;
            }

            // Reached only after the radio was enabled or disabled above; every refusal has
            // already returned its own code.
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Reports whether the radio is on; false with NO_VALID_DATA means the radio block has not
        /// been read yet, not that the radio is off.
        /// </summary>
        internal bool GetRadioState(ref int err)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:                    
                    err = (int)Errors.NO_DEVICE;
                    return false;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return false;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Radio.IsValid)
                    {
                        return myCard.Hardware.Radio.IsOn;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return false;
                    }                   
            }
        }

        /// <summary>
        /// Returns the model string from the hardware information block, with the same device guard
        /// and retry rule as GetIMEI.
        /// </summary>
        internal string GetDeviceType(ref int err)
        {         
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Information.IsValid)
                    {
                        return myCard.Hardware.Information.Model;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Fills a NetworkStatus record. The record is always returned, even on error, and starts
        /// with no service, ServiceType.None, RegistrationType.None and empty strings, so callers
        /// always receive those defaults on any error path.
        /// </summary>
        internal NetworkStatus GetNetworkStatus(ref int err)
        {            
            // Defaults are set before the state check so that the missing-device and busy returns
            // still hand back a fully initialised record.
            NetworkStatus networkData = new NetworkStatus();
            networkData.hasService = false;
            networkData.service = ServiceType.None;
            networkData.OperatorName = "";
            networkData.registration = RegistrationType.None;
            networkData.networkCode = "";
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return networkData;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return networkData;
                default:
                    err = (int)Errors.NO_ERROR;
                    // hasService is copied before the validity check, so a NO_VALID_DATA result can
                    // still carry hasService true while the other fields keep their defaults.
                    networkData.hasService = myCard.Network.Service.HasService;
                    if (networkData.hasService)
                    {
                        // Service can be reported before its details are valid; in that case the
                        // function returns early with only hasService filled in.
                        if (!myCard.Network.Service.IsValid)
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return networkData;
                        }
                        networkData.service = myCard.Network.Service.ServiceType;
                        networkData.networkCode = myCard.Network.Service.Plmn;
                        // The long operator name is preferred; the short name is used only when
                        // the long one is empty.
                        if (myCard.Network.Service.LongOperatorName.Length == 0)
                        {
                            networkData.OperatorName = myCard.Network.Service.ShortOperatorName;
                        }
                        else
                        {
                            networkData.OperatorName = myCard.Network.Service.LongOperatorName;
                        }                        
                        networkData.registration = myCard.Network.Service.Registration;
                    }
                    else
                    {
                        err = (int)Errors.NO_NETWORK_SERVICE;
                    }
                    return networkData;
            }
            
        }

        /// <summary>
        /// Builds the operator name to display by combining the network operator names with the
        /// SIM's service provider name. The SIM display-condition bits decide whether both appear.
        /// Without service it returns an empty string with NO_NETWORK_SERVICE; when both operator
        /// names are empty it returns an empty string with no error.
        /// </summary>
        public string GetOperatorDisplayString(ref int err)
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;

                    // Without service there is no operator to name, so the function returns before
                    // any SIM or network name is read.
                    if (myCard.Network.Service.HasService == false)
                    {
                        err = (int)Errors.NO_NETWORK_SERVICE;
                        return "";
                    }

                    StringBuilder opName = new StringBuilder();
                    // Both names empty means the network has not given an operator name yet; empty
                    // is returned while err stays at NO_ERROR.
                    if (myCard.Network.Service.LongOperatorName == string.Empty &&
                        myCard.Network.Service.ShortOperatorName == string.Empty)
                    {
                        return string.Empty;
                    }

                    // The home-network branch applies when registration is Home or when the
                    // current PLMN appears in the SIM's PLMN list; every other network goes to the
                    // roaming branch below.
                    if ((myCard.Network.Service.Registration == RegistrationType.Home) ||
                        PlmnIsInSimList(myCard.Network.Service.Plmn))
                    {
                        if (myCard.Subscriber.Sim.ServiceProviderName != string.Empty)
                        {
                            // On the home network with a provider name present, bit value 1 of
                            // DisplayCondition adds the network name. Example: provider name "A",
                            // long name "B" and condition 1 give "A B"; condition 0 gives just
                            // "A".
                            if ((myCard.Subscriber.Sim.DisplayCondition & 1) > 0) //HPLMN (not in SPN)
                            {
                                opName.Append(myCard.Subscriber.Sim.ServiceProviderName);
                                opName.Append(' ');
                                opName.Append(myCard.Network.Service.LongOperatorName);
                            }
                            else
                            {
                                opName.Append(myCard.Subscriber.Sim.ServiceProviderName);
                            }
                            return opName.ToString();
                        }
                        else if (myCard.Network.Service.LongOperatorName != string.Empty)
                        {
                            return myCard.Network.Service.LongOperatorName;
                        }
                        else
                        {
                            return myCard.Network.Service.ShortOperatorName;
                        }
                    }
                    else
                    {
                        // On any other network the long operator name always leads. Bit value 2 of
                        // DisplayCondition, when clear, appends the provider name: long name "B",
                        // provider "A" and condition 0 give "B A"; condition 2 gives just "B".
                        opName.Append(myCard.Network.Service.LongOperatorName);

                        if ((myCard.Subscriber.Sim.DisplayCondition & 2) == 0)
                        {
                            if (myCard.Subscriber.Sim.ServiceProviderName != string.Empty)
                            {
                                opName.Append(' ');
                                opName.Append(myCard.Subscriber.Sim.ServiceProviderName);
                            }

                        }
                        return opName.ToString();
                    }
            }
           
        }

        /// <summary>
        /// Tells whether a PLMN string is one of the entries the SIM lists, which makes
        /// GetOperatorDisplayString treat that network like the home network.
        /// </summary>
        private bool PlmnIsInSimList(string plmn)
        {
            int index = 0;

            // A SIM that has no PLMN list yet counts as no match rather than an error.
            if (myCard.Subscriber.Sim.PlmnStrings == null)
            {
                return false;
            }

            // Walks the entries in order, compares at most the first 15, stops at the first empty
            // entry, and returns true on the first exact string match.
            while (myCard.Subscriber.Sim.PlmnStrings[index] != string.Empty && index < 15)
            {
                if (myCard.Subscriber.Sim.PlmnStrings[index].Equals(plmn))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Returns the signal strength in bars. Without service it reports NO_NETWORK_SERVICE and 0
        /// bars; with service but no valid reading yet it reports NO_VALID_DATA; in both cases the
        /// value is 0, just as for a real zero-bar reading.
        /// </summary>
        internal int GetRssiBar(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return 0;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return 0;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Network.Service.HasService == false)
                    {
                        err = (int)Errors.NO_NETWORK_SERVICE;
                        return 0;
                    }
                    else
                    {
                        if (myCard.Network.Signal.IsValid)
                        {
                            return (int)myCard.Network.Signal.Bars;
                        }
                        else
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return 0;
                        }
                    }
            }
        }

        /// <summary>
        /// Returns the firmware build date string from the hardware information block, with the
        /// same device guard and retry rule as GetIMEI.
        /// </summary>
        internal string GetFirmwareBuildDate(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Information.IsValid)
                    {
                        return myCard.Hardware.Information.FwBuildDate;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }

            }
        }

        /// <summary>
        /// Returns the hardware version string from the same information block as GetIMEI and
        /// GetFirmwareVersion.
        /// </summary>
        internal string GetHardwareVersion(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Information.IsValid)
                    {
                        return myCard.Hardware.Information.HardwareVersion;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Unlike the other version getters, reads from the Startup.Communicating block, so its
        /// validity depends on that startup data rather than on the hardware information block.
        /// </summary>
        internal string GetDriverVersion(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Startup.Communicating.IsValid)
                    {
                        return myCard.Startup.Communicating.DriverVersion;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Returns the firmware version string from the hardware information block.
        /// </summary>
        internal string GetFirmwareVersion(ref int err)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Information.IsValid)
                    {
                        return myCard.Hardware.Information.Version;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return "";
                    }
            }
        }

        /// <summary>
        /// Returns the serving cell id; it needs service and a valid service block, like
        /// GetNetworkStatus.
        /// </summary>
        internal string GetCellID(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return "";
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return "";
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Network.Service.HasService == false)
                    {
                        err = (int)Errors.NO_NETWORK_SERVICE;
                        return "";
                    }
                    else
                    {
                        if (myCard.Network.Service.IsValid)
                        {
                            return myCard.Network.Service.CellId;
                        }
                        else
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return "";
                        }
                    }
            }
        }

        /// <summary>
        /// Maps the radio's current function level back to a mode: 1 gives ThreeGPreferred, 5 gives
        /// TwoG and 6 gives ThreeG. ThreeGPreferred is also the value returned on every error path,
        /// so err must be checked to tell it apart from a real result.
        /// </summary>
        internal RadioMode GetRadioMode(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return RadioMode.ThreeGPreferred;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return RadioMode.ThreeGPreferred;                   
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Radio.IsValid)
                    {
                        // Any other level is reported as RADIO_OFF; a radio that is switched
                        // off is expected to show a level outside these three.
                        switch (myCard.Hardware.Radio.FunctionLevel)
                        {
                            case 1:
                                return RadioMode.ThreeGPreferred;
                            case 5:
                                return RadioMode.TwoG;
                            case 6:
                                return RadioMode.ThreeG;
                            default:
                                err = (int)Errors.RADIO_OFF;
                                return RadioMode.ThreeGPreferred;
                        }
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return RadioMode.ThreeGPreferred;
                    }
            }            
        }

        /// <summary>
        /// Changes the mode of a radio that is already on by calling SetRadioState(true, mode); it
        /// never switches the radio on.
        /// </summary>
        internal int SetRadioMode(RadioMode radioMode)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:                    
                    // With the radio off the call is refused rather than turning the radio on in
                    // the new mode.
                    if (myCard.Hardware.Radio.IsOn)
                    {
                        // All of SetRadioState's checks and codes pass through unchanged, except
                        // RADIO_ALREADY_ON, which is renamed RADIOMODE_ALREADY_SET for this caller.
                        int ret = SetRadioState(true, radioMode);                        
                        if (ret == (int)Errors.RADIO_ALREADY_ON)
                        {
                            return (int)Errors.RADIOMODE_ALREADY_SET;
                        }
                        else
                        {
                            return ret;
                        }
                    }
                    else
                    {
                        return (int)Errors.RADIO_OFF;
                    }
            }
        }

        /// <summary>
        /// Starts an asynchronous search for available networks. Only NoService, NoProfile and Idle
        /// allow it. The return value is 0 when the search was started, or an error code; the list
        /// itself arrives later through events.
        /// </summary>
        internal int GetPLMNSelection()
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                // With the radio off the state machine reports RadioOff, which gets the same code
                // as a radio found off below.
                case RadioState.RadioOff:
                    return (int)Errors.RADIO_OFF;
                // These three states fall through to the search; every other state is refused in
                // the default branch.
                case RadioState.NoService:
                case RadioState.NoProfile:
                case RadioState.Idle:
                    break;
                default:
                    // The refusal code explains why searching is not possible: no usable SIM, a
                    // SIM lock still pending, the radio off, or otherwise the generic
                    // OPERATION_NOT_ALLOWED_IN_CURRENT_STATE for states such as connecting or
                    // connected.
                    if (myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.SimOutOfUse)
                    {
                        return (int)Errors.SIM_NOT_INSERTED;
                    }
                    else if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        return (int)Errors.SIM_LOCKED;
                    }
                    else if (myCard.Hardware.Radio.IsOn == false)
                    {
                        return (int)Errors.RADIO_OFF;
                    }
                    else
                    {
                        return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                    }
            }

            // Checked again for the allowed states, because the radio can be off even while the
            // state machine reports one of them.
            if (myCard.Hardware.Radio.IsOn == false)
            {
                return (int)Errors.RADIO_OFF;
            }

            myCard.Network.GetPLMNList();   //The Plmn list is retrieved with series of 3 events
                                            //ending with NetworkStatus->PlmnListComplete
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Returns the network selection mode read from the card, or -1 with an error code; the SIM
        /// and radio checks follow the same order as in GetPLMNSelection.
        /// </summary>
        internal int GetPLMNSelectionMode(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return -1;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return -1;
                case RadioState.RadioOff:
                    err = (int)Errors.RADIO_OFF;
                    return -1;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.SimOutOfUse)
                    {
                        err = (int)Errors.SIM_NOT_INSERTED;
                        return -1;
                    }
                    else if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        err = (int)Errors.SIM_LOCKED;
                        return -1;
                    }
                    else if (myCard.Hardware.Radio.IsOn == false)
                    {
                        err = (int)Errors.RADIO_OFF;
                        return -1;
                    }
                    else
                    {
                        if (myCard.Network.PLMNSelection.IsValid)
                        {
                            return myCard.Network.PLMNSelection.Mode;
                        }
                        else
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return -1;
                        }
                    }
            }            
        }

        /// <summary>
        /// Sets the network selection mode, with an optional network code and access technology
        /// taken from data. Only NoService, NoProfile and Idle accept the change; every other state
        /// gets a refusal code explaining why.
        /// </summary>
        internal int SetPLMNSelectionMode(int mode, PLMNData data)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                case RadioState.RadioOff:
                    return (int)Errors.RADIO_OFF;
                // The case labels after default still match their states first; default only
                // handles states not listed anywhere in this switch.
                default:
                    if (myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.SimOutOfUse)
                    {
                        return (int)Errors.SIM_NOT_INSERTED;
                    }
                    else if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        return (int)Errors.SIM_LOCKED;
                    }
                    else if (myCard.Hardware.Radio.IsOn == false)
                    {
                        return (int)Errors.RADIO_OFF;
                    }
                    else
                    {
                        // Logged so that a refusal in an otherwise usable state can be traced to
                        // the state it occurred in.
                        Log.API("API in state " + myGsmStateMachine.State + ". Set PLMS Selection mode is not allowed");
                        return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                    }
                case RadioState.NoService:
                case RadioState.NoProfile:
                case RadioState.Idle:
                    // The allowed states still need the radio on, a rat of 0 or 1, and no data
                    // session; any other rat value is INVALID_PARAMETER.
                    if (myCard.Hardware.Radio.IsOn == false)
                    {
                        return (int)Errors.RADIO_OFF;
                    }
                    else if (data.rat > 1 || 
                        data.rat < 0)
                    {
                        return (int)Errors.INVALID_PARAMETER;
                    }
                    else if (myCard.Connection.Status.IsConnected)
                    {
                        Log.API("Connected! Set PLMS Selection mode is not allowed");
                        return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                    }
                    else
                    {
                        int accessTechnology;
                        Log.API("Setting selectionmode allowed. State = " + myGsmStateMachine.State);
                        // rat is translated to the card's access technology code: 0 stays 0 and 1
                        // becomes 2. Example: data.rat = 1 sends access technology 2 together with
                        // data.networkCode.
                        if (data.rat == 0)
                        {
                            accessTechnology = 0;
                        }
                        else
                        {
                            accessTechnology = 2;
                        }
                        // The change is only requested here; its outcome is reported later through
                        // the selection-mode callback, not through this return value.
                        myCard.Network.SetPLMNSelectionMode(mode, data.networkCode, accessTechnology);
                        return (int)Errors.NO_ERROR;
                    }
            }
        }

        /// <summary>
        /// Turns the SIM PIN lock on or off with the given PIN. Refuses when there is no usable SIM
        /// or a SIM lock is pending, and reports SIM_LOCK_ALREADY_ENABLED or
        /// SIM_LOCK_ALREADY_DISABLED instead of sending a command that changes nothing.
        /// </summary>
        internal int SetSIMLock(bool enableLock, string pin)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    // SimOutOfUse is tested first so that a missing or dead SIM gets
                    // SIM_NOT_INSERTED; any other lock except Ready counts as a pending SIM lock.
                    if (myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.SimOutOfUse)
                    {
                        return (int)Errors.SIM_NOT_INSERTED;
                    }
                    else if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        return (int)Errors.SIM_LOCKED;
                    }
                    else if (enableLock && myCard.Hardware.FacilityLockData.IsActiveSC)
                    {
                        //Already Enabled
                        return (int)Errors.SIM_LOCK_ALREADY_ENABLED;
                    }
                    else if (!enableLock && !myCard.Hardware.FacilityLockData.IsActiveSC)
                    {
                        //Already Disabled
                        return (int)Errors.SIM_LOCK_ALREADY_DISABLED;
                    }
                    else
                    {
                        //Do action
                        if(IsValidPIN(pin))
                        {
                            // The PIN goes to the module unchanged; NO_ERROR below only means the
                            // request was sent, and whether the module accepted the PIN is not
                            // visible in this return value.
                            myCard.Hardware.FacilityLockScControl(pin, enableLock);
                        }
                        else
                        {
                            return (int)Errors.NOT_VALID_PIN_CODE;
                        }
                        return (int)Errors.NO_ERROR;
                    }
            }
        }

        /// <summary>
        /// Reports whether the SIM PIN lock is enabled. It needs an inserted, unlocked SIM and
        /// valid facility-lock data; false together with err distinguishes "disabled" from "not
        /// known".
        /// </summary>
        internal bool GetSIMLock(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return false;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return false;
                default:
                    err = (int)Errors.NO_ERROR;
                    // Uses IsSimInserted here, whereas SetSIMLock tests for LockType.SimOutOfUse;
                    // both return SIM_NOT_INSERTED but read different fields.
                    if (!myCard.Hardware.Lock.IsSimInserted)
                    {
                        err = (int)Errors.SIM_NOT_INSERTED;
                        return false;
                    }
                    if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        err = (int)Errors.SIM_LOCKED;
                        return false;
                    }
                    // When the facility-lock data has not been read yet, the code falls through to
                    // NO_VALID_DATA.
                    if (myCard.Hardware.FacilityLockData.IsValid)
                    {
                        return myCard.Hardware.FacilityLockData.IsActiveSC;
                    }

                    err = (int)Errors.NO_VALID_DATA;
                    return false;
            }
        }

        /// <summary>
        /// Translates the card's lock type into this API's LockType. SimOutOfUse becomes NoSim,
        /// PhoneToSim becomes Phone and NetworkSubset becomes Network; unlisted values become
        /// Unknown.
        /// </summary>
        internal LockType GetSIMLockState(ref int err)
        {           
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return LockType.Unknown;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return LockType.Unknown;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (!myCard.Hardware.Lock.IsSimInserted)
                    {
                        err = (int)Errors.SIM_NOT_INSERTED;
                        return LockType.Unknown;
                    }
                    
                    // Unlike GetSIMLock, a pending PIN or PUK lock is not an error here; reporting
                    // that lock is the purpose of this method.
                    if (myCard.Hardware.Lock.IsValid)
                    {
                        LockType retLockType;
                        switch (myCard.Hardware.Lock.Lock)
                        {                            
                            case Semc.MobileComputing.Pcsw.Card.LockType.Unknown:
                                retLockType = LockType.Unknown;
                                break;
                            case Semc.MobileComputing.Pcsw.Card.LockType.SimOutOfUse:
                                retLockType = LockType.NoSim;
                                break;
                            case Semc.MobileComputing.Pcsw.Card.LockType.Ready:
                                retLockType = LockType.Ready;
                                break;
                            case Semc.MobileComputing.Pcsw.Card.LockType.Pin:
                                retLockType = LockType.Pin;
                                break;
                            case Semc.MobileComputing.Pcsw.Card.LockType.Puk:
                                retLockType = LockType.Puk;
                                break;
                            case Semc.MobileComputing.Pcsw.Card.LockType.PhoneToSim:
                                retLockType = LockType.Phone;
                                break;
                            case Semc.MobileComputing.Pcsw.Card.LockType.NetworkSubset:
                                retLockType = LockType.Network;
                                break;
                            default:
                                retLockType = LockType.Unknown;
                                break;
                        }
                        return retLockType;
                    }
                    else
                    {
                        err = (int)Errors.NO_VALID_DATA;
                        return LockType.Unknown;
                    }
            }
        }

        /// <summary>
        /// Changes the SIM PIN from oldPIN to newPin. It needs an inserted SIM with no pending
        /// lock. NO_ERROR means the request was sent; the module decides whether oldPIN is correct.
        /// </summary>
        internal int SetSIMPassword(string oldPIN, string newPin)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    if (!myCard.Hardware.Lock.IsSimInserted)
                    {
                        return (int)Errors.SIM_NOT_INSERTED;
                    }                    
                    if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        return (int)Errors.SIM_LOCKED;
                    } 
                    if (IsValidPIN(oldPIN) && IsValidPIN(newPin))
                    {
                        // Old and new PIN are passed unchanged; length and content checks happen
                        // in the module, not here.
                        myCard.Hardware.FacilityLockScChangePin(oldPIN, newPin);
                    }
                    else
                    {
                        return (int)Errors.NOT_VALID_PIN_CODE;
                    }
                    
                    return (int)Errors.NO_ERROR;
            }
        }

        /// <summary>
        /// Answers a pending SIM lock. Mode 0 unlocks with a PIN; mode 1 unlocks with a PUK and
        /// sets pin as the new PIN; any other mode is INVALID_PARAMETER. Either request is refused with
        /// SIM_ALREADY_UNLOCKED when the SIM is not locked.
        /// </summary>
        internal int SIMVerify(int mode, string pin, string puk)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    if (!myCard.Hardware.Lock.IsSimInserted)
                    {
                        return (int)Errors.SIM_NOT_INSERTED;
                    }
                    // Example: SIMVerify(1, "new pin", "puk") on a PUK-locked SIM sends
                    // UnlockPuk(puk, pin); note the puk-first order the card call expects.
                    if (mode == 0)
                    {
                        //PIN Mode
                        if (!IsValidPIN(pin))
                        {
                            return (int)Errors.NOT_VALID_PIN_CODE;
                        }
                        
                        // The request is sent only while the SIM reports a lock; calling it on an
                        // unlocked SIM would otherwise send a needless unlock attempt.
                        if (myCard.Hardware.Lock.IsSimLocked)
                        {
                            myCard.Hardware.Unlock(pin);
                        }
                        else
                        {
                            return (int)Errors.SIM_ALREADY_UNLOCKED;
                        }
                    }
                    else if (mode == 1)
                    {
                        //PUK Mode
                        if (!IsValidPUK(puk) || !IsValidPIN(pin))
                        {
                            return (int)Errors.NOT_VALID_PIN_CODE;
                        }
                        
                        if(myCard.Hardware.Lock.IsSimLocked)
                        {
                            myCard.Hardware.UnlockPuk(puk, pin);
                        }
                        else
                        {
                            return (int)Errors.SIM_ALREADY_UNLOCKED;
                        }
                    }
                    else
                    {
                        return (int)Errors.INVALID_PARAMETER;
                    }
                    break;
            }          
            // Reached only after a PIN or PUK request was sent; the outcome arrives through the
            // unlock callbacks.
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Returns the received and transmitted byte counts of the current data session. Only the
        /// Connected state reads them; any other state returns an empty DataCount with an error
        /// code.
        /// </summary>
        internal DataCount GetDataCounters(ref int err)
        {
            // Created before the switch so that every error path still returns an object instead
            // of null.
            DataCount data = new DataCount();
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return data;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return data;               
                case RadioState.Connected:
                    // Got to be to avoiced the default below
                    err = (int)Errors.NO_ERROR;
                    break;
                // Every non-connected state, including Connecting and Idle, reports NOT_CONNECTED.
                default:
                    err = (int)Errors.NOT_CONNECTED;
                    return data;
            }            
            data.RxBytes = myCard.Connection.Statistics.RxBytes;
            data.TxBytes = myCard.Connection.Statistics.TxBytes;
            return data;
        }


        private void SetAuthenticationProtocols()
        {
            PapChapEntry myPapChapEntry = new PapChapEntry();
            myPapChapEntry.index = 1; //Only one possible, default profile can't be deleted
            myPapChapEntry.bearerType = 1;
            myPapChapEntry.userID = myConnectionProfileManager.ActiveProfile.UserName;
            myPapChapEntry.password = myConnectionProfileManager.ActiveProfile.Password;
            myPapChapEntry.authenticationProtocols = myConnectionProfileManager.ActiveProfile.AuthenticationProtocols;
            myPapChapEntry.ask4password = myConnectionProfileManager.ActiveProfile.AskForPwd;            

            myCard.Hardware.SetPapChapData(myPapChapEntry);
        }
        
        /// <summary>
        /// Starts a data session with the active profile. Only ConnectionType.Ndis is accepted.
        /// Only the Idle state proceeds to a connect; every other state returns a code that
        /// explains why not. NO_ERROR means the connect was requested; progress arrives through the
        /// connection-status callbacks.
        /// </summary>
        internal int Connect(ConnectionType type)
        {           
            bool connectType;            
            // After this check connectType is always true, and that value is passed as the last
            // argument of the connect call below.
            connectType = (type == ConnectionType.Ndis);           
            if (connectType == false)
            {
                return (int)Errors.OPERATION_NOT_SUPPORTED;
            }
            
            // The case order matters less than the labels: Idle is listed after default but still
            // matches first, so default only handles states not named in this switch.
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                case RadioState.NoProfile:
                    return (int)Errors.NO_ACTIVE_PROFILE;
                case RadioState.NoService:
                    return (int)Errors.NO_NETWORK_SERVICE;
                case RadioState.Connecting:
                case RadioState.Connected:
                    return (int)Errors.ALREADY_CONNECTED;
                default:
                    // In the states handled by default, the reason given depends on the SIM: no
                    // SIM, PIN needed, PUK needed, or another lock.
                    if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                            if (!myCard.Hardware.Lock.IsSimInserted)
                            {
                                return (int)Errors.SIM_NOT_INSERTED;
                            }
                            else if (myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.Pin)
                            {
                                return (int)Errors.SIM_PIN_REQUIRED;
                            }
                            else if (myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.Puk)
                            {
                                return (int)Errors.SIM_PUK_REQUIRED;
                            }
                            else
                            {
                                return (int)Errors.SIM_LOCKED;
                            }
                    }
                    // With a ready SIM in an unlisted state, the connection is simply not ready
                    // yet.
                    return (int)Errors.NOT_READY_TO_CONNECT;
                case RadioState.Idle:
                    // A running network search or selection change blocks connecting; the caller
                    // gets OPERATION_NOT_ALLOWED_IN_CURRENT_STATE and has to retry once that
                    // operation has finished.
                    if (myCard.Network.PLMN.Searching ||
                    myCard.Network.PLMNSelection.IsSettingSelection)
                    {
                       return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                    }
                    
                    // Connection parameters are logged before connecting; the password fields are
                    // masked in the log.
                    Log.API("Main set AuthenticationProtocols");
                    Log.API("   Authentication.Index= " + (1));
                    Log.API("   Authentication.BearerType= " + 1);
                    Log.API("   Authentication.AuthenticationProtocols= " + myConnectionProfileManager.ActiveProfile.AuthenticationProtocols);
                    Log.API("   Authentication.Ask4Password= " + myConnectionProfileManager.ActiveProfile.AskForPwd);
                    Log.API("   Authentication.Password= ******");
                    Log.API("   Authentication.UserName= " + myConnectionProfileManager.ActiveProfile.UserName);
                    Log.API("   Authentication.Name= " + myConnectionProfileManager.ActiveProfile.Name);
                    SetAuthenticationProtocols();
                    Log.API("Main <<<<<<Connect>>>>>");
                    Log.API("   ActiveProfile.APN= " + myConnectionProfileManager.ActiveProfile.Apn);
                    Log.API("   ActiveProfile.UserName= " + myConnectionProfileManager.ActiveProfile.UserName);
                    Log.API("   ActiveProfile.Password= ******");
                    Log.API("   ActiveProfile.DnsAddress= " + myConnectionProfileManager.ActiveProfile.DnsAddress);
                    Log.API("   ActiveProfile.AuthenticationProtokols= " + myConnectionProfileManager.ActiveProfile.AuthenticationProtocols);

                    // The authentication protocol string is parsed as a decimal number.
                    // IsValidProfile only guarantees it is five characters long, so for example
                    // "00011" is sent as 11, and a non-digit string would make Convert.ToInt32
                    // throw FormatException.
                    myCard.Connection.Connect(myConnectionProfileManager.ActiveProfile.Apn,
                                                            myConnectionProfileManager.ActiveProfile.UserName,
                                                            myConnectionProfileManager.ActiveProfile.Password,
                                                            myConnectionProfileManager.ActiveProfile.DnsAddress,
                                                            myConnectionProfileManager.ActiveProfile.AlternateDnsAddress,
                                                            Convert.ToInt32(myConnectionProfileManager.ActiveProfile.AuthenticationProtocols, 10),
                                                            connectType);
                    
                    return (int)Errors.NO_ERROR;               
            }            
        }

        /// <summary>
        /// Requests the end of an active or pending session. Close, Reset and SetRadioState use it
        /// and then poll IsDisconnected, because this call only starts the disconnect.
        /// </summary>
        internal int Disconnect()
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                default:                    
                    // Nothing to end gives NOT_CONNECTED, which the internal callers ignore.
                    if (myCard.Connection.Status.IsConnected || myCard.Connection.Status.IsConnecting)
                    {                        
                        myCard.Connection.Disconnect();
                        return (int)Errors.NO_ERROR;
                    }
                    else
                    {
                        return (int)Errors.NOT_CONNECTED;
                    }                    
            }
        }

        /// <summary>
        /// Asks the card to prepare a RAS entry for the active profile's APN. Starting, NoDevice
        /// and Initializing are refused with NO_DEVICE; every other state, including
        /// Communicating, proceeds.
        /// </summary>
        internal int SetUpRas()
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:                
                case RadioState.Initializing:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                default:                    
                    myCard.Connection.SetUpRas(myConnectionProfileManager.ActiveProfile.Apn);
                    return (int)Errors.NO_ERROR;
            } 
        }

        /// <summary>
        /// Switches on event delivery for one event type through the system event handler; it
        /// always reports NO_ERROR.
        /// </summary>
        internal int StartNotify(EventType e)
        {
            mySystemEventHandler.StartNotify(e);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Switches off event delivery for one event type; it always reports NO_ERROR.
        /// </summary>
        internal int StopNotify(EventType e)
        {
            mySystemEventHandler.StopNotify(e);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Copies the active profile's id, names, APN and password into a CurrentProfile record.
        /// Without an active profile it returns id -1, empty strings and NO_ACTIVE_PROFILE.
        /// </summary>
        internal CurrentProfile GetCurrentProfile(ref int err)
        {
            CurrentProfile profile = new CurrentProfile();
            if(myConnectionProfileManager.HasActiveProfile)
            {
                ConnectionProfile curProfile = myConnectionProfileManager.ActiveProfile;
                profile.id = curProfile.ID;
                profile.profileName = curProfile.Name;
                profile.apn = curProfile.Apn;
                profile.name = curProfile.UserName;
                profile.password = curProfile.Password;           
                err = (int)Errors.NO_ERROR;
            }
            else
            {
                // The password field is not set in this branch and keeps whatever value a new
                // CurrentProfile holds.
                profile.id = -1;
                profile.apn = string.Empty;
                profile.name = string.Empty;
                profile.profileName = string.Empty;
                err = (int)Errors.NO_ACTIVE_PROFILE;
            }
            return profile;
        }

        /// <summary>
        /// Copies every customized profile into a new ArrayList of Profile records; the list is a
        /// snapshot, so later edits through AddProfile or ModifyProfile do not change it.
        /// </summary>
        internal ArrayList GetProfileList(ref int err)
        {
            ArrayList profileList = new ArrayList();
            List<ConnectionProfile> customizedProfiles = myConnectionProfileManager.CustomizedProfilesData.ProfileList;
            foreach (ConnectionProfile profile in customizedProfiles)
            {
                Profile p = new Profile();
                p.id = profile.ID;
                p.apn = profile.Apn;
                p.name = profile.UserName;
                p.password = profile.Password; 
                p.profileName = profile.Name;
                p.askForPwd = profile.AskForPwd;
                p.authenticationProtocols = profile.AuthenticationProtocols;
                profileList.Add(p);
            }              
            err = (int)Errors.NO_ERROR;
            return profileList;
        }

        /// <summary>
        /// Adds a user profile and returns the manager's result, or -1. Invalid fields and
        /// duplicate profile names are rejected before the manager is asked. A negative manager
        /// result means there is no room and is reported as PROFILE_NOT_SAVED.
        /// </summary>
        internal int AddProfile(Profile newProfile, ref int err)
        {            
            
            if (IsValidProfile(newProfile) == false)
            {
                err = (int)Errors.NOT_VALID_PROFILE;
                return -1;
            }
            // Duplicates are detected by profile name here, whereas ModifyProfile and
            // DeleteProfile look profiles up by id.
            if(myConnectionProfileManager.ProfileExists(newProfile.profileName))
            {
                err = (int)Errors.PROFILE_ALREADY_EXISTS;
                return -1;
            }
            
            // The manager's return value passes through unchanged on success; only its sign is
            // examined here.
            int returnValue = myConnectionProfileManager.AddUserProfile(newProfile);
            if(returnValue < 0)
            {                
                err = (int)Errors.PROFILE_NOT_SAVED;
            }
            else
            {
                err = (int)Errors.NO_ERROR;
            }
            return returnValue;      
        }
        
        /// <summary>
        /// Replaces an existing user profile identified by id. Id 0 is refused as the system
        /// profile, the fields must pass IsValidProfile, and an unknown id gives
        /// NO_PROFILE_MATCHING_ID.
        /// </summary>
        internal int ModifyProfile(Profile modifiedProfile)
        {            
            if (modifiedProfile.id == 0)
            {
                return (int)Errors.CANNOT_MODIFY_STANDARD_PROFILES;
            }            
            if (IsValidProfile(modifiedProfile) == false)
            {
                return (int)Errors.NOT_VALID_PROFILE;
            }            
            if (myConnectionProfileManager.ProfileExists(modifiedProfile.id))
            {
                myConnectionProfileManager.ModifyUserProfile(modifiedProfile);
                return (int)Errors.NO_ERROR;
            }
            else
            {
                return (int)Errors.NO_PROFILE_MATCHING_ID;
            }            
        }
        
        /// <summary>
        /// Deletes a user profile by id. Id 0 cannot be deleted. Deleting the active profile first
        /// clears the primary user profile and the manual override, so the manager no longer points
        /// at a profile that is about to vanish.
        /// </summary>
        internal int DeleteProfile(int id)
        {            
            if(id == 0) //system profile, not possible to delete
            {
                return (int)Errors.CANNOT_DELETE_STANDARD_PROFILES;
            }
            if (myConnectionProfileManager.ProfileExists(id))
            {                
                if (myConnectionProfileManager.IsActiveProfile(id))
                {
                    myConnectionProfileManager.PrimaryUserProfile = null;
                    myConnectionProfileManager.ProfileManualOverride = false;
                }
                myConnectionProfileManager.DeleteUserProfile(id);
                return (int)Errors.NO_ERROR;
            }
            else
            {
                return (int)Errors.NO_PROFILE_MATCHING_ID;
            }          
        }
        
        /// <summary>
        /// Selects the profile to use when connecting. Id 0 drops any manual choice and leaves the
        /// choice to the profile manager; any other existing id becomes the active profile with the
        /// manual override on.
        /// </summary>
        internal int SetCurrentProfile(int id)
        {           
            if (id == 0)
            {              
                // Returning to the manager's choice requires the profiles to have been read; until
                // then the request fails with API_NOT_READY_FOR_OPERATION and the override is left
                // unchanged.
                if (!myConnectionProfileManager.Reader.ProfilesReady)
                {
                    return (int)Errors.API_NOT_READY_FOR_OPERATION;
                }
                myConnectionProfileManager.ProfileManualOverride = false;
                // The override is already cleared at this point, so NO_ACTIVE_PROFILE still leaves the
                // automatic choice in effect.
                if (!myConnectionProfileManager.HasActiveProfile)
                {
                    return (int)Errors.NO_ACTIVE_PROFILE;
                }               
                return (int)Errors.NO_ERROR;
            }
            // The profile is set before the override flag, so the manual flag is only raised once
            // the chosen profile is in place.
            if (myConnectionProfileManager.ProfileExists(id))
            {
                myConnectionProfileManager.SetCurrentProfile(id);
                myConnectionProfileManager.ProfileManualOverride = true;
                return (int)Errors.NO_ERROR;
            }
            
            return (int)Errors.NO_PROFILE_MATCHING_ID;
        }
        

        /// <summary>
        /// Returns the COM port number of the GPS receiver, or -1 with an error code when there is
        /// no device or no GPS device has been found.
        /// </summary>
        internal int GetGPSComPort(ref int err)
        {            
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return -1;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return -1;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        err = (int)Errors.NO_GPS_RECEIVER;
                        return -1;
                    }
                    else
                    {
                        return myCard.GPS.GPSDeviceFound.GPSComPortNumber;
                    }                    
            }
        }

        /// <summary>
        /// Switches the GPS receiver on in a mode with a fix interval of 0 to 60 inclusive.
        /// Requesting GPSMode.Disabled is handed to DisableGPS. The checks run in order: device
        /// found, radio on, SIM ready, receiver not already on, interval range, assisted modes
        /// refused, and only then the card call.
        /// </summary>
        internal int EnableGPS(GPSMode mode, int fixInterval)
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    if (myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        return (int)Errors.NO_GPS_RECEIVER;
                    }
                    else if(mode == GPSMode.Disabled)
                    {
                        return DisableGPS();
                    }
                    else if (myCard.Hardware.Radio.IsOn == false)
                    {
                        return (int)Errors.RADIO_OFF;
                    }
                    else if (myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
                    {
                        return (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
                    }
                    else if (myCard.GPS.GPSReceiverStatus.GPSReceiverOn == true)
                    {
                        return (int)Errors.GPS_ALREADY_ENABLED;
                    }
                    else if (fixInterval < 0 || fixInterval > 60)
                    {
                        // Example: an interval of 61 or -1 is INVALID_PARAMETER; 0 and 60 are both
                        // accepted.
                        return (int)Errors.INVALID_PARAMETER;
                    }
                    else if (mode == GPSMode.AssistedMEAssist || mode == GPSMode.AssistedMEBased)
                    {
                        // Both assisted modes are refused as unavailable here; LTO is not in this
                        // list, so EnableGPS accepts it while SetGPSMode refuses it.
                        return (int)Errors.FUNCTION_NOT_SUPPORTED;
                    }
                    else if (myCard.GPS.EnableGPS(mode, fixInterval))
                    {
                        // The card call reports success as a bool; false becomes UNKNOWN.
                        return (int)Errors.NO_ERROR;
                    }
                    else
                    {
                        return (int)Errors.UNKNOWN;
                    }                    
            }            
        }

        /// <summary>
        /// Switches the GPS receiver off; it needs a found device, a receiver that is on and the
        /// radio on.
        /// </summary>
        internal int DisableGPS()
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    if(myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        return (int)Errors.NO_GPS_RECEIVER;
                    }
                    else if (myCard.GPS.GPSReceiverStatus.GPSReceiverOn == false ||
                        myCard.Hardware.Radio.IsOn == false)
                    {
                        // A receiver that is already off, or a radio that is off, gives
                        // GPS_RECEIVER_ALREADY_OFF rather than success.
                        return (int)Errors.GPS_RECEIVER_ALREADY_OFF;
                    }
                    else
                    {                       
                        myCard.GPS.DisableGPS();
                        return (int)Errors.NO_ERROR;
                    }
            }
        }

        /// <summary>
        /// Changes the mode of a receiver that is already on by calling EnableGPS again with the
        /// new mode and the current fix interval. Setting the mode already in use gives
        /// GPS_MODE_ALREADY_SET.
        /// </summary>
        internal int SetGPSMode(GPSMode mode)
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    if (myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        return (int)Errors.NO_GPS_RECEIVER;
                    }
                    else if (myCard.GPS.GPSReceiverStatus.GPSReceiverOn == false)
                    {
                        return (int)Errors.GPS_RECEIVER_OFF;
                    }
                    else if (myCard.GPS.GPSControl.Mode == mode)
                    {
                        return (int)Errors.GPS_MODE_ALREADY_SET;
                    }
                    else if (mode == GPSMode.LTO || mode == GPSMode.AssistedMEAssist || mode == GPSMode.AssistedMEBased)
                    {
                        // LTO and both assisted modes are refused here as unavailable services.
                        return (int)Errors.FUNCTION_NOT_SUPPORTED;
                    }
                    else if (myCard.GPS.EnableGPS(mode, myCard.GPS.GPSControl.FixInterval))
                    {
                        // Keeping the current fix interval means only the mode changes for the
                        // running receiver.
                        return (int)Errors.NO_ERROR;
                    }
                    else
                    {
                        return (int)Errors.UNKNOWN;
                    }                   
            }
        }

        /// <summary>
        /// Returns the current GPS mode; Disabled is also the value returned on every error path.
        /// </summary>
        internal GPSMode GetGPSMode(ref int err)
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return GPSMode.Disabled;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return GPSMode.Disabled;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        err = (int)Errors.NO_GPS_RECEIVER;
                        return GPSMode.Disabled;
                    }
                    else
                    {
                        if (myCard.GPS.GPSControl.IsValid)
                        {
                           return myCard.GPS.GPSControl.Mode;
                        }
                        else
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return GPSMode.Disabled;
                        }
                    }
            }
        }

        /// <summary>
        /// Changes the fix interval of a receiver that is already on by calling EnableGPS again
        /// with the current mode.
        /// </summary>
        internal int SetGPSFixInterval(int fixInterval)
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    return (int)Errors.NO_DEVICE;
                case RadioState.Communicating:
                    return (int)Errors.NO_DEVICE_ACCESS;
                default:
                    if (myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        return (int)Errors.NO_GPS_RECEIVER;
                    }
                    else if (myCard.GPS.GPSReceiverStatus.GPSReceiverOn == false)
                    {
                        return (int)Errors.GPS_RECEIVER_OFF;
                    }
                    else if (myCard.GPS.GPSControl.FixInterval == fixInterval)
                    {
                        // The equality test runs before the range test, so requesting the interval
                        // already in use returns GPS_FIX_INTERVAL_ALREADY_SET without checking the 0
                        // to 60 range.
                        return (int)Errors.GPS_FIX_INTERVAL_ALREADY_SET;
                    }
                    else if (fixInterval < 0 || fixInterval > 60)
                    {
                        return (int)Errors.INVALID_PARAMETER;
                    }
                    else if (myCard.GPS.EnableGPS(myCard.GPS.GPSControl.Mode, fixInterval))
                    {
                        // Reapplies the current mode so that only the interval changes.
                        return (int)Errors.NO_ERROR;
                    }
                    else
                    {
                        return (int)Errors.UNKNOWN;
                    }                    
            }
        }

        /// <summary>
        /// Returns the GPS fix interval; 1 is also the value returned on every error path, so err
        /// decides whether the value is real.
        /// </summary>
        internal int GetGPSFixInterval(ref int err)
        {
            switch (myGsmStateMachine.State)
            {
                case RadioState.Starting:
                case RadioState.NoDevice:
                    err = (int)Errors.NO_DEVICE;
                    return 1;
                case RadioState.Communicating:
                    err = (int)Errors.NO_DEVICE_ACCESS;
                    return 1;
                default:
                    err = (int)Errors.NO_ERROR;
                    if (myCard.GPS.GPSDeviceFound.IsFound == false)
                    {
                        err = (int)Errors.NO_GPS_RECEIVER;
                        return 1;
                    }
                    else
                    {
                        if (myCard.GPS.GPSControl.IsValid)
                        {
                            return myCard.GPS.GPSControl.FixInterval;
                        }
                        else
                        {
                            err = (int)Errors.NO_VALID_DATA;
                            return 1;
                        }
                    }                    
            }
        }

        /// <summary>
        /// Looks up the text for an error code in the ErrorMsgs resources. The enum member's name
        /// is the resource key, and the current thread's culture selects the language. Codes not
        /// defined in Errors return an empty string with INVALID_PARAMETER.
        /// </summary>
        internal string GetErrorMessage(int error, ref int err)
        {
            try
            {
                // Enum.IsDefined keeps undefined numbers away from the cast and the lookup below.
                if (Enum.IsDefined(typeof(Errors), error))
                {
                    CultureInfo currentCultureInfo = Thread.CurrentThread.CurrentCulture;
                    err = (int)Errors.NO_ERROR;
                    // Example: a defined code maps to its member name, such as NO_ERROR, and
                    // that name is the resource key used for the lookup.
                    return ErrorMsgs.ResourceManager.GetString(((Errors)error).ToString(), currentCultureInfo);
                }
                err = (int)Errors.INVALID_PARAMETER;             
                return "";
            }
            catch (SystemException)
            {
                err = (int)Errors.UNKNOWN;
                return "";
            }
        }

        /// <summary>
        /// Thread body for the SMS window; the thread ends when StartSMSDialog returns.
        /// </summary>
        private void SmsThreadTask()
        {
            mySMSCore.StartSMSDialog();            
        }
                
        /// <summary>
        /// Opens the SMS window on its own thread and allows only one at a time. A finished thread
        /// is replaced, because a .NET thread cannot be started twice.
        /// </summary>
        internal int LaunchSMSUtility()
        {          
            // The first call creates the thread object; later calls reuse it unless it has
            // finished.
            if(smsThread == null)
            {
                smsThread = new Thread(SmsThreadTask);
            }
            
            // A Stopped thread cannot be restarted, so a fresh Thread is made for the next window.
            if(smsThread.ThreadState == System.Threading.ThreadState.Stopped  )
            {
                smsThread = new Thread(SmsThreadTask);
            }
            // A live thread means a window is already open; the request is refused rather than
            // opening a second one.
            if (smsThread.IsAlive)
            {  //Only one instance allowed
                return (int)Errors.SMS_APP_ALREADY_STARTED;
            }
            else
            {
                // As a background thread it does not keep the process running after the foreground
                // threads end.
                smsThread.IsBackground = true;
                // The dialog needs a single-threaded apartment, which has to be set before Start;
                // SetApartmentState fails after the thread has started.
                smsThread.SetApartmentState(ApartmentState.STA);
                smsThread.Start();
            }
            
            return (int)Errors.NO_ERROR;
            
        }

        /// <summary>
        /// Asks the SMS core to stop only if a window thread was ever created; otherwise nothing is
        /// done. Either way it reports NO_ERROR.
        /// </summary>
        internal int CloseSMSUtility()
        {            
            if(smsThread != null)
            {
                
                mySMSCore.Stop();
                
            }
                                    
            return (int)Errors.NO_ERROR;
        }
        
        /// <summary>
        /// Resets the module. Any data session is ended first, with the same 5000 ms polling limit
        /// as Close; the reset subscribers are notified, the reset is sent, and the method then
        /// waits for the card to report ResetDone.
        /// </summary>
        internal int Reset()
        {
            
            // Disconnecting first means the session is ended before the module restarts, rather
            // than while it restarts.
            if (myCard.Connection.Status.IsConnected || myCard.Connection.Status.IsConnecting)
            {
                Disconnect();
                int timer = 5000;
                do
                {
                    Thread.Sleep(200);
                    timer = timer - 200;
                    if (timer <= 0)
                        break;  //Failsafe if unit hangs or no dunReady. 5sec
                }
                while (!myCard.Connection.Status.IsDisconnected);
            }
            
            // Subscribers are called synchronously before the reset command, so they run while the
            // module is still up.
            if (ResetEvent != null)
                ResetEvent(this);
            // Sends the reset command to the module hardware.
            myCard.Hardware.ResetModule();
            // Polls ResetDone every 100 ms for at most 1200 rounds, which is about 120 seconds;
            // NO_ERROR is returned even if the limit is reached without ResetDone.
            for (int timer = 0; !myCard.Hardware.Information.ResetDone && timer < 1200; timer++)
            {
                //Function domains are guaranteed to be up when Running is received
                Thread.Sleep(100);
            }
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Each RegisterCallback overload forwards one delegate type to the system event handler
        /// for the given event type, so a handler can only be registered with its matching delegate
        /// type; all overloads report NO_ERROR.
        /// </summary>
        internal int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, RadioEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int RegisterCallback(EventType e, SMSNotificationEventhandler handler)
        {
            mySystemEventHandler.RegisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Adds a handler to ResetEvent, which Reset raises before the module is reset; there is no
        /// matching removal method in this class.
        /// </summary>
        internal void RegisterResetCallback(ResetEventHandler handler)
        {
            ResetEvent += handler;
        }

        
        /// <summary>
        /// Each DeregisterCallback overload mirrors the matching RegisterCallback overload and
        /// removes the handler through the system event handler; all overloads report NO_ERROR.
        /// </summary>
        internal int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, RadioEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }

        internal int DeregisterCallback(EventType e, SMSNotificationEventhandler handler)
        {
            mySystemEventHandler.DeregisterCallback(e, handler);
            return (int)Errors.NO_ERROR;
        }
        
        /// <summary>
        /// Sets the card's log level to None; the log file support enabled in the constructor is
        /// left as it is.
        /// </summary>
        internal int DisableLogging()
        {            
            myCard.SetLogLevel(LogLevels.None);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Turns on all six log categories together; there is no way here to enable only some of
        /// them.
        /// </summary>
        internal int EnableLogging()
        {            
            myCard.SetLogLevel(LogLevels.Api|LogLevels.Ip|LogLevels.Serial
                        |LogLevels.Raw|LogLevels.Card|LogLevels.Driver);
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Saves the card's collected log to the given file name and returns NO_ERROR or 1.
        /// </summary>
        internal int WriteLogToFile(string fileName)
        {
            if (!Semc.MobileComputing.Pcsw.Card.Log.TheLog().SaveLog(fileName))
            {
                // A failed save returns the plain value 1 rather than a named code from the Errors
                // enum.
                return 1;
            }
            return (int)Errors.NO_ERROR;
        }

        /// <summary>
        /// Exposes the state that gates every operation above, so callers can check it before
        /// issuing commands.
        /// </summary>
        internal RadioState GetCurrentState()
        {
            return myGsmStateMachine.State;
        }

        private bool IsValidPIN(string pin)
        {
            // Check for valid pins, it's up to Radio to accept them.
            return true;
        }

        private bool IsValidPUK(string puk)
        {
            // Check for valid puk's, it's up to Radio to accept them.
            return true;
        }

        /// <summary>
        /// A profile is valid when it has a non-empty name and an authentication protocol string of
        /// exactly five characters. The content of that string is not checked here, although
        /// Connect parses it as a decimal number.
        /// </summary>
        private bool IsValidProfile(Profile p)
        {
            if (String.IsNullOrEmpty(p.profileName))
                return false;
            if (String.IsNullOrEmpty(p.authenticationProtocols))
                return false;
            if (p.authenticationProtocols.Length != 5)
                return false;

            return true;
        }
      
        /// <summary>
        /// Signature for subscribers added through RegisterResetCallback; Reset passes this object
        /// as sender.
        /// </summary>
        public delegate void ResetEventHandler(object sender);

        // 'instanceCount' is used to keep track of number of instance
        private static int instanceCount = 0;
        // 'sessionId' is unique for each call to GetCalvalinDevice()
        private static int sessionId = 1000;

        // 'instance' is the handle to the object Core_CalvalinWirelessDevice
        private static Core_CalvalinWirelessDevice instance = null;

        // 'mutex' is an internal member of this class that is used to keep track
        // of the instances running, each process are using mutex, this way the
        // exe alive in memory counter is based on this mutex construction.
        private static Mutex mutex = null;

        // The smsThread are active as long as the user has the SMS UI on the screen
        private Thread smsThread;
    }
}
