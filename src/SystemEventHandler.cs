/*
 * Bridges the card core's notification sources to typed C# events for the API's clients. Start
 * subscribes a handler to each card source and to the profile manager's event, and Stop removes
 * them. Each handler logs, often advances the device's GSM state machine, and raises its event
 * only when a handler is attached and the event's EventType has been enabled with StartNotify.
 * Device-found and GPS-device-found arrivals that come while their notification is off are kept
 * and replayed when StartNotify enables them. Power suspend and resume are handled from
 * construction on, whether or not Start has run.
 */
using Semc.MobileComputing.Pcsw.Card;
using Microsoft.Win32;
using System.Threading;
using System.Collections.Generic;
using System;

namespace F3507gAPI
{
    internal class SystemEventHandler
    {
        /// <summary>
        /// The device's CardCore, taken once in the constructor. Every subscription and every
        /// status read below goes through it.
        /// </summary>
        private ICardCore myCard;
        private Core_CalvalinWirelessDevice myDevice;
        /// <summary>
        /// The EventTypes that may reach clients. It is filled by StartNotify, emptied by
        /// StopNotify and read through NotificationON. StartNotify checks Contains first, so each
        /// type appears at most once.
        /// </summary>
        private List<EventType> toBeNotified;
        /// <summary>
        /// Only the two device-found handlers add to this list, and only while their notification
        /// is off. Add does not check for an existing entry, so each such arrival adds one more
        /// copy. Each replay in NotifyBufferedEvents removes one copy.
        /// </summary>
        private List<EventType> bufferedEvents;

        #region Events

        public event DeviceInsertedEventhandler DeviceInsertedEvent;
        public event DeviceCommunicatingEventhandler DeviceCommunicatingEvent;
        public event ConnectionStatusEventhandler ConnectionStatusEvent;
        /// <summary>
        /// ConnectionStatusEvent, declared above, is raised both by OnConnectionStatus and by
        /// OnConnectionDiagnostic. The Diagnostic source has no event of its own.
        /// </summary>
        public event ConnectionStatisticsEventhandler ConnectionStatisticsEvent;
        public event RadioEventhandler RadioEvent;
        public event SignalStrengthEventhandler SignalStrengthEvent;
        public event NetworkStatusEventhandler NetworkStatusEvent;
        public event SIMLockStatusEventhandler SIMLockStatusEvent;
        public event SIMUnlockEventhandler SIMUnlockStatusEvent;
        public event FacilityLockEventhandler FacilityLockEvent;
        public event SIMUnlockRetryEventhandler SIMUnlockRetryEvent;
        public event PLMNSIdentifiedEventhandler PLMNsIdentifiedEvent;
        public event PLMNSelectionModeEventhandler PLMNSelectionModeEvent;
        public event GPSDeviceFoundEventhandler GPSDeviceFoundEvent;
        public event GPSStatusEventhandler GPSStatusEvent;
        public event GPSModeChangedEventhandler GPSModeChangedEvent;
        public event SMSNotificationEventhandler SMSNotificationEvent;

        #endregion

        internal SystemEventHandler(Core_CalvalinWirelessDevice device)
        {
            myDevice = device;
            myCard = myDevice.CardCore;
            toBeNotified = new List<EventType>();
            bufferedEvents = new List<EventType>();

            // This subscription is made here rather than in Start and is not removed in Stop.
            // Suspend and resume are therefore handled for as long as this object is subscribed,
            // whether the card handlers are attached or not.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerEvents);
        }

