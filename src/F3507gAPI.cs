using System;
using System.Collections;
using System.Threading;

using Semc.MobileComputing.Pcsw.Card;
using Semc.MobileComputing.Pcsw.GPS;
using Semc.MobileComputing.Pcsw.Device;

namespace F3507gAPI
{
  /// <summary>
  /// EventArgs for F3507gAPI.SIMLockStatusEvent event.
  /// </summary>
  public partial class SIMLockStatusEventArgs : EventArgs
  {
    private LockType myLock = LockType.Unknown;
    private int myErrorCode;

    internal SIMLockStatusEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      switch(myDevice.CardCore.Hardware.Lock.Lock)
      {
        case Semc.MobileComputing.Pcsw.Card.LockType.Unknown:
          myLock = LockType.Unknown;
          break;
        case Semc.MobileComputing.Pcsw.Card.LockType.NoSim:
          myLock = LockType.NoSim;
          break;
        case Semc.MobileComputing.Pcsw.Card.LockType.Ready:
          myLock = LockType.Ready;
          break;
        case Semc.MobileComputing.Pcsw.Card.LockType.Pin:
          myLock = LockType.Pin;
          break;
        case Semc.MobileComputing.Pcsw.Card.LockType.Puk:
          myLock = LockType.Puk;
          break;
        case Semc.MobileComputing.Pcsw.Card.LockType.Simlock:
          myLock = LockType.Other;
          break;
        case Semc.MobileComputing.Pcsw.Card.LockType.SIMLOCK_NCK:
          myLock = LockType.Other;
          break;
        default:
          myLock = LockType.Unknown;
          break;
      }

      if(myDevice.CardCore.Hardware.Lock.LatestATCmdresult == ATCmdResult.Success)
      {
        myErrorCode = 0;
      }
      else if(myLock == LockType.NoSim &&
        myDevice.CardCore.Hardware.Lock.LatestATCmdresult == ATCmdResult.Error_CME)
      {
        Log.API("SIMLockStatusEventArgs Error! Error code = " + 
          myDevice.CardCore.Hardware.Lock.ErrorCode);
        int err = myDevice.CardCore.Hardware.Lock.ErrorCode;
        switch(err)
        {
          default:
            myErrorCode = (int)Errors.UNKNOWN;
            break;
        }
      }
      else
      {
        myErrorCode = (int)Errors.UNKNOWN;
      }
    }

