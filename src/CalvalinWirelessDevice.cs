/*
 * Exposes a wireless device to callers as methods that return an integer error code or fill one by
 * reference, and hands the work to a core device object obtained in Open. Every public call except
 * WriteLogToFile first checks isOpen and answers API_NOT_OPEN, with a fixed default result, while
 * the wrapper is closed or resetting. Events from the core device enter through the internal On...
 * methods, which pass them on only for types switched on with StartNotify. Open, Reset and the
 * background reset watcher coordinate through one named operating-system mutex. After any reset
 * the core device is re-acquired, its callbacks re-registered and its notifications restarted from
 * the saved list.
 */
namespace F3507gAPI
{
    using Semc.MobileComputing.Pcsw.Card;
    using Semc.MobileComputing.Pcsw.SMS.Utility;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// Holds one link to the core device together with the subscriber lists and the flags that
    /// decide whether a call goes through. Caller threads and the reset watcher thread both read
    /// and write these flags.
    /// </summary>
    public class CalvalinWirelessDevice
    {
        /// <summary>
        /// True from a successful Open, or a reset that restores it, until Close or the start of a
        /// reset. Every public method tests it before touching theDevice.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Set while Open runs, so a Close or a second Open arriving meanwhile gets API_NOT_OPEN or
        /// API_NOT_READY_FOR_OPERATION.
        /// </summary>
        private bool isOpening = false;
        /// <summary>
        /// Set while Close deregisters callbacks. A second Close returns
        /// API_NOT_READY_FOR_OPERATION while it is true.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// True from the start of a reset until the device is re-acquired or given up. Open refuses
        /// while it is set, and OnResetEvent ignores further reset notices, so only one watcher is
        /// started per reset.
        /// </summary>
        private bool activeReset = false;
        /// <summary>
        /// Snapshot of isOpen taken by OnResetEvent. ResetWaitThread reads it to decide whether to
        /// reconnect once the reset is over.
        /// </summary>
        private bool wasOpen = false;
        /// <summary>
        /// Core device that every call is forwarded to. It is replaced by a newly acquired instance
        /// after each reset and can be null if re-acquiring returned nothing.
        /// </summary>
        private Core_CalvalinWirelessDevice theDevice;
        /// <summary>
        /// Passed by reference to GetCalvalinDevice, which may change it. Open treats a null device
        /// together with the value 101 as a failure.
        /// </summary>
        private int instanceId;
        /// <summary>
        /// Handle to the named reset mutex. It is used only inside Open, Reset and ResetWaitThread,
        /// and each of them sets it back to null when done.
        /// </summary>
        private Mutex resetMutex;
        /// <summary>
        /// Watcher thread started by OnResetEvent. It is kept so a running watcher is not started
        /// twice and a finished one can be replaced.
        /// </summary>
        private Thread resetWaitThread;
        /// <summary>
        /// Event types the caller enabled with StartNotify. The list filters what the On... methods
        /// forward and is replayed into the new core device after a reset. Open replaces it with an
        /// empty list, so it is null before the first Open.
        /// </summary>
        private List<EventType> toBeNotified;
        /// <summary>
        /// One multicast subscriber list per event type, 17 in all. RegisterCallback adds to them,
        /// DeregisterCallback removes from them, and the matching On... method invokes them.
        /// </summary>
        private DeviceInsertedEventhandler m_DeviceInsertedEvent;
        private DeviceCommunicatingEventhandler m_DeviceCommunicatingEvent;
        private ConnectionStatusEventhandler m_ConnectionStatusEvent;
        private ConnectionStatisticsEventhandler m_ConnectionStatisticsEvent;
        private RadioEventhandler m_RadioEvent;
        private SignalStrengthEventhandler m_SignalStrengthEvent;
        private NetworkStatusEventhandler m_NetworkStatusEvent;
        private SIMLockStatusEventhandler m_SIMLockStatusEvent;
        private SIMUnlockEventhandler m_SIMUnlockStatusEvent;
        private FacilityLockEventhandler m_FacilityLockEvent;
        private SIMUnlockRetryEventhandler m_SIMUnlockRetryEvent;
        private PLMNSIdentifiedEventhandler m_PLMNsIdentifiedEvent;
        private PLMNSelectionModeEventhandler m_PLMNSelectionModeEvent;
        private GPSDeviceFoundEventhandler m_GPSDeviceFoundEvent;
        private GPSStatusEventhandler m_GPSStatusEvent;
        private GPSModeChangedEventhandler m_GPSModeChangedEvent;
        private SMSNotificationEventhandler m_SMSNotificationEvent;

        /// <summary>
        /// Private events over the backing fields. Their add and remove accessors take the instance
        /// lock, so changes made through them do not interleave.
        /// </summary>
        private event DeviceInsertedEventhandler Local_DeviceInsertedEvent
        {
            // Synchronized on an instance accessor locks this object for the length of the call.
            // It is the same lock that every other Local_ accessor takes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_DeviceInsertedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_DeviceInsertedEvent -= value;
            }
        }