        /// <summary>
        /// Subscribe Core related events to Card events
        /// </summary>
        internal void Start()
        {
            // Each card source gets the handler of the same section name. Stop must pass the same
            // method groups to Unsubscribe, in any order, for the pairing to hold.
            myCard.Startup.CardFound.Subscribe(OnDeviceInserted);
            myCard.Startup.Communicating.Subscribe(OnCardCommunicating);
            myCard.Connection.Status.Subscribe(OnConnectionStatus);
            myCard.Connection.Statistics.Subscribe(OnConnectionStatistics);
            myCard.Connection.Diagnostic.Subscribe(OnConnectionDiagnostic);
            myCard.Hardware.Radio.Subscribe(OnRadio);
            myCard.Network.Signal.Subscribe(OnSignalStrength);
            myCard.Network.Service.Subscribe(OnNetworkStatus);
            myCard.Network.PLMN.Subscribe(OnPLMNsIdentified);
            myCard.Network.PLMNSelection.Subscribe(OnPLMNSelectionMode);
            myCard.Hardware.Lock.Subscribe(OnSIMLockStatus);
            myCard.Hardware.UnlockState.Subscribe(OnSIMUnlockStatus);
            myCard.Hardware.FacilityLockData.Subscribe(OnFacilityLock);
            myCard.Hardware.LockRetryData.Subscribe(OnUnlockRetry);
            myCard.GPS.GPSDeviceFound.Subscribe(OnGPSDeviceFound);
            myCard.GPS.GPSReceiverStatus.Subscribe(OnGPSStatus);
            myCard.GPS.GPSControl.Subscribe(OnGPSModeChanged);
            myCard.Messages.NewSMSReceived.Subscribe(OnSMSNotification);
            // A profile change only advances the GSM state machine, through OnProfileEvent.
            // Clients get no event for it.
            myDevice.ConnectionProfileManager.ProfileEventHandler += new EventHandler(OnProfileEvent);
        } // Start

        /// <summary>
        /// Unsubcribe Core related events from Card events
        /// </summary>
        internal void Stop()
        {
            myCard.Startup.CardFound.Unsubscribe(OnDeviceInserted);
            myCard.Startup.Communicating.Unsubscribe(OnCardCommunicating);
            myCard.Connection.Status.Unsubscribe(OnConnectionStatus);
            myCard.Connection.Statistics.Unsubscribe(OnConnectionStatistics);
            myCard.Connection.Diagnostic.Unsubscribe(OnConnectionDiagnostic);
            myCard.Hardware.Radio.Unsubscribe(OnRadio);
            myCard.Network.Signal.Unsubscribe(OnSignalStrength);
            myCard.Network.Service.Unsubscribe(OnNetworkStatus);
            myCard.Network.PLMN.Unsubscribe(OnPLMNsIdentified);
            myCard.Network.PLMNSelection.Unsubscribe(OnPLMNSelectionMode);
            myCard.Hardware.Lock.Unsubscribe(OnSIMLockStatus);
            myCard.Hardware.UnlockState.Unsubscribe(OnSIMUnlockStatus);
            myCard.Hardware.FacilityLockData.Unsubscribe(OnFacilityLock);
            myCard.Hardware.LockRetryData.Unsubscribe(OnUnlockRetry);
            myCard.GPS.GPSDeviceFound.Unsubscribe(OnGPSDeviceFound);
            myCard.GPS.GPSReceiverStatus.Unsubscribe(OnGPSStatus);
            myCard.GPS.GPSControl.Unsubscribe(OnGPSModeChanged);
            myCard.Messages.NewSMSReceived.Unsubscribe(OnSMSNotification);
            // The -= with a new delegate still removes the handler added in Start, because C#
            // delegates compare equal when they have the same target and method.
            myDevice.ConnectionProfileManager.ProfileEventHandler -= new EventHandler(OnProfileEvent);
        } // Stop

        /// <summary>
        /// This is the gate for every client-facing event. Attaching a handler with
        /// RegisterCallback is not enough; the EventType must also be enabled here through
        /// StartNotify.
        /// </summary>
        private bool NotificationON(EventType e)
        {
            return toBeNotified.Contains(e);
        }