    /// <summary>
    /// Received SIM Lock status.
    /// </summary>
    public LockType Lock
    { get {return myLock;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// If ErrorCode &gt 0, the attempt to unlock SIM failed. See Error Code reference for further details.
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.SIMUnlockRetryEvent event.
  /// </summary>
  public partial class SIMUnlockRetryEventArgs : EventArgs
  {
    private int myPin1Attempts;
    private int myPin2Attempts;
    private int myPUK1Attempts;
    private int myPUK2Attempts;
    private int myErrorCode;

    internal SIMUnlockRetryEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myPin1Attempts = myDevice.CardCore.Hardware.LockRetryData.Chv1;
      myPin2Attempts = myDevice.CardCore.Hardware.LockRetryData.Chv2;
      myPUK1Attempts = myDevice.CardCore.Hardware.LockRetryData.Unbl_chv1;
      myPUK2Attempts = myDevice.CardCore.Hardware.LockRetryData.Unbl_chv2;

      myErrorCode = 0;
    }

    /// <summary>
    /// Number of possible attempts for SIM PIN1 unlock.
    /// </summary>
    public int Pin1Attempts
    { get {return myPin1Attempts;} }

    /// <summary>
    /// Number of possible attempts for SIM PIN2 unlock.
    /// </summary>
    public int Pin2Attempts
    { get {return myPin2Attempts;} }

    /// <summary>
    /// Number of possible attempts for SIM PUK1 unlock.
    /// </summary>
    public int PUK1Attempts
    { get {return myPUK1Attempts;} }

    /// <summary>
    /// Number of possible attempts for SIM PUK2 unlock.
    /// </summary>
    public int PUK2Attempts
    { get {return myPUK2Attempts;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.SIMUnlockEvent event.
  /// </summary>
  public partial class SIMUnlockEventArgs : EventArgs
  {
    private bool mySuccess;
    private int myErrorCode;

    internal SIMUnlockEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      mySuccess = myDevice.CardCore.Hardware.UnlockState.Success;

      if(myDevice.CardCore.Hardware.UnlockState.LatestATCmdresult == ATCmdResult.Success)
      {
        myErrorCode = 0;
      }
      else if(myDevice.CardCore.Hardware.UnlockState.LatestATCmdresult == ATCmdResult.Error_CME)
      {
        Log.API("SIMUnlockEventArgs Error! Error code = " + myDevice.CardCore.Hardware.UnlockState.ErrorCode);
        int err = myDevice.CardCore.Hardware.UnlockState.ErrorCode;
        switch(err)
        {
          case 3: // Operation not allowed
            myErrorCode = (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
            break;
          case 16: // Incorrect password
            myErrorCode = (int)Errors.INCORRECT_PASSWORD;
            break;
          case 257:
            myErrorCode = (int)Errors.UNKNOWN;
            break;
          case 258:
            myErrorCode = (int)Errors.INVALID_PARAMETER;
            break;
          default:
            myErrorCode = (int)Errors.UNKNOWN;
            break;
        }
      }
      else
      {
        myErrorCode = (int)Errors.UNKNOWN;
      }
    }

    /// <summary>
    /// If TRUE (=1), the SIM was unlocked/change succeeded. INot valid if ErrorCode is not 0.
    /// </summary>
    public bool Success
    { get {return mySuccess;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// If ErrorCode &gt 0, the attempt to unlock SIM failed. See Error Code reference for further details.
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.FacilityLockEvent event/>
  /// </summary>
  public partial class FacilityLockEventArgs : EventArgs
  {
    int myErrorCode;
    bool mySIMLockEnabled;

    internal FacilityLockEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      if(myDevice.CardCore.Hardware.FacilityLockData.FacilityLockResponse == 
         FacilityLockResponse.Empty)
      {
        myErrorCode = 0;
      }
      else
      {
        if(myDevice.CardCore.Hardware.FacilityLockData.LatestATCmdResult == ATCmdResult.Error_CME)
        {
          Log.API("FacilityLockEventArgs Error! Error code = " + 
            myDevice.CardCore.Hardware.FacilityLockData.ErrorCode);
          switch(myDevice.CardCore.Hardware.FacilityLockData.ErrorCode)
          {
            case 12:	// SIM PUK required
              myErrorCode = (int)Errors.SIM_PUK_REQUIRED;
              break;
            case 16:	// Password missmatch
              myErrorCode = (int)Errors.INCORRECT_PASSWORD;
              break;
            default:
              myErrorCode = (int)Errors.UNKNOWN;
              break;
          }
        }
        else
        {
          myErrorCode = (int)Errors.UNKNOWN;
        }
      }
      mySIMLockEnabled = myDevice.CardCore.Hardware.FacilityLockData.IsActiveSC;
    }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }

    /// <summary>
    /// If TRUE(1), locking is active.
    /// </summary>
    public bool SIMLockEnabled
    { get {return mySIMLockEnabled;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.RadioStateEvent event/>
  /// </summary>
  public partial class RadioEventArgs : EventArgs
  {
    private bool myIsOn;
    private bool myIsTurningOn;
    private bool myIsTurningOff;
    private RadioMode myRAT;
    private int myErrorCode;
	
    internal RadioEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myIsOn = myDevice.CardCore.Hardware.Radio.IsOn;
      myIsTurningOn = myDevice.CardCore.Hardware.Radio.IsTurningOn;
      myIsTurningOff = myDevice.CardCore.Hardware.Radio.IsTurningOff;
      switch(myDevice.CardCore.Hardware.Radio.FunctionLevel)
      {
        case 5:
          myRAT = RadioMode.TwoG;
          break;
        case 6:
          myRAT = RadioMode.ThreeG;
          break;
        default:
          myRAT = RadioMode.ThreeGPreferred;
          break;
      }

      if(myDevice.CardCore.Hardware.Radio.W_DisableIsBlocking)
      {
        myErrorCode = (int)Errors.W_DISABLE_ACTIVE;
      }
      else
      {
        myErrorCode = 0; 
      }
    }

    /// <summary>
    /// If TRUE, radio is on.
    /// </summary>
    public bool IsOn
    { get {return myIsOn;} }

    /// <summary>
    /// If TRUE, radio is switching on
    /// </summary>
    public bool IsTurningOn
    { get {return myIsTurningOn;} }

    /// <summary>
    /// If TRUE, radio is switching off
    /// </summary>
    public bool IsTurningOff
    { get {return myIsTurningOff;} }

    /// <summary>
    /// 2G or 3G radio mode.
    /// </summary>
    public RadioMode RAT
    { get {return myRAT;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.NetworkStatusEvent event/>
  /// </summary>
  public class NetworkStatusEventArgs : EventArgs
  {
    private bool myHasService;
    private ServiceType myService;
    private RegistrationType myRegistration;
    private string myOperatorName;
    private string myNetworkCode;
    private int myErrorCode;

    internal NetworkStatusEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myHasService = myDevice.CardCore.Network.Service.HasService;
      myOperatorName = myDevice.CardCore.Network.Service.LongOperatorName;
      myService = myDevice.CardCore.Network.Service.ServiceType;
      myRegistration = myDevice.CardCore.Network.Service.Registration;
      if(myHasService)
      {
        myNetworkCode = myDevice.CardCore.Network.Service.Plmn;
      }
      else
      {
        myNetworkCode = System.String.Empty;
      }

      if(myDevice.CardCore.Network.Service.ServiceType == ServiceType.None &&
        myDevice.CardCore.Network.Service.LatestATCmdResult == ATCmdResult.Error_CME)
      {
        Log.API("NetworkStatusEventArgs. Erroe! Error code = " + myDevice.CardCore.Network.Service.ErrorCode);
        int err = myDevice.CardCore.Network.Service.ErrorCode;
        switch(err)
        {
          default:
            myErrorCode = (int)Errors.UNKNOWN;
            break;
        }
      }
      else
      {
        myErrorCode = 0;
      }
    }

    /// <summary>
    /// If TRUE, device has service.
    /// </summary>
    public bool HasService
    { get {return myHasService;} }

    /// <summary>
    /// Service status on device.
    /// </summary>
    public ServiceType Service
    { get {return myService;} }

    /// <summary>
    /// Registration status on device.
    /// </summary>
    public RegistrationType Registration
    { 
      get {return myRegistration;} 
      set {myRegistration = value;}
    }

    /// <summary>
    /// Operator Name.
    /// </summary>
    public string OperatorName
    { 
      get {return myOperatorName;} 
      set {myOperatorName = value;}
    }

    /// <summary>
    /// Network code.
    /// </summary>
    public string NetworkCode
    { get {return myNetworkCode;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }


  /// <summary>
  /// EventArgs for F3507gAPI.SignalStrengthEvent event/>
  /// </summary>
  public partial class SignalStrengthEventArgs : EventArgs
  {
    private int myBars;
    private int myErrorCode;

    internal SignalStrengthEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myBars = (int)myDevice.CardCore.Network.Signal.Bars;
      myErrorCode = 0;
    }

    /// <summary>
    /// Received number of bars.
    /// </summary>
    public int Bars
    { get {return myBars;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.SMSsAvailableEvent event.
  /// </summary>
  public partial class SMSNotificationEventArgs : EventArgs
  {
    private string myTimestamp;
    private string myType;
    private string myAddress;
    private int myErrorcode;

    internal SMSNotificationEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      DataMessages list = myDevice.CardCore.Messages.List;
      TextMessage msg = list.GetMessage(list.Count - 1); // Latest msg received
      myTimestamp = msg.DateTime.ToString();
      myType = msg.Type.ToString();
      myAddress = msg.Address;
      myErrorcode = 0;
    }

    /// <summary>
    /// Timestamp of message.
    /// </summary>
    public string Timestamp
    { get {return myTimestamp;} }

    /// <summary>
    /// Type of message "Incoming".
    /// </summary>
    public string Type
    { get {return myType;} }

    /// <summary>
    /// Message sender address.
    /// </summary>
    public string Address
    { get {return myAddress;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorcode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.GPSDeviceFoundEvent event.
  /// </summary>
  public partial class GPSDeviceFoundEventArgs : EventArgs
  {
    private bool myIsFound;
    private int myPortNumber;
    private int myErrorCode;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal GPSDeviceFoundEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myIsFound = myDevice.CardCore.GPS.GPSDeviceFound.IsFound;
      if(myIsFound)
      {
        myPortNumber = myDevice.CardCore.GPS.GPSDeviceFound.GPSComPortNumber;
      } 
      else
      {
        myPortNumber = -1;
      }
      
      myErrorCode = 0;
    }

    /// <summary>
    /// True if a GPS device was found.
    /// </summary>
    public bool IsFound
    { get {return myIsFound;} }

    /// <summary>
    /// Port number of the detected COM port (only if IsFound = true)
    /// </summary>
    public int Port
    { get {return myPortNumber;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.GPSModeChangedEvent event/>
  /// </summary>
  public partial class GPSModeChangedEventArgs : EventArgs
  {
    int myErrorCode;
    GPSMode myMode;
    int myFixInterval;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal GPSModeChangedEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myMode = myDevice.CardCore.GPS.GPSControl.Mode;
      myFixInterval = myDevice.CardCore.GPS.GPSControl.FixInterval;
      if(myDevice.CardCore.GPS.GPSControl.CMEErrorCode != 0)
      {
        myErrorCode = (int)Errors.UNKNOWN;
      }
      else
      {
        myErrorCode = 0;
      }
    }

    /// <summary>
    /// Returns current GPS mode.
    /// </summary>
    public GPSMode Mode
    { get {return myMode;} }

    /// <summary>
    /// Returns current fix interval.
    /// </summary>
    public int FixInterval
    { get {return myFixInterval;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }


  /// <summary>
  /// EventArgs for F3507gAPI.GPSStatusEvent event.
  /// </summary>
  public partial class GPSStatusEventArgs : EventArgs
  {
    private GPSStatus myStatus;
    private int myErrorCode;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal GPSStatusEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myStatus = myDevice.CardCore.GPS.GPSReceiverStatus.Status;
      myErrorCode = 0;
    }

    /// <summary>
    /// Returns current GPS status.
    /// </summary>
    public GPSStatus Status
    { get {return myStatus;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.PLMNsIdentifiedEvent event.
  /// </summary>
  public partial class PLMNsIdentifiedEventArgs : EventArgs
  {
    private ArrayList myNetworks;
    private int myErrorCode;

    internal PLMNsIdentifiedEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      myNetworks = new ArrayList();
      if(myDevice.CardCore.Network.PLMN.LatestATCmdresult == ATCmdResult.Success &&
         myDevice.CardCore.Network.PLMN.IsValid)
      {
        NetworkData myData;
        foreach(Semc.MobileComputing.Pcsw.Card.NetworkData data in myDevice.CardCore.Network.PLMN.Networks)
        {
          myData = new NetworkData();
          myData.availability = (Availability)data.availability;
          myData.name = data.name;
          myData.networkCode = data.networkCode;
          myData.rat = data.rat;
          myNetworks.Add(myData);
        }
        myErrorCode = 0;
      }
      else if(myDevice.CardCore.Network.PLMN.LatestATCmdresult == ATCmdResult.Canceled_Cmd)
      {
        myErrorCode = (int)Errors.TIMEOUT;
      }
      else if(myDevice.CardCore.Network.PLMN.LatestATCmdresult == ATCmdResult.Error_CME)
      {
        int errCode = myDevice.CardCore.Network.PLMN.ErrorCode;
        Log.API("PLMNsIdentifiedEventArgs Error! Error code = " + 
          myDevice.CardCore.Network.PLMN.ErrorCode);
        switch(errCode)
        {
          default:
            myErrorCode = (int)Errors.UNKNOWN;
            break;
        }
      }
      else
      {
        myErrorCode = (int)Errors.UNKNOWN;
      }
    }

    /// <summary>
    /// Array of available PLMN networks
    /// </summary>
    public ArrayList Networks
    { get {return myNetworks;} }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }
  }

  /// <summary>
  /// EventArgs for F3507gAPI.PLMNSelectionModeEvent event.
  /// </summary>
  public class PLMNSelectionModeEventArgs : EventArgs
  {
    int myErrorCode;
    int mySelectionMode;

    internal PLMNSelectionModeEventArgs(Core_CalvalinWirelessDevice myDevice)
    {
      switch(myDevice.CardCore.Network.PLMNSelection.LatestATCmdresult)
      {
        case ATCmdResult.Timeout_Cmd:
          myErrorCode = (int)Errors.OPERATION_NOT_ALLOWED_IN_CURRENT_STATE;
          break;
        case ATCmdResult.Success:
          myErrorCode = 0;
          break;
        case ATCmdResult.Canceled_Cmd:
          myErrorCode = (int)Errors.TIMEOUT;
          break;
        case ATCmdResult.Error_CME:
          Log.API("PLMNSelectionModeEventArgs Error! Error code = "
            + myDevice.CardCore.Network.PLMNSelection.ErrorCode);
          switch(myDevice.CardCore.Network.PLMNSelection.ErrorCode)
          {
            case 4: // 2G/3G-operation not supported
              if(!myDevice.CardCore.Hardware.Radio.IsOn)
              {
                myErrorCode = (int)Errors.RADIO_OFF;
              }
              else
              {
                myErrorCode = (int)Errors.OPERATION_NOT_SUPPORTED;
              }
              break;
            case 25: // invalid characters in text string
              myErrorCode = (int)Errors.INVALID_CHARACTERS_IN_TEXT_STRING;
              break;
            case 30: // no network service
              myErrorCode = (int)Errors.NO_NETWORK_SERVICE;
              break;
            default:
              myErrorCode = (int)Errors.UNKNOWN;
              break;
          }
          break;
        default:
          myErrorCode = (int)Errors.UNKNOWN;
          break;
      }
      mySelectionMode = myDevice.CardCore.Network.PLMNSelection.Mode;
    }

    /// <summary>
    /// If Success = 0, event was received without error
    /// </summary>
    public int ErrorCode
    { get {return myErrorCode;} }

    /// <summary>
    /// The reception selection mode, 0 = Automatic, 1 = Manual.
    /// </summary>
    public int SelectionMode
    { get {return mySelectionMode;} }
  }
}