        private event DeviceCommunicatingEventhandler Local_DeviceCommunicatingEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_DeviceCommunicatingEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_DeviceCommunicatingEvent -= value;
            }
        }

        private event ConnectionStatusEventhandler Local_ConnectionStatusEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_ConnectionStatusEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_ConnectionStatusEvent -= value;
            }
        }

        private event ConnectionStatisticsEventhandler Local_ConnectionStatisticsEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_ConnectionStatisticsEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_ConnectionStatisticsEvent -= value;
            }
        }

        private event RadioEventhandler Local_RadioEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_RadioEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_RadioEvent -= value;
            }
        }

        private event SignalStrengthEventhandler Local_SignalStrengthEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_SignalStrengthEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_SignalStrengthEvent -= value;
            }
        }

        private event NetworkStatusEventhandler Local_NetworkStatusEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_NetworkStatusEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_NetworkStatusEvent -= value;
            }
        }

        private event SIMLockStatusEventhandler Local_SIMLockStatusEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_SIMLockStatusEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_SIMLockStatusEvent -= value;
            }
        }

        private event SIMUnlockEventhandler Local_SIMUnlockStatusEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_SIMUnlockStatusEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_SIMUnlockStatusEvent -= value;
            }
        }

        private event FacilityLockEventhandler Local_FacilityLockEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_FacilityLockEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_FacilityLockEvent -= value;
            }
        }

        private event SIMUnlockRetryEventhandler Local_SIMUnlockRetryEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_SIMUnlockRetryEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_SIMUnlockRetryEvent -= value;
            }
        }

        private event PLMNSIdentifiedEventhandler Local_PLMNsIdentifiedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_PLMNsIdentifiedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_PLMNsIdentifiedEvent -= value;
            }
        }

        private event PLMNSelectionModeEventhandler Local_PLMNSelectionModeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_PLMNSelectionModeEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_PLMNSelectionModeEvent -= value;
            }
        }

        private event GPSDeviceFoundEventhandler Local_GPSDeviceFoundEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_GPSDeviceFoundEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_GPSDeviceFoundEvent -= value;
            }
        }

        private event GPSStatusEventhandler Local_GPSStatusEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_GPSStatusEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_GPSStatusEvent -= value;
            }
        }

        private event GPSModeChangedEventhandler Local_GPSModeChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_GPSModeChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_GPSModeChangedEvent -= value;
            }
        }

        private event SMSNotificationEventhandler Local_SMSNotificationEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_SMSNotificationEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_SMSNotificationEvent -= value;
            }
        }

        /// <summary>
        /// Does no setup. Open must succeed before any other public method does anything, because
        /// toBeNotified and theDevice stay unset until then.
        /// </summary>
        public CalvalinWirelessDevice()
        {
        }

        /// <summary>
        /// Runs on the finalizer thread. If the wrapper is not open, Close only logs and returns
        /// API_NOT_OPEN, so nothing is deregistered.
        /// </summary>
        ~CalvalinWirelessDevice()
        {
            this.Close();
        }

        /// <summary>
        /// Linear search of toBeNotified. StartNotify adds each type at most once, so the list
        /// never holds duplicates.
        /// </summary>
        private bool NotificationON(EventType e)
        {
            return this.toBeNotified.Contains(e);
        }

        /// <summary>
        /// Same shape as every On... method. The core device calls it through the delegate built in
        /// SetupEvents. It forwards only when the type is in toBeNotified and at least one
        /// subscriber is present, and it passes this wrapper as sender in place of the core sender,
        /// with the arguments unchanged.
        /// </summary>
        internal void OnCommunicating(object sender, DeviceCommunicatingEventArgs e)
        {
            if (this.NotificationON(EventType.DeviceCommunicatingEvent) && (this.m_DeviceCommunicatingEvent != null))
            {
                this.m_DeviceCommunicatingEvent(this, e);
            }
        }

        /// <summary>
        /// Forwards DeviceInsertedEvent. The event is dropped without notice when notification is
        /// off or nobody has subscribed.
        /// </summary>
        internal void OnCardInserted(object sender, DeviceInsertedEventArgs e)
        {
            if (this.NotificationON(EventType.DeviceInsertedEvent) && (this.m_DeviceInsertedEvent != null))
            {
                this.m_DeviceInsertedEvent(this, e);
            }
        }

        /// <summary>
        /// The event type SIMUnlockEvent is paired with the backing field m_SIMUnlockStatusEvent,
        /// which the matching RegisterCallback overload also uses.
        /// </summary>
        internal void OnSIMUnlockEvent(object sender, SIMUnlockEventArgs e)
        {
            if (this.NotificationON(EventType.SIMUnlockEvent) && (this.m_SIMUnlockStatusEvent != null))
            {
                this.m_SIMUnlockStatusEvent(this, e);
            }
        }

        internal void OnSIMUnlockRetryEvent(object sender, SIMUnlockRetryEventArgs e)
        {
            if (this.NotificationON(EventType.SIMUnlockRetryEvent) && (this.m_SIMUnlockRetryEvent != null))
            {
                this.m_SIMUnlockRetryEvent(this, e);
            }
        }

        /// <summary>
        /// Registered for RadioEvent in SetupEvents under this method's name.
        /// </summary>
        internal void OnCardRadioEvent(object sender, RadioEventArgs e)
        {
            if (this.NotificationON(EventType.RadioEvent) && (this.m_RadioEvent != null))
            {
                this.m_RadioEvent(this, e);
            }
        }

        internal void OnSignalStrengthEvent(object sender, SignalStrengthEventArgs e)
        {
            if (this.NotificationON(EventType.SignalStrengthEvent) && (this.m_SignalStrengthEvent != null))
            {
                this.m_SignalStrengthEvent(this, e);
            }
        }

        /// <summary>
        /// Bound to NetworkStatusEvent in SetupEvents despite its name, and it forwards to
        /// m_NetworkStatusEvent.
        /// </summary>
        internal void OnNetworkServiceEvent(object sender, NetworkStatusEventArgs e)
        {
            if (this.NotificationON(EventType.NetworkStatusEvent) && (this.m_NetworkStatusEvent != null))
            {
                this.m_NetworkStatusEvent(this, e);
            }
        }

        internal void OnConnectionStatusEvent(object sender, ConnectionStatusEventArgs e)
        {
            if (this.NotificationON(EventType.ConnectionStatusEvent) && (this.m_ConnectionStatusEvent != null))
            {
                this.m_ConnectionStatusEvent(this, e);
            }
        }

        /// <summary>
        /// Forwards the statistics event with its argument object as the core device supplied it.
        /// </summary>
        internal void OnConnectionStatisticsEvent(object sender, ConnectionStatisticsEventArgs e)
        {
            if (this.NotificationON(EventType.ConnectionStatisticsEvent) && (this.m_ConnectionStatisticsEvent != null))
            {
                this.m_ConnectionStatisticsEvent(this, e);
            }
        }

        internal void OnSIMLockStatusEvent(object sender, SIMLockStatusEventArgs e)
        {
            if (this.NotificationON(EventType.SIMLockStatusEvent) && (this.m_SIMLockStatusEvent != null))
            {
                this.m_SIMLockStatusEvent(this, e);
            }
        }

        internal void OnFacilityLockEvent(object sender, FacilityLockEventArgs e)
        {
            if (this.NotificationON(EventType.FacilityLockEvent) && (this.m_FacilityLockEvent != null))
            {
                this.m_FacilityLockEvent(this, e);
            }
        }

        internal void OnPLMNsIdentifiedEvent(object sender, PLMNsIdentifiedEventArgs e)
        {
            if (this.NotificationON(EventType.PLMNsIdentifiedEvent) && (this.m_PLMNsIdentifiedEvent != null))
            {
                this.m_PLMNsIdentifiedEvent(this, e);
            }
        }

        internal void OnPLMNSelectionModeEvent(object sender, PLMNSelectionModeEventArgs e)
        {
            if (this.NotificationON(EventType.PLMNSelectionModeEvent) && (this.m_PLMNSelectionModeEvent != null))
            {
                this.m_PLMNSelectionModeEvent(this, e);
            }
        }

        /// <summary>
        /// Like the other GPS forwarders, it depends on StartNotify having been called for its
        /// type, both before and after a reset.
        /// </summary>
        internal void OnGPSDeviceFoundEvent(object sender, GPSDeviceFoundEventArgs e)
        {
            if (this.NotificationON(EventType.GPSDeviceFoundEvent) && (this.m_GPSDeviceFoundEvent != null))
            {
                this.m_GPSDeviceFoundEvent(this, e);
            }
        }

        internal void OnGPSStatusEvent(object sender, GPSStatusEventArgs e)
        {
            if (this.NotificationON(EventType.GPSStatusEvent) && (this.m_GPSStatusEvent != null))
            {
                this.m_GPSStatusEvent(this, e);
            }
        }

        internal void OnGPSModeChangedEvent(object sender, GPSModeChangedEventArgs e)
        {
            if (this.NotificationON(EventType.GPSModeChangedEvent) && (this.m_GPSModeChangedEvent != null))
            {
                this.m_GPSModeChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Last of the 17 forwarders. Subscribers run synchronously on whatever thread the core
        /// device used to call this method.
        /// </summary>
        internal void OnSMSNotificationEvent(object sender, SMSNotificationEventArgs e)
        {
            if (this.NotificationON(EventType.SMSNotificationEvent) && (this.m_SMSNotificationEvent != null))
            {
                this.m_SMSNotificationEvent(this, e);
            }
        }

        /// <summary>
        /// Background reset watcher, started by OnResetEvent when the core device reports a reset
        /// that this wrapper did not start. It waits for the holder of the named reset mutex to let
        /// go and restores the open state saved in wasOpen. If the wrapper had been open, it then
        /// re-acquires the core device, re-registers the internal handlers and restarts each
        /// notification still listed in toBeNotified.
        /// </summary>
        private void ResetWaitThread()
        {
            bool createdNew;
            // initiallyOwned is false, so this only opens or creates the mutex without taking it.
            // createdNew is not used here.
            this.resetMutex = new Mutex(false, "++CalvalinDeviceReset", out createdNew);
            // Blocks for up to 180000 ms (180 s, three minutes) waiting for ownership. A Reset
            // holding the mutex releases it at its end, which lets this wait return. The result of
            // WaitOne is not checked.
            this.resetMutex.WaitOne(180000, true);
            // Releases at once, because the watcher only needs to learn that the reset finished.
            // The handle is then closed and dropped.
            this.resetMutex.ReleaseMutex();
            this.resetMutex.Close();
            this.resetMutex = null;
            // Restores the pre-reset open flag and clears activeReset, so Open and new reset
            // notices are accepted again.
            this.isOpen = this.wasOpen;
            this.activeReset = false;
            if (this.wasOpen)
            {
                this.theDevice = Core_CalvalinWirelessDevice.GetCalvalinDevice(ref this.instanceId);
                // If re-acquiring returns null, the wrapper stays closed and every public method
                // answers API_NOT_OPEN until Open is called again.
                if (this.theDevice == null)
                {
                    this.isOpen = false;
                }
                else
                {
                    // Registers the handlers on the new core device before notifications are
                    // started, so the callbacks are in place when the notifications begin.
                    this.SetupEvents();
                    // Replays the caller's notification choices one type at a time, in the same
                    // order Reset uses. Types never passed to StartNotify stay off on the new
                    // device.
                    if (this.toBeNotified.Contains(EventType.DeviceCommunicatingEvent))
                    {
                        this.theDevice.StartNotify(EventType.DeviceCommunicatingEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.DeviceInsertedEvent))
                    {
                        this.theDevice.StartNotify(EventType.DeviceInsertedEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.RadioEvent))
                    {
                        this.theDevice.StartNotify(EventType.RadioEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.SignalStrengthEvent))
                    {
                        this.theDevice.StartNotify(EventType.SignalStrengthEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.SIMLockStatusEvent))
                    {
                        this.theDevice.StartNotify(EventType.SIMLockStatusEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.SIMUnlockEvent))
                    {
                        this.theDevice.StartNotify(EventType.SIMUnlockEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.SIMUnlockRetryEvent))
                    {
                        this.theDevice.StartNotify(EventType.SIMUnlockRetryEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.NetworkStatusEvent))
                    {
                        this.theDevice.StartNotify(EventType.NetworkStatusEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.ConnectionStatusEvent))
                    {
                        this.theDevice.StartNotify(EventType.ConnectionStatusEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.ConnectionStatisticsEvent))
                    {
                        this.theDevice.StartNotify(EventType.ConnectionStatisticsEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.FacilityLockEvent))
                    {
                        this.theDevice.StartNotify(EventType.FacilityLockEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.PLMNsIdentifiedEvent))
                    {
                        this.theDevice.StartNotify(EventType.PLMNsIdentifiedEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.PLMNSelectionModeEvent))
                    {
                        this.theDevice.StartNotify(EventType.PLMNSelectionModeEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.GPSDeviceFoundEvent))
                    {
                        this.theDevice.StartNotify(EventType.GPSDeviceFoundEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.GPSStatusEvent))
                    {
                        this.theDevice.StartNotify(EventType.GPSStatusEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.GPSModeChangedEvent))
                    {
                        this.theDevice.StartNotify(EventType.GPSModeChangedEvent);
                    }
                    if (this.toBeNotified.Contains(EventType.SMSNotificationEvent))
                    {
                        this.theDevice.StartNotify(EventType.SMSNotificationEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Called by the core device through the reset callback registered in SetupEvents. While
        /// activeReset is true, from this wrapper's own Reset or an earlier notice, it does
        /// nothing. Otherwise it saves isOpen into wasOpen and marks the wrapper closed so API
        /// calls fail fast. It then returns without waiting, because the wait runs on a background
        /// thread.
        /// </summary>
        internal void OnResetEvent(object sender)
        {
            if (!this.activeReset)
            {
                this.wasOpen = this.isOpen;
                this.isOpen = false;
                this.activeReset = true;
                if (this.resetWaitThread == null)
                {
                    // A Thread can be started only once, so a new one is built when none exists or
                    // the previous one has Stopped. For example, on the first notice the field is
                    // null, a thread is built and started. On a later notice after that watcher
                    // finished, its state is Stopped, so it is replaced and started.
                    this.resetWaitThread = new Thread(new ThreadStart(this.ResetWaitThread));
                }
                else if (this.resetWaitThread.ThreadState == ThreadState.Stopped)
                {
                    this.resetWaitThread = new Thread(new ThreadStart(this.ResetWaitThread));
                }
                // Calling Start on a thread that is already running throws ThreadStateException,
                // so only a thread that is not alive is started.
                if (!this.resetWaitThread.IsAlive)
                {
                    // Marked as a background thread so that a pending three-minute wait does not
                    // keep the process alive at exit.
                    this.resetWaitThread.IsBackground = true;
                    this.resetWaitThread.Start();
                }
            }
        }

        /// <summary>
        /// Binds each of the 17 core event types to its On... forwarder and registers OnResetEvent
        /// as the reset callback. Open, Reset and ResetWaitThread call it right after each
        /// GetCalvalinDevice that returns a device. It requires theDevice to be non-null.
        /// </summary>
        private void SetupEvents()
        {
            this.theDevice.RegisterCallback(EventType.DeviceInsertedEvent, new DeviceInsertedEventhandler(this.OnCardInserted));
            this.theDevice.RegisterCallback(EventType.DeviceCommunicatingEvent, new DeviceCommunicatingEventhandler(this.OnCommunicating));
            this.theDevice.RegisterCallback(EventType.RadioEvent, new RadioEventhandler(this.OnCardRadioEvent));
            this.theDevice.RegisterCallback(EventType.SignalStrengthEvent, new SignalStrengthEventhandler(this.OnSignalStrengthEvent));
            this.theDevice.RegisterCallback(EventType.SIMLockStatusEvent, new SIMLockStatusEventhandler(this.OnSIMLockStatusEvent));
            this.theDevice.RegisterCallback(EventType.SIMUnlockEvent, new SIMUnlockEventhandler(this.OnSIMUnlockEvent));
            this.theDevice.RegisterCallback(EventType.SIMUnlockRetryEvent, new SIMUnlockRetryEventhandler(this.OnSIMUnlockRetryEvent));
            this.theDevice.RegisterCallback(EventType.NetworkStatusEvent, new NetworkStatusEventhandler(this.OnNetworkServiceEvent));
            this.theDevice.RegisterCallback(EventType.ConnectionStatusEvent, new ConnectionStatusEventhandler(this.OnConnectionStatusEvent));
            this.theDevice.RegisterCallback(EventType.ConnectionStatisticsEvent, new ConnectionStatisticsEventhandler(this.OnConnectionStatisticsEvent));
            this.theDevice.RegisterCallback(EventType.FacilityLockEvent, new FacilityLockEventhandler(this.OnFacilityLockEvent));
            this.theDevice.RegisterCallback(EventType.PLMNsIdentifiedEvent, new PLMNSIdentifiedEventhandler(this.OnPLMNsIdentifiedEvent));
            this.theDevice.RegisterCallback(EventType.PLMNSelectionModeEvent, new PLMNSelectionModeEventhandler(this.OnPLMNSelectionModeEvent));
            this.theDevice.RegisterCallback(EventType.GPSDeviceFoundEvent, new GPSDeviceFoundEventhandler(this.OnGPSDeviceFoundEvent));
            this.theDevice.RegisterCallback(EventType.GPSStatusEvent, new GPSStatusEventhandler(this.OnGPSStatusEvent));
            this.theDevice.RegisterCallback(EventType.GPSModeChangedEvent, new GPSModeChangedEventhandler(this.OnGPSModeChangedEvent));
            this.theDevice.RegisterCallback(EventType.SMSNotificationEvent, new SMSNotificationEventhandler(this.OnSMSNotificationEvent));
            this.theDevice.RegisterResetCallback(new Core_CalvalinWirelessDevice.ResetEventHandler(this.OnResetEvent));
        }

        /// <summary>
        /// Acquires the core device and wires it up, returning 0 on success or an Errors code. The
        /// checks run in this order: already open or resetting, then the reset-mutex probe, then an
        /// Open or Close already in progress.
        /// </summary>
        public int Open()
        {
            Log.API("Open()");
            if (this.isOpen || this.activeReset)
            {
                return (int)Errors.API_ALREADY_OPEN;
            }
            bool createdNew;
            // Probes for a reset. If the named mutex already exists, some handle to it is open,
            // for instance a Reset or a reset watcher in this or another process, and Open returns
            // NO_DEVICE_ACCESS. The handle is closed before the test so the probe does not keep
            // the mutex alive.
            this.resetMutex = new Mutex(false, "++CalvalinDeviceReset", out createdNew);
            this.resetMutex.Close();
            this.resetMutex = null;
            if (!createdNew)
            {
                return (int)Errors.NO_DEVICE_ACCESS;
            }
            // Checked after the probe, so a reset elsewhere is reported as NO_DEVICE_ACCESS even
            // when an Open is already running here.
            if (this.isOpening || this.isClosing)
            {
                return (int)Errors.API_NOT_READY_FOR_OPERATION;
            }
            this.isOpening = true;
            // Starts with an empty notification list, so types enabled before an earlier Close are
            // not carried over.
            this.toBeNotified = new List<EventType>();
            this.theDevice = Core_CalvalinWirelessDevice.GetCalvalinDevice(ref this.instanceId);
            // Open ends with NO_DEVICE_ACCESS only when the device is null and instanceId is 101
            // at the same time.
            if ((this.theDevice == null) && (this.instanceId == 101))
            {
                this.isOpening = false;
                return (int)Errors.NO_DEVICE_ACCESS;
            }
            this.SetupEvents();
            // isOpen is set only after the handlers are registered, so no public call reaches
            // theDevice before SetupEvents has run.
            this.isOpen = true;
            this.isOpening = false;
            return 0;
        }

        /// <summary>
        /// Deregisters the 17 forwarders, closes the core device and clears isOpen. It returns
        /// API_NOT_OPEN when the wrapper is not open or is still opening, and
        /// API_NOT_READY_FOR_OPERATION when a Close is already under way. The subscriber lists in
        /// the m_ fields are left as they are.
        /// </summary>
        public int Close()
        {
            Log.API("Close()");
            if (!this.isOpen || this.isOpening)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            if (this.isClosing)
            {
                return (int)Errors.API_NOT_READY_FOR_OPERATION;
            }
            this.isClosing = true;
            // A new delegate equals the one built in SetupEvents when its target and method match,
            // so these fresh instances identify the registered handlers.
            this.theDevice.DeregisterCallback(EventType.DeviceInsertedEvent, new DeviceInsertedEventhandler(this.OnCardInserted));
            this.theDevice.DeregisterCallback(EventType.DeviceCommunicatingEvent, new DeviceCommunicatingEventhandler(this.OnCommunicating));
            this.theDevice.DeregisterCallback(EventType.RadioEvent, new RadioEventhandler(this.OnCardRadioEvent));
            this.theDevice.DeregisterCallback(EventType.SignalStrengthEvent, new SignalStrengthEventhandler(this.OnSignalStrengthEvent));
            this.theDevice.DeregisterCallback(EventType.SIMLockStatusEvent, new SIMLockStatusEventhandler(this.OnSIMLockStatusEvent));
            this.theDevice.DeregisterCallback(EventType.SIMUnlockEvent, new SIMUnlockEventhandler(this.OnSIMUnlockEvent));
            this.theDevice.DeregisterCallback(EventType.SIMUnlockRetryEvent, new SIMUnlockRetryEventhandler(this.OnSIMUnlockRetryEvent));
            this.theDevice.DeregisterCallback(EventType.NetworkStatusEvent, new NetworkStatusEventhandler(this.OnNetworkServiceEvent));
            this.theDevice.DeregisterCallback(EventType.ConnectionStatusEvent, new ConnectionStatusEventhandler(this.OnConnectionStatusEvent));
            this.theDevice.DeregisterCallback(EventType.ConnectionStatisticsEvent, new ConnectionStatisticsEventhandler(this.OnConnectionStatisticsEvent));
            this.theDevice.DeregisterCallback(EventType.FacilityLockEvent, new FacilityLockEventhandler(this.OnFacilityLockEvent));
            this.theDevice.DeregisterCallback(EventType.PLMNsIdentifiedEvent, new PLMNSIdentifiedEventhandler(this.OnPLMNsIdentifiedEvent));
            this.theDevice.DeregisterCallback(EventType.PLMNSelectionModeEvent, new PLMNSelectionModeEventhandler(this.OnPLMNSelectionModeEvent));
            this.theDevice.DeregisterCallback(EventType.GPSDeviceFoundEvent, new GPSDeviceFoundEventhandler(this.OnGPSDeviceFoundEvent));
            this.theDevice.DeregisterCallback(EventType.GPSStatusEvent, new GPSStatusEventhandler(this.OnGPSStatusEvent));
            this.theDevice.DeregisterCallback(EventType.GPSModeChangedEvent, new GPSModeChangedEventhandler(this.OnGPSModeChangedEvent));
            this.theDevice.DeregisterCallback(EventType.SMSNotificationEvent, new SMSNotificationEventhandler(this.OnSMSNotificationEvent));
            // The core device is closed only after deregistration, and isOpen is cleared after
            // that, so API calls made during Close still see the wrapper as open.
            this.theDevice.Close();
            this.isOpen = false;
            this.isClosing = false;
            return 0;
        }

        /// <summary>
        /// Pattern for the getters that take err by reference. When closed, err becomes
        /// API_NOT_OPEN and a fixed default is returned; otherwise the core device sets err and the
        /// value is logged beside it. Only err separates failure from a genuinely empty answer.
        /// </summary>
        public string GetIMEI(ref int err)
        {
            Log.API("GetIMEI()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string imei = this.theDevice.GetIMEI(ref err);
            Log.API("   GetIMEI error: " + err);
            Log.API("   IMEI: " + imei);
            return imei;
        }

        public string GetIMSI(ref int err)
        {
            Log.API("GetIMSI()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string imsi = this.theDevice.GetIMSI(ref err);
            Log.API("   GetIMSI error: " + err);
            Log.API("   IMSI: " + imsi);
            return imsi;
        }

        public string GetICCID(ref int err)
        {
            Log.API("GetICCID()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string iccid = this.theDevice.GetICCID(ref err);
            Log.API("   ICCID error: " + err);
            Log.API("   ICCID: " + iccid);
            return iccid;
        }

        /// <summary>
        /// The numeric code getters return 0 when closed, so a 0 result must be read together with
        /// err.
        /// </summary>
        public int GetMCC(ref int err)
        {
            Log.API("GetMCC()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }
            int mcc = this.theDevice.GetMCC(ref err);
            Log.API("   MCC error: " + err);
            Log.API("   MCC: " + mcc);
            return mcc;
        }

        public int GetMNC(ref int err)
        {
            Log.API("GetMNC()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }
            int mnc = this.theDevice.GetMNC(ref err);
            Log.API("   MNC error: " + err);
            Log.API("   MNC: " + mnc);
            return mnc;
        }

        public string GetMSISDN(ref int err)
        {
            Log.API("GetMSISDN()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string msisdn = this.theDevice.GetMSISDN(ref err);
            Log.API("   MSIIDN error: " + err);
            Log.API("   MSIIDN: " + msisdn);
            return msisdn;
        }

        /// <summary>
        /// The one-argument form always asks for RadioMode.ThreeGPreferred. Use the two-argument
        /// overload to choose another mode.
        /// </summary>
        public int SetRadioState(bool turnOn)
        {
            Log.API("SetRadioState(" + turnOn + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SetRadioState(turnOn, RadioMode.ThreeGPreferred);
        }

        public int SetRadioState(bool turnOn, RadioMode radioMode)
        {
            Log.API("SetRadioState(" + turnOn + "," + radioMode + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SetRadioState(turnOn, radioMode);
        }

        /// <summary>
        /// Returns false when closed, which looks the same as a radio reported off, so err must be
        /// checked.
        /// </summary>
        public bool GetRadioState(ref int err)
        {
            Log.API("GetRadioState()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return false;
            }
            bool radiostate = this.theDevice.GetRadioState(ref err);
            Log.API("   RadioState error: " + err);
            Log.API("   RadioState: " + radiostate);
            return radiostate;
        }

        public string GetDeviceType(ref int err)
        {
            Log.API("GetDeviceType()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string deviceType = this.theDevice.GetDeviceType(ref err);
            Log.API("   DeviceType error: " + err);
            Log.API("   DeviceType: " + deviceType);
            return deviceType;
        }

        /// <summary>
        /// Returns the core network status with one adjustment, described below. When closed it
        /// returns a new status with hasService false and err set to API_NOT_OPEN, and it logs that
        /// status's default code and name.
        /// </summary>
        public NetworkStatus GetNetworkStatus(ref int err)
        {
            Log.API("NetworkStatus()");
            if (!this.isOpen)
            {
                NetworkStatus status = new NetworkStatus {
                    hasService = false
                };
                err = (int)Errors.API_NOT_OPEN;
                Log.API("   GetNetWorkCode error: " + err);
                Log.API("   NetWorkCode: " + status.networkCode);
                Log.API("   OperatorName: " + status.OperatorName);
                return status;
            }
            NetworkStatus ns = this.theDevice.GetNetworkStatus(ref err);
            // Adjusts one network code. If the code is "24004", the registration reads Roaming,
            // and the SIM's IMSI starts with "24002" or "24008", the status is reported as Home
            // with a fixed operator name. Registration is compared by enum name through ToString,
            // and the IMSI is read only when the first two tests pass, because && short-circuits.
            // Example: code "24004" with Roaming and an IMSI beginning "24008" gives Home and the
            // first name. An IMSI beginning "24002" gives Home and the second name, and one
            // beginning "24001" is left unchanged.
            if (((ns.networkCode == "24004") && (ns.registration.ToString() == RegistrationType.Roaming.ToString())) && (this.theDevice.CardCore.Subscriber.Sim.Imsi.StartsWith("24002") || this.theDevice.CardCore.Subscriber.Sim.Imsi.StartsWith("24008")))
            {
                ns.registration = RegistrationType.Home;
                // The prefix alone picks which of the two fixed strings replaces OperatorName. The
                // network code and every other field keep the values the core device returned.
                if (this.theDevice.CardCore.Subscriber.Sim.Imsi.StartsWith("24008"))
                {
                    ns.OperatorName = "Telenor SE";
                }
                else
                {
                    ns.OperatorName = "3";
                }
            }
            Log.API("   GetNetWorkCode error: " + err);
            Log.API("   NetWorkCode: " + ns.networkCode);
            Log.API("   OperatorName: " + ns.OperatorName);
            return ns;
        }

        public string GetOperatorDisplayString(ref int err)
        {
            Log.API("GetOperatorDisplayString()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string operatorDisplayString = this.theDevice.GetOperatorDisplayString(ref err);
            Log.API("   GetOperatorDisplayString error: " + err);
            Log.API("   OperatorDisplayString: " + operatorDisplayString);
            return operatorDisplayString;
        }

        /// <summary>
        /// Returns 0 when closed, with err set to API_NOT_OPEN.
        /// </summary>
        public int GetRssiBar(ref int err)
        {
            Log.API("GetRssiBar()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }
            int RssiBar = this.theDevice.GetRssiBar(ref err);
            Log.API("   GetRssiBar error: " + err);
            Log.API("   RssiBar: " + RssiBar);
            return RssiBar;
        }

        /// <summary>
        /// The version and build-date getters return the core string without logging it, and err
        /// keeps whatever the core device set.
        /// </summary>
        public string GetFirmwareBuildDate(ref int err)
        {
            Log.API("getFirmwareBuildDate()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            return this.theDevice.GetFirmwareBuildDate(ref err);
        }

        public string GetHardwareVersion(ref int err)
        {
            Log.API("GethardwareVersion()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            return this.theDevice.GetHardwareVersion(ref err);
        }

        public string GetDriverVersion(ref int err)
        {
            Log.API("GetDriverVersion()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            return this.theDevice.GetDriverVersion(ref err);
        }

        public string GetFirmwareVersion(ref int err)
        {
            Log.API("GetFirmwareversion()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            return this.theDevice.GetFirmwareVersion(ref err);
        }

        public string GetCellID(ref int err)
        {
            Log.API("GetCellID()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            string cellId = this.theDevice.GetCellID(ref err);
            Log.API("   GetCellId error: " + err);
            Log.API("   CellId: " + cellId);
            return cellId;
        }

        /// <summary>
        /// Returns ThreeG when closed. That is also a valid mode, so err decides whether the result
        /// is real.
        /// </summary>
        public RadioMode GetRadioMode(ref int err)
        {
            Log.API("GetRadioMode()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return RadioMode.ThreeG;
            }
            RadioMode radiomode = this.theDevice.GetRadioMode(ref err);
            Log.API("   RadioMode error: " + err);
            Log.API("   RadioMode: " + radiomode);
            return radiomode;
        }

        public int SetRadioMode(RadioMode rat)
        {
            Log.API("SetRadioMode(" + rat + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SetRadioMode(rat);
        }

        /// <summary>
        /// Unlike the other getters it has no err parameter. When closed, the API_NOT_OPEN code
        /// itself is returned in place of the selection value.
        /// </summary>
        public int GetPLMNSelection()
        {
            Log.API("getPLMNSelection()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int netVariant = this.theDevice.GetPLMNSelection();
            Log.API("   PLMNSelection: " + netVariant);
            return netVariant;
        }

        public int GetPLMNSelectionMode(ref int err)
        {
            Log.API("getPLMNSelectionMode()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }
            int mode = this.theDevice.GetPLMNSelectionMode(ref err);
            Log.API("   PLMNSelectionMode error: " + err);
            Log.API("   PLMNSelectionMode: " + mode);
            return mode;
        }

        /// <summary>
        /// Reads and logs data.networkCode before the open check, so data is used even when the
        /// call then fails.
        /// </summary>
        public int SetPLMNSelectionMode(int mode, PLMNData data)
        {
            Log.API("SetPLMNSelectionMode(" + mode + "," + data.networkCode + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SetPLMNSelectionMode(mode, data);
        }

        /// <summary>
        /// The PIN is passed to the core device but never logged. Only enableLock and the core
        /// result appear in the log.
        /// </summary>
        public int SetSIMLock(bool enableLock, string pin)
        {
            Log.API("SetSIMLock(" + enableLock + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.SetSIMLock(enableLock, pin);
            Log.API("   SetSIMLock: " + err);
            return err;
        }

        /// <summary>
        /// Returns true when closed, so unless err is checked a closed wrapper reads as locked.
        /// </summary>
        public bool GetSIMLock(ref int err)
        {
            Log.API("GetSIMLock()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return true;
            }
            bool SIMLock = this.theDevice.GetSIMLock(ref err);
            Log.API("   SIMLock error: " + err);
            Log.API("   SIMLock: " + SIMLock);
            return SIMLock;
        }

        /// <summary>
        /// Returns LockType.Unknown when closed.
        /// </summary>
        public LockType GetSIMLockState(ref int err)
        {
            Log.API("GetSIMLockState()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return LockType.Unknown;
            }
            LockType SIMLockState = this.theDevice.GetSIMLockState(ref err);
            Log.API("   LockState error: " + err);
            Log.API("   LockState: " + SIMLockState);
            return SIMLockState;
        }

        /// <summary>
        /// Neither PIN is written to the log.
        /// </summary>
        public int SetSIMPassword(string oldPIN, string newPin)
        {
            Log.API("SetSIMPassword()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SetSIMPassword(oldPIN, newPin);
        }

        /// <summary>
        /// The log line shows fixed asterisks for pin and puk whatever their content.
        /// </summary>
        public int SIMVerify(int mode, string pin, string puk)
        {
            Log.API("SIMVerify(mode: " + mode + "pin: ****" + "puk: ****)");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SIMVerify(mode, pin, puk);
        }

        /// <summary>
        /// When closed, returns a new DataCount with its default counters and logs nothing about
        /// them.
        /// </summary>
        public DataCount GetDataCounters(ref int err)
        {
            Log.API("GetDataCounters()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return new DataCount();
            }
            DataCount dc = this.theDevice.GetDataCounters(ref err);
            Log.API("   GetDataCounters error: " + err);
            Log.API("   RX: " + dc.RxBytes);
            Log.API("   TX: " + dc.TxBytes);
            return dc;
        }

        /// <summary>
        /// Passes straight through, and the result is the core device's error code.
        /// </summary>
        public int Connect(ConnectionType type)
        {
            Log.API("Connect()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.Connect(type);
        }

        public int Disconnect()
        {
            Log.API("Disconnect()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.Disconnect();
        }

        /// <summary>
        /// Forwards to the core method SetUpRas, which has a different name from this one.
        /// </summary>
        public int SetupRasParameters()
        {
            Log.API("SetupRasParameters()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.SetUpRas();
        }

        /// <summary>
        /// Turns on forwarding of one event type. The type is added to toBeNotified only once
        /// however often this is called, and that list drives both the On... filters and the replay
        /// after a reset. It then asks the core device to start notifying, and it returns 0
        /// whenever the wrapper is open.
        /// </summary>
        public int StartNotify(EventType e)
        {
            Log.API("StartNotify()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            if (!this.toBeNotified.Contains(e))
            {
                this.toBeNotified.Add(e);
            }
            this.theDevice.StartNotify(e);
            return 0;
        }

        /// <summary>
        /// Only removes the type from toBeNotified; the core device is not called. The matching
        /// On... method then drops those events. Stopping a type that was never started still
        /// returns 0.
        /// </summary>
        public int StopNotify(EventType e)
        {
            Log.API("StopNotify()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            if (this.toBeNotified.Contains(e))
            {
                this.toBeNotified.Remove(e);
            }
            return 0;
        }

        public CurrentProfile GetCurrentProfile(ref int err)
        {
            Log.API("GetCurrentProfile()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                // When closed, returns a new CurrentProfile with its default fields.
                return new CurrentProfile();
            }
            CurrentProfile profile = this.theDevice.GetCurrentProfile(ref err);
            Log.API("   GetCurrentProfile error: " + err);
            Log.API("   Id: " + profile.id);
            Log.API("   Name: " + profile.name);
            Log.API("   ProfileName: " + profile.profileName);
            Log.API("   APN: " + profile.apn);
            return profile;
        }

        /// <summary>
        /// Returns null rather than an empty list when closed. The foreach casts each element to
        /// Profile, so a list holding any other type throws InvalidCastException while logging.
        /// Every profile is logged before the error code.
        /// </summary>
        public ArrayList GetProfileList(ref int err)
        {
            Log.API("GetProfileList()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return null;
            }
            ArrayList profileList = this.theDevice.GetProfileList(ref err);
            foreach (Profile profile in profileList)
            {
                Log.API("   Id: " + profile.id);
                Log.API("   Name: " + profile.name);
                Log.API("   ProfileName: " + profile.profileName);
                Log.API("   APN: " + profile.apn);
                Log.API("   AuthenticationProtocols: " + profile.authenticationProtocols);
                Log.API("");
            }
            Log.API("   GetProfileList error: " + err);
            return profileList;
        }

        /// <summary>
        /// Logs the profile fields before the open check, with the password shown as asterisks.
        /// When closed, the returned id is 0.
        /// </summary>
        public int AddProfile(Profile newProfile, ref int err)
        {
            Log.API("AddProfile()");
            Log.API("   Profile Id: " + newProfile.id);
            Log.API("   Profile user name: " + newProfile.name);
            Log.API("   Profile user password: ****");
            Log.API("   Profile APN: " + newProfile.apn);
            Log.API("   Name of profile: " + newProfile.profileName);
            Log.API("   AuthenticationProtocols: " + newProfile.authenticationProtocols);
            Log.API("   Profile use password for authentication: " + newProfile.askForPwd);
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 0;
            }
            int Id = this.theDevice.AddProfile(newProfile, ref err);
            Log.API("   AddProfile error: " + err);
            Log.API("   AddProfile: " + Id);
            return Id;
        }

        public int DeleteProfile(int id)
        {
            Log.API("DeleteProfile(" + id + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.DeleteProfile(id);
        }

        /// <summary>
        /// Logs identifying fields before the open check. The password field is not logged here.
        /// </summary>
        public int ModifyProfile(Profile modifiedProfile)
        {
            Log.API("ModifyProfile()");
            Log.API("   Id: " + modifiedProfile.id);
            Log.API("   Name: " + modifiedProfile.name);
            Log.API("   ProfileName: " + modifiedProfile.profileName);
            Log.API("   APN: " + modifiedProfile.apn);
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.ModifyProfile(modifiedProfile);
            Log.API("   ModifyProfile: " + err);
            return err;
        }

        /// <summary>
        /// Result and log entry are the core device's error code.
        /// </summary>
        public int SetCurrentProfile(int id)
        {
            Log.API("SetCurrentProfile(" + id + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.SetCurrentProfile(id);
            Log.API("   SetCurrentProfile: " + err);
            return err;
        }

        /// <summary>
        /// Returns -1 when closed, which is distinct from any non-negative port number.
        /// </summary>
        public int GetGPSComPort(ref int err)
        {
            Log.API("GetGPSComPort()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return -1;
            }
            int port = this.theDevice.GetGPSComPort(ref err);
            Log.API("   GPSComPort error: " + err);
            Log.API("   GPSComPort: " + port);
            return port;
        }

        /// <summary>
        /// Only mode is logged, and fixInterval is passed to the core device as given.
        /// </summary>
        public int EnableGPS(GPSMode mode, int fixInterval)
        {
            Log.API("EnableGPS(mode: " + mode + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.EnableGPS(mode, fixInterval);
            Log.API("   EnableGPS: " + err);
            return err;
        }

        public int DisableGPS()
        {
            Log.API("DisableGPS()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.DisableGPS();
            Log.API("   DisableGPS: " + err);
            return err;
        }

        public int SetGPSMode(GPSMode mode)
        {
            Log.API("SetGPSMode(" + mode + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.SetGPSMode(mode);
            Log.API("   SetGPSMode: " + err);
            return err;
        }

        /// <summary>
        /// Returns GPSMode.Disabled when closed.
        /// </summary>
        public GPSMode GetGPSMode(ref int err)
        {
            Log.API("GetGPSMode()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return GPSMode.Disabled;
            }
            GPSMode mode = this.theDevice.GetGPSMode(ref err);
            Log.API("   GPSMode error: " + err);
            Log.API("   GPSMode: " + mode);
            return mode;
        }

        public int SetGPSFixInterval(int fixInterval)
        {
            Log.API("SetGPSFixInterval(" + fixInterval + ")");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            int err = this.theDevice.SetGPSFixInterval(fixInterval);
            Log.API("   SetGPSFixInterval: " + err);
            return err;
        }

        /// <summary>
        /// Returns 1 when closed, with err set to API_NOT_OPEN.
        /// </summary>
        public int GetGPSFixInterval(ref int err)
        {
            Log.API("GetGPSFixInterval()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return 1;
            }
            int Interval = this.theDevice.GetGPSFixInterval(ref err);
            Log.API("   GPSFixInterval error: " + err);
            Log.API("   GPSFixInterval: " + Interval);
            return Interval;
        }

        /// <summary>
        /// Translating an error code also needs an open wrapper. When closed it returns the empty
        /// default and API_NOT_OPEN.
        /// </summary>
        public string GetErrorMessage(int error, ref int err)
        {
            Log.API("GetErrorMessage()");
            if (!this.isOpen)
            {
                err = (int)Errors.API_NOT_OPEN;
                return "";
            }
            return this.theDevice.GetErrorMessage(error, ref err);
        }

        /// <summary>
        /// Launching and closing the SMS utility are forwarded to the core device unchanged.
        /// </summary>
        public int LaunchSMSUtility()
        {
            Log.API("LaunchSMSUtility()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.LaunchSMSUtility();
        }

        public int CloseSMSUtility()
        {
            Log.API("CloseSMSUtility()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.CloseSMSUtility();
        }

        /// <summary>
        /// Resets the device from this wrapper and reconnects before returning. When the reset goes
        /// ahead, the caller is blocked for at least 6 s. It owns the named mutex for the whole
        /// sequence, so Open in any process sees the mutex and refuses, and reset watchers wait on
        /// it. activeReset makes this wrapper's OnResetEvent ignore any reset notice that arrives
        /// meanwhile. Returns the core Reset code, or UNKNOWN if another reset holds the mutex or
        /// the device cannot be re-acquired.
        /// </summary>
        public int Reset()
        {
            Log.API("Reset()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            bool createdNew;
            // With initiallyOwned true, this thread gains ownership only if the call creates the
            // mutex. When createdNew is false the thread owns nothing, so the handle is closed and
            // the reset is refused with UNKNOWN.
            this.resetMutex = new Mutex(true, "++CalvalinDeviceReset", out createdNew);
            if (!createdNew)
            {
                this.resetMutex.Close();
                this.resetMutex = null;
                return (int)Errors.UNKNOWN;
            }
            // activeReset is set before the core Reset so that a reset notice arriving during it
            // is ignored. isOpen is cleared so concurrent API calls answer API_NOT_OPEN.
            this.activeReset = true;
            this.isOpen = false;
            int err = this.theDevice.Reset();
            // Closes the old core device, passing true, before the pause and the re-acquire.
            this.theDevice.Close(true);
            // Fixed pause of 6000 ms (6 s) on the caller's thread between closing and re-acquiring
            // the core device.
            Thread.Sleep(6000);
            // Same re-acquire call as Open and ResetWaitThread. The new device still needs
            // SetupEvents and the notification replay below.
            this.theDevice = Core_CalvalinWirelessDevice.GetCalvalinDevice(ref this.instanceId);
            if (this.theDevice != null)
            {
                this.SetupEvents();
                // Replays toBeNotified in the same order and over the same 17 types as
                // ResetWaitThread.
                if (this.toBeNotified.Contains(EventType.DeviceCommunicatingEvent))
                {
                    this.theDevice.StartNotify(EventType.DeviceCommunicatingEvent);
                }
                if (this.toBeNotified.Contains(EventType.DeviceInsertedEvent))
                {
                    this.theDevice.StartNotify(EventType.DeviceInsertedEvent);
                }
                if (this.toBeNotified.Contains(EventType.RadioEvent))
                {
                    this.theDevice.StartNotify(EventType.RadioEvent);
                }
                if (this.toBeNotified.Contains(EventType.SignalStrengthEvent))
                {
                    this.theDevice.StartNotify(EventType.SignalStrengthEvent);
                }
                if (this.toBeNotified.Contains(EventType.SIMLockStatusEvent))
                {
                    this.theDevice.StartNotify(EventType.SIMLockStatusEvent);
                }
                if (this.toBeNotified.Contains(EventType.SIMUnlockEvent))
                {
                    this.theDevice.StartNotify(EventType.SIMUnlockEvent);
                }
                if (this.toBeNotified.Contains(EventType.SIMUnlockRetryEvent))
                {
                    this.theDevice.StartNotify(EventType.SIMUnlockRetryEvent);
                }
                if (this.toBeNotified.Contains(EventType.NetworkStatusEvent))
                {
                    this.theDevice.StartNotify(EventType.NetworkStatusEvent);
                }
                if (this.toBeNotified.Contains(EventType.ConnectionStatusEvent))
                {
                    this.theDevice.StartNotify(EventType.ConnectionStatusEvent);
                }
                if (this.toBeNotified.Contains(EventType.ConnectionStatisticsEvent))
                {
                    this.theDevice.StartNotify(EventType.ConnectionStatisticsEvent);
                }
                if (this.toBeNotified.Contains(EventType.FacilityLockEvent))
                {
                    this.theDevice.StartNotify(EventType.FacilityLockEvent);
                }
                if (this.toBeNotified.Contains(EventType.PLMNsIdentifiedEvent))
                {
                    this.theDevice.StartNotify(EventType.PLMNsIdentifiedEvent);
                }
                if (this.toBeNotified.Contains(EventType.PLMNSelectionModeEvent))
                {
                    this.theDevice.StartNotify(EventType.PLMNSelectionModeEvent);
                }
                if (this.toBeNotified.Contains(EventType.GPSDeviceFoundEvent))
                {
                    this.theDevice.StartNotify(EventType.GPSDeviceFoundEvent);
                }
                if (this.toBeNotified.Contains(EventType.GPSStatusEvent))
                {
                    this.theDevice.StartNotify(EventType.GPSStatusEvent);
                }
                if (this.toBeNotified.Contains(EventType.GPSModeChangedEvent))
                {
                    this.theDevice.StartNotify(EventType.GPSModeChangedEvent);
                }
                if (this.toBeNotified.Contains(EventType.SMSNotificationEvent))
                {
                    this.theDevice.StartNotify(EventType.SMSNotificationEvent);
                }
                // isOpen becomes true only after the handlers and notifications are back in place.
                this.isOpen = true;
            }
            else
            {
                // Overwrites the core Reset code, so a failed re-acquire always reports UNKNOWN
                // and leaves the wrapper closed.
                err = (int)Errors.UNKNOWN;
            }
            // ReleaseMutex must run on the thread that owns the mutex, and Reset runs from start
            // to finish on the caller's thread. Releasing lets waiting watchers continue. Closing
            // the handle afterwards lets the named mutex disappear once no other handle is open,
            // after which Open's probe passes again.
            this.resetMutex.ReleaseMutex();
            this.resetMutex.Close();
            this.resetMutex = null;
            this.activeReset = false;
            return err;
        }

        /// <summary>
        /// Subscribes a handler for device-inserted events. The e argument is not used; the
        /// handler's delegate type alone selects the overload and the backing field. Adding the
        /// same handler twice makes it run twice per event, and it fires only while
        /// DeviceInsertedEvent is in toBeNotified.
        /// </summary>
        public int RegisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_DeviceInsertedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Like the other overloads, it needs an open wrapper, so subscriptions cannot be made
        /// before Open or during a reset.
        /// </summary>
        public int RegisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_DeviceCommunicatingEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, RadioEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_RadioEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_ConnectionStatusEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_ConnectionStatisticsEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SignalStrengthEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_NetworkStatusEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SIMLockStatusEvent += handler;
            return 0;
        }

        /// <summary>
        /// A SIMUnlockEventhandler is stored in m_SIMUnlockStatusEvent, the field OnSIMUnlockEvent
        /// invokes.
        /// </summary>
        public int RegisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SIMUnlockStatusEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SIMUnlockRetryEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_FacilityLockEvent += handler;
            return 0;
        }

        /// <summary>
        /// Chosen for PLMNSIdentifiedEventhandler, and it feeds OnPLMNsIdentifiedEvent.
        /// </summary>
        public int RegisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_PLMNsIdentifiedEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_PLMNSelectionModeEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_GPSDeviceFoundEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_GPSStatusEvent += handler;
            return 0;
        }

        public int RegisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_GPSModeChangedEvent += handler;
            return 0;
        }

        /// <summary>
        /// Last subscription overload. As with the others, subscribing alone delivers nothing until
        /// StartNotify enables the type.
        /// </summary>
        public int RegisterCallback(EventType e, SMSNotificationEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SMSNotificationEvent += handler;
            return 0;
        }

        /// <summary>
        /// Removes one occurrence of the handler, the most recently added one if it was added more
        /// than once. Removing a handler that was never added leaves the list unchanged. Removing
        /// the last one sets the field to null, which the null check in the On... methods already
        /// covers. It needs an open wrapper, so handlers cannot be removed after Close.
        /// </summary>
        public int DeregisterCallback(EventType e, DeviceInsertedEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_DeviceInsertedEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, DeviceCommunicatingEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_DeviceCommunicatingEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, RadioEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_RadioEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, ConnectionStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_ConnectionStatusEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, ConnectionStatisticsEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_ConnectionStatisticsEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, SignalStrengthEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SignalStrengthEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, NetworkStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_NetworkStatusEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, SIMLockStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SIMLockStatusEvent -= handler;
            return 0;
        }

        /// <summary>
        /// A SIMUnlockEventhandler is removed from m_SIMUnlockStatusEvent, mirroring its
        /// RegisterCallback overload.
        /// </summary>
        public int DeregisterCallback(EventType e, SIMUnlockEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SIMUnlockStatusEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, SIMUnlockRetryEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SIMUnlockRetryEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, FacilityLockEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_FacilityLockEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, PLMNSIdentifiedEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_PLMNsIdentifiedEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, PLMNSelectionModeEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_PLMNSelectionModeEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, GPSDeviceFoundEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_GPSDeviceFoundEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, GPSStatusEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_GPSStatusEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, GPSModeChangedEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_GPSModeChangedEvent -= handler;
            return 0;
        }

        public int DeregisterCallback(EventType e, SMSNotificationEventhandler handler)
        {
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            this.m_SMSNotificationEvent -= handler;
            return 0;
        }

        /// <summary>
        /// The logging switches are forwarded to the core device and, unlike WriteLogToFile, need
        /// an open wrapper.
        /// </summary>
        public int DisableLogging()
        {
            Log.API("DisableLogging()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.DisableLogging();
        }

        public int EnableLogging()
        {
            Log.API("EnableLogging()");
            if (!this.isOpen)
            {
                return (int)Errors.API_NOT_OPEN;
            }
            return this.theDevice.EnableLogging();
        }

        /// <summary>
        /// Works whether or not the wrapper is open. It saves the log held by the Card namespace's
        /// Log singleton to fileName, returning UNKNOWN when SaveLog reports false and 0 otherwise.
        /// </summary>
        public int WriteLogToFile(string fileName)
        {
            if (!Semc.MobileComputing.Pcsw.Card.Log.TheLog().SaveLog(fileName))
            {
                return (int)Errors.UNKNOWN;
            }
            return 0;
        }

        /// <summary>
        /// Internal state query with no logging and no err. It returns NoDevice when the wrapper is
        /// closed or theDevice is null, and otherwise the core device's current state.
        /// </summary>
        internal RadioState GetCurrentState()
        {
            if (!this.isOpen || (this.theDevice == null))
            {
                return RadioState.NoDevice;
            }
            return this.theDevice.GetCurrentState();
        }
    }
}