        /// <summary>
        /// Replays a device-found event that arrived while its notification was off. It runs only
        /// if the type is buffered and a handler is attached. With no handler, the entry stays in
        /// the list for a later StartNotify.
        /// </summary>
        private void NotifyBufferedEvents(EventType e)
        {
            if (bufferedEvents.Contains(e))
            {
                switch (e)
                {
                    case EventType.DeviceInsertedEvent:
                        // The buffered entry is removed only after the event is raised. If nobody
                        // listens, the arrival is not lost.
                        if (DeviceInsertedEvent != null)
                        {
                            DeviceInsertedEvent(this, new DeviceInsertedEventArgs(myDevice));
                            bufferedEvents.Remove(EventType.DeviceInsertedEvent);
                            // IsFound is read now, at replay time, not when the card first
                            // reported. The logged value can therefore differ from the original
                            // arrival.
                            Log.API("Buffered Event: OnDeviceFound " + myCard.Startup.CardFound.IsFound);
                        }
                        break;
                    case EventType.GPSDeviceFoundEvent:
                        if (GPSDeviceFoundEvent != null)
                        {
                            GPSDeviceFoundEvent(this, new GPSDeviceFoundEventArgs(myDevice));
                            bufferedEvents.Remove(EventType.GPSDeviceFoundEvent);
                            Log.API("Buffered Event: OnGPSDeviceFound " + myCard.GPS.GPSDeviceFound.IsFound);
                        }
                        break;
                }
            }
        } // NotifyBufferedEvents

        /// <summary>
        /// Enabling happens before the replay, so a device-found event is delivered here at most
        /// once per call. For the replay to reach a client, its handler must be registered before
        /// this call. Otherwise the entry waits for the next StartNotify with the same type.
        /// </summary>
        internal void StartNotify(EventType e)
        {
            if (!toBeNotified.Contains(e))
                toBeNotified.Add(e);
            // For any type other than the two device-found types, this call finds nothing to
            // replay and returns.
            NotifyBufferedEvents(e);
        }

        /// <summary>
        /// Disabling does not clear bufferedEvents. From this point, device-found arrivals for the
        /// type start being buffered again.
        /// </summary>
        internal void StopNotify(EventType e)
        {
            if (toBeNotified.Contains(e))
                toBeNotified.Remove(e);
        }

        #region Eventhandler registrations

        /// <summary>
        /// The overload is chosen by the delegate type of handler. Registering only adds to the
        /// multicast event; delivery also needs StartNotify for the matching EventType.
        /// </summary>
        internal void RegisterCallback(EventType eventType, DeviceInsertedEventhandler handler)
        {
            DeviceInsertedEvent += handler;
        } // RegisterCallback
        
        internal void RegisterCallback(EventType eventType, DeviceCommunicatingEventhandler handler)
        {
            DeviceCommunicatingEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, ConnectionStatusEventhandler handler)
        {
            ConnectionStatusEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, ConnectionStatisticsEventhandler handler)
        {
            ConnectionStatisticsEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, RadioEventhandler handler)
        {
            RadioEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, SignalStrengthEventhandler handler)
        {
            SignalStrengthEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, NetworkStatusEventhandler handler)
        {
            NetworkStatusEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, SIMLockStatusEventhandler handler)
        {
            SIMLockStatusEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, SIMUnlockEventhandler handler)
        {
            SIMUnlockStatusEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, FacilityLockEventhandler handler)
        {
            FacilityLockEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, SIMUnlockRetryEventhandler handler)
        {
            SIMUnlockRetryEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, PLMNSIdentifiedEventhandler handler)
        {
            PLMNsIdentifiedEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, PLMNSelectionModeEventhandler handler)
        {
            PLMNSelectionModeEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, GPSDeviceFoundEventhandler handler)
        {
            GPSDeviceFoundEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, GPSStatusEventhandler handler)
        {
            GPSStatusEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, GPSModeChangedEventhandler handler)
        {
            GPSModeChangedEvent += handler;
        } // RegisterCallback

        internal void RegisterCallback(EventType eventType, SMSNotificationEventhandler handler)
        {
            SMSNotificationEvent += handler;
        } // RegisterCallback

        /// <summary>
        /// Removing a handler that was never added leaves the event unchanged, as C# delegate
        /// removal does. Notification stays enabled until StopNotify.
        /// </summary>
        internal void DeregisterCallback(EventType eventType, DeviceInsertedEventhandler handler)
        {
            DeviceInsertedEvent -= handler;
        } // DeregisterCallback
        
        internal void DeregisterCallback(EventType eventType, DeviceCommunicatingEventhandler handler)
        {
            DeviceCommunicatingEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, ConnectionStatusEventhandler handler)
        {
            ConnectionStatusEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, ConnectionStatisticsEventhandler handler)
        {
            ConnectionStatisticsEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, RadioEventhandler handler)
        {
            RadioEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, SignalStrengthEventhandler handler)
        {
            SignalStrengthEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, NetworkStatusEventhandler handler)
        {
            NetworkStatusEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, SIMLockStatusEventhandler handler)
        {
            SIMLockStatusEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, SIMUnlockEventhandler handler)
        {
            SIMUnlockStatusEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, FacilityLockEventhandler handler)
        {
            FacilityLockEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, SIMUnlockRetryEventhandler handler)
        {
            SIMUnlockRetryEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, PLMNSIdentifiedEventhandler handler)
        {
            PLMNsIdentifiedEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, PLMNSelectionModeEventhandler handler)
        {
            PLMNSelectionModeEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, GPSDeviceFoundEventhandler handler)
        {
            GPSDeviceFoundEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, GPSStatusEventhandler handler)
        {
            GPSStatusEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, GPSModeChangedEventhandler handler)
        {
            GPSModeChangedEvent -= handler;
        } // DeregisterCallback

        internal void DeregisterCallback(EventType eventType, SMSNotificationEventhandler handler)
        {
            SMSNotificationEvent -= handler;
        } // DeregisterCallback

        #endregion

        #region Event handlers

        /// <summary>
        /// Card power event, e.g.: Standby (sleep) / Resume from standby
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPowerEvents(object sender, PowerModeChangedEventArgs e)
        {
            // On resume, the card startup is told of the system resume first, and then the message
            // store is restored.
            if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                myCard.Startup.OnSystemResume(true);
                myCard.Messages.RestoreAfterS1_S2();
            }
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                Log.API("Suspending...");
                // On suspend, listening stops and IsSuspending is set. CfunEnableSent is cleared
                // so that a radio enable is not taken as already sent after wake-up.
                myCard.StopListening();
                myCard.IsSuspending = true;

                myCard.Hardware.Radio.CfunEnableSent = false;

                // The radio level is saved only if none is stored and the radio is on. Example:
                // with LastCfunSent 0 and the radio on at FunctionLevel 1, LastCfunSent becomes 1.
                // A stored nonzero value is kept, and with the radio off it stays 0.
                // OnCardCommunicating later switches on this value.
                if (myCard.LastCfunSent == 0 && myCard.Hardware.Radio.IsOn == true)
                    myCard.LastCfunSent = myCard.Hardware.Radio.FunctionLevel;
            }
        }

        /// <summary>
        /// The state machine runs on every card-found report, found or not. The client event is
        /// then raised or, when notification is off, buffered for StartNotify.
        /// </summary>
        internal void OnDeviceInserted(object sender, EventArgs e)
        {
            Log.API("OnDeviceFound " + myCard.Startup.CardFound.IsFound);
            if (myCard.Startup.CardFound.IsFound)
            {
                Log.API("Initializing data");
            }

            myDevice.GsmStateMachine.Run();

            // Buffering is chosen by the notification flag only. When notification is on but no
            // handler is attached, the arrival is dropped, not buffered.
            if (NotificationON(EventType.DeviceInsertedEvent))
            {
                if (DeviceInsertedEvent != null)
                {
                    DeviceInsertedEvent(this, new DeviceInsertedEventArgs(myDevice));
                }
            }
            else
            {
                bufferedEvents.Add(EventType.DeviceInsertedEvent);
            }
        }   // OnDeviceInserted

        /// <summary>
        /// The card report is followed by a state machine step. The saved radio level is then
        /// reapplied before clients are told.
        /// </summary>
        private void OnCardCommunicating(object sender, EventArgs e)
        {
            Log.API("OnCardCommunicating");
            myDevice.GsmStateMachine.Run();
            
            // This runs before the switch, which then reads myCard.LastCfunSent.
            myCard.Hardware.GetRegistryLastCfun();
            // Only the three full-functionality values turn the GSM radio back on, each with the
            // stored value itself. Any other value, including 0, leaves the radio as it is.
            switch (myCard.LastCfunSent)
            {
                case ((int)HardwareSettings.CfunValues.FullFunctionality):
                    myCard.Hardware.EnableGsmRadio(myCard.LastCfunSent);
                    break;
                case ((int)HardwareSettings.CfunValues.FullFunctionality_SIM_Reset):
                    myCard.Hardware.EnableGsmRadio(myCard.LastCfunSent);
                    break;
                case ((int)HardwareSettings.CfunValues.FullFunctionality_UIM_Reset):
                    myCard.Hardware.EnableGsmRadio(myCard.LastCfunSent);
                    break;
            }

            if (DeviceCommunicatingEvent != null && NotificationON(EventType.DeviceCommunicatingEvent))
            {
                DeviceCommunicatingEvent(this, new DeviceCommunicatingEventArgs(myDevice));
            }
        }   // OnCardCommunicating

        /// <summary>
        /// The state is read once for logging. A non-success reason is logged as an error only when
        /// the status reports itself valid.
        /// </summary>
        private void OnConnectionStatus(object sender, EventArgs e)
        {
            ConnectionState cs = myCard.Connection.Status.State;
            Log.API("OnConnectionStatusEvent " + cs);

            if (myCard.Connection.Status.IsValid)
            {
                if (myCard.Connection.Status.Reason != Semc.MobileComputing.Pcsw.Card.ConnectionReason.Success)
                {
                    Log.Error("Connection State " + cs + " Reason " + myCard.Connection.Status.Reason);
                }
            }
            // A Disconnected state is logged but neither advances the state machine nor reaches
            // clients. Every other state does both.
            if (myDevice.CardCore.Connection.Status.State != ConnectionState.Disconnected)
            {
                myDevice.GsmStateMachine.Run();
                if (ConnectionStatusEvent != null && NotificationON(EventType.ConnectionStatusEvent))
                {
                    ConnectionStatusEvent(this, new ConnectionStatusEventArgs(myDevice));
                }
            }
        }   // OnConnectionStatus

        /// <summary>
        /// The diagnostic source is forwarded as a connection status event, in any connection
        /// state, after a state machine step. Clients cannot tell it apart from OnConnectionStatus.
        /// </summary>
        private void OnConnectionDiagnostic(object sender, EventArgs e)
        {
            ConnectionState cs = myCard.Connection.Status.State;
            Log.API("OnConnectionDiagnosticEvent " + cs);
            myDevice.GsmStateMachine.Run();

            if (ConnectionStatusEvent != null && NotificationON(EventType.ConnectionStatusEvent))
            {
                ConnectionStatusEvent(this, new ConnectionStatusEventArgs(myDevice));
            }
        }   // OnConnectionDiagnostic

        private void OnConnectionStatistics(object sender, EventArgs e)
        {
            if (ConnectionStatisticsEvent != null && NotificationON(EventType.ConnectionStatisticsEvent))
            {
                ConnectionStatisticsEvent(this, new ConnectionStatisticsEventArgs(myDevice));
            }
        }   // OnConnectionStatistics

        private void OnRadio(object sender, EventArgs e)
        {
            Log.API("OnCardRadioEvent RadioOn " + myCard.Hardware.Radio.IsOn + " Valid " +
                myCard.Hardware.Radio.IsValid + " ShutDown " + myCard.Hardware.Radio.IsRadioShutdown);

            // The state machine is not advanced while the radio is shut down. Clients still get
            // the radio event in either case.
            if (!myCard.Hardware.Radio.IsRadioShutdown)
            {
                myDevice.GsmStateMachine.Run();
            }

            if (RadioEvent != null && NotificationON(EventType.RadioEvent))
            {
                RadioEvent(this, new RadioEventArgs(myDevice));
            }
        }   // OnRadio

        private void OnSignalStrength(object sender, EventArgs e)
        {
            if (SignalStrengthEvent != null && NotificationON(EventType.SignalStrengthEvent))
            {
                SignalStrengthEvent(this, new SignalStrengthEventArgs(myDevice));
            }
        }   // OnSignalStrength

        /// <summary>
        /// The state machine runs first, so the args built below read the device after that step.
        /// </summary>
        private void OnNetworkStatus(object sender, EventArgs e)
        {
            Log.API("OnNetworkStatus");
            myDevice.GsmStateMachine.Run();

            if (NetworkStatusEvent != null && NotificationON(EventType.NetworkStatusEvent))
            {
                NetworkStatusEventArgs args = new NetworkStatusEventArgs(myDevice);
                // Registration values are compared through ToString, so they match by enum name.
                // When the serving PLMN equals the fixed code, registration is Roaming and the
                // IMSI starts with this prefix, the event reports Home and the fixed operator
                // name. The card's own values are left unchanged.
                if (myDevice.CardCore.Network.Service.Plmn == "24004" && myDevice.CardCore.Network.Service.Registration.ToString() == RegistrationType.Roaming.ToString()
                    && myDevice.CardCore.Subscriber.Sim.Imsi.StartsWith("24002"))
                {
                    args.Registration = RegistrationType.Home;
                    args.OperatorName = "3";
                }
                // This applies the same rule for a second IMSI prefix. Both prefixes are five
                // characters and differ, so at most one of the two blocks changes args.
                if (myDevice.CardCore.Network.Service.Plmn == "24004" && myDevice.CardCore.Network.Service.Registration.ToString() == RegistrationType.Roaming.ToString()
                    && myDevice.CardCore.Subscriber.Sim.Imsi.StartsWith("24008"))
                {
                    args.Registration = RegistrationType.Home;
                    args.OperatorName = "Telenor SE";
                }
                NetworkStatusEvent(this, args);
            }
        }   // OnNetworkStatus

        private void OnPLMNsIdentified(object sender, EventArgs e)
        {
            Log.API("OnPLMNsIdentified");
            if (PLMNsIdentifiedEvent != null && NotificationON(EventType.PLMNsIdentifiedEvent))
            {
                PLMNsIdentifiedEvent(this, new PLMNsIdentifiedEventArgs(myDevice));
            }
        }   // OnPLMNsIdentified

        private void OnPLMNSelectionMode(object sender, EventArgs e)
        {
            Log.API("OnPLMNselectionMode");
            if (PLMNSelectionModeEvent != null && NotificationON(EventType.PLMNSelectionModeEvent))
            {
                PLMNSelectionModeEvent(this, new PLMNSelectionModeEventArgs(myDevice));
            }
        }   // OnPLMNSelectionMode

        private void OnSIMLockStatus(object sender, EventArgs e)
        {
            Log.API("OnSIMLockStatus " + myCard.Hardware.Lock.Lock);
            myDevice.GsmStateMachine.Run();

            if (SIMLockStatusEvent != null && NotificationON(EventType.SIMLockStatusEvent))
            {
                SIMLockStatusEvent(this, new SIMLockStatusEventArgs(myDevice));
            }
        }   // OnSIMLockStatus

        /// <summary>
        /// The log shows both unlock fields on every report, even the ones suppressed below.
        /// </summary>
        private void OnSIMUnlockStatus(object sender, EventArgs e)
        {
            Log.API("OnSIMUnlockStatus " + myCard.Hardware.UnlockState.IsSimUnlocking + " "  + myCard.Hardware.UnlockState.Success);

            if (SIMUnlockStatusEvent != null && NotificationON(EventType.SIMUnlockEvent))
            {
                // Reports that arrive while IsSimUnlocking is true are not passed on. Clients see
                // only states in which it is false.
                if (!myDevice.CardCore.Hardware.UnlockState.IsSimUnlocking)
                {
                    SIMUnlockStatusEvent(this, new SIMUnlockEventArgs(myDevice));
                }
            }
        }   // OnSIMUnlockStatus

        private void OnFacilityLock(object sender, EventArgs e)
        {
            if (FacilityLockEvent != null && NotificationON(EventType.FacilityLockEvent))
            {
                FacilityLockEvent(this, new FacilityLockEventArgs(myDevice));
            }
        }   // OnFacilityLock

        private void OnUnlockRetry(object sender, EventArgs e)
        {
            if (SIMUnlockRetryEvent != null && NotificationON(EventType.SIMUnlockRetryEvent))
            {
                SIMUnlockRetryEvent(this, new SIMUnlockRetryEventArgs(myDevice));
            }
        }   // OnUnlockRetry

        private void OnProfileEvent(object sender, EventArgs e)
        {
            Log.API("OnProfileEvent");
            myDevice.GsmStateMachine.Run();
        }   // OnProfileEvent

        /// <summary>
        /// This follows the same rule as OnDeviceInserted: raise when enabled, buffer when
        /// disabled. It does not step the state machine.
        /// </summary>
        private void OnGPSDeviceFound(object sender, EventArgs e)
        {
            Log.API("OnGPSDeviceFoundEvent IsFound " + myCard.GPS.GPSDeviceFound.IsFound +
                " Com port " + myCard.GPS.GPSDeviceFound.GPSComPortNumber);

            if (NotificationON(EventType.GPSDeviceFoundEvent))
            {
                if (GPSDeviceFoundEvent != null)
                {
                    GPSDeviceFoundEvent(this, new GPSDeviceFoundEventArgs(myDevice));
                }
            }
            else
            {
                bufferedEvents.Add(EventType.GPSDeviceFoundEvent);
            }
        }   // OnGPSDeviceFound

        private void OnGPSStatus(object sender, EventArgs e)
        {
            Log.API("OnGPSStatusEvent Status " + myCard.GPS.GPSReceiverStatus.Status + " Valid " +
                myCard.GPS.GPSReceiverStatus.IsValid);

            if (GPSStatusEvent != null && NotificationON(EventType.GPSStatusEvent))
            {
                GPSStatusEvent(this, new GPSStatusEventArgs(myDevice));
            }
        }   // OnGPSStatus

        private void OnGPSModeChanged(object sender, EventArgs e)
        {
            Log.API("OnGPSModeChangedEvent Mode " + myCard.GPS.GPSControl.Mode + " Fix interval " + myCard.GPS.GPSControl.FixInterval);

            if (GPSModeChangedEvent != null && NotificationON(EventType.GPSModeChangedEvent))
            {
                GPSModeChangedEvent(this, new GPSModeChangedEventArgs(myDevice));
            }
        }   // OnGPSModeChanged

        private void OnSMSNotification(object sender, EventArgs e)
        {
            // The message reported is the entry at index Count - 1, the last one in the list. It
            // is read only for the log line; the client args carry the device, not this message.
            TextMessage t = myCard.Messages.List.GetMessage(myCard.Messages.List.Count - 1);
            Log.API("OnSMSNotificationEvent Sender " + t.Address + " Type " + t.Type.ToString());
            
            // These two lines log whether a handler is attached and whether the type is enabled,
            // the two conditions tested below.
            Log.API("SMSNotificationEvent: " + SMSNotificationEvent);
            Log.API("NotificationOn: " + NotificationON(EventType.SMSNotificationEvent));

            if (SMSNotificationEvent != null && NotificationON(EventType.SMSNotificationEvent))
            {
                SMSNotificationEvent(this, new SMSNotificationEventArgs(myDevice));
            }
        }   // OnSMSNotification
        #endregion
    }   // SystemEventHandler
}
