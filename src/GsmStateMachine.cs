/*
 * Tracks the wireless card's radio state as one RadioState value and advances it each time Run is
 * called. Run first applies a fixed priority of checks on card validity, card presence,
 * communication and SIM lock, any of which overrides the current state. Only when all of them pass
 * does it dispatch to the handler for the current state. Each handler reads card hardware,
 * network, connection and profile status and returns the next state. Run repeats recursively until
 * a pass makes no change, so one call can walk several transitions.
 */
using System.Threading;

using Semc.MobileComputing.Pcsw.Card;
using Semc.MobileComputing.Pcsw.GPS;
using Semc.MobileComputing.Pcsw.Device;

namespace F3507gAPI
{
  /// <summary>
  /// Class for keeping current radio state and all state-change micro functions.
  /// </summary>
  internal class GsmStateMachine
  {
    private ICardCore myCard;
    private Core_CalvalinWirelessDevice myCore;
    private RadioState myState;

    public RadioState State
    {
      get {return myState;}
      internal set {myState = value;}
    }

    /// <summary>
    /// constructor
    /// </summary>
    internal GsmStateMachine(Core_CalvalinWirelessDevice core)
    {
      myCore = core;
      myCard = core.CardCore;
      // Starting is the entry state; once the card is found, communicating and not SIM locked, Run
      // maps it to Initializing.
      myState = RadioState.Starting;
    }

    /// <summary>
    /// Runs the state machine. This method should be called when Card Core Info changes.
    /// </summary>
    internal bool Run()
    {
      Log.API("GsmRadioState Run " + myState);

      // Defaults to the current state, so a pass where no check or handler finds anything new
      // leaves the machine in place and Run returns false.
      RadioState newState = this.myState;

      // First check termination conditions
      // 1. If there is no card found, go back to Starting
      if(!myCard.Startup.CardFound.IsValid)
      {
        newState = RadioState.Starting;
        Log.API("Gsm State Machine: State Starting");
      }
      else if(!myCard.Startup.CardFound.IsFound) // No card (Error)
      {
        newState = RadioState.NoDevice;
        Log.API("Gsm State Machine: No card");
      }
      // 2. If communication with card is lost, jump to it
      else if(!myCard.Startup.Communicating.IsCommunicating)
      {
        newState = RadioState.Communicating;
      }
      // 3. If SIM is locked, need to perform unlocking
      else if(myCard.Hardware.Lock.IsSimLocked)
      {
        // While IsSimLocked holds, the handler switch is skipped entirely; once it clears,
        // StateSimLocked decides the way out through IsSimUnlocked.
        newState = RadioState.SimLocked;
      }
      // Drive the machine
      else
      {
        switch(myState) // user requested states
        {
          // All three recovery states go to Initializing without consulting a handler; the
          // recursive call then runs StateInitializing in the same pass.
          case RadioState.Starting:
          case RadioState.NoDevice:
          case RadioState.Communicating:
            Log.API("Gsm State Machine: Communicating");
            newState = RadioState.Initializing; // Skip auto transition check
            break;
          case RadioState.Initializing:
            Log.API("Gsm State Machine: Initializing");
            newState = StateInitializing();
            break;
          case RadioState.NoSim:
            Log.API("Gsm State Machine: NoSim");
            newState = StateNoSIM();
            break;
          case RadioState.SimLocked:
            Log.API("Gsm State Machine: SimLocked");
            newState = StateSimLocked();
            break;
          case RadioState.RadioOff:
            Log.API("Gsm State Machine: RadioOff");
            newState = StateRadioOff();
            break;
          case RadioState.RadioTurningOff:
            Log.API("Gsm State Machine: RadioTurningOff");
            newState = StateRadioTurnOff();
            break;
          case RadioState.RadioTurningOn:
            Log.API("Gsm State Machine: RadioTurningOn");
            newState = StateRadioTurnOn();
            break;
          case RadioState.NoProfile:
            Log.API("Gsm State Machine: NoProfile");
            newState = StateNoProfile();
            break;
          case RadioState.NoService:
            Log.API("Gsm State Machine: NoService");
            newState = StateNoService();
            break;
          case RadioState.RegistrationDenied:
            Log.API("Gsm State Machine: RegistrationDenied");
            newState = StateRegistrationDenied();
            break;
          case RadioState.Idle:
            Log.API("Gsm State Machine: Idle");
            newState = StateIdle();
            break;
          case RadioState.Connecting:
            Log.API("Gsm State Machine: Connecting");
            newState = StateConnecting();
            break;
          case RadioState.Disconnecting:
            Log.API("Gsm State Machine: Disconnecting");
            newState = StateDisconnecting();
            break;
          case RadioState.Connected:
            Log.API("Gsm State Machine: Connected");
            newState = StateConnected();
            break;
        }
      }
      
      // On a change, Run calls itself so the new state's handler sees the same card data at once,
      // and recursion stops when a pass changes nothing. The result of the inner call is ignored,
      // and true means at least one transition happened. With a communicating card, a Ready SIM,
      // the radio valid and on, an active profile and service, a call from Starting walks
      // Initializing, NoProfile, NoService and Idle, then stops when StateIdle returns Idle.
      if(newState != myState)
      {
        Log.API("GsmRadioState " + myState + " -> " + newState);
        myState = newState;
        Run(); // Recursive
        return true;
      }
      return false;
    }

    private RadioState StateInitializing()
    {
      // Stays in Initializing until lock data is valid. A NoSim lock goes to NoSim and any other
      // non-Ready lock goes to SimLocked. Only with a Ready SIM and valid radio data does it pick
      // NoProfile (radio on) or RadioOff.
      if(myCard.Hardware.Lock.IsValid)
      {
        if( myCard.Hardware.Lock.Lock == Semc.MobileComputing.Pcsw.Card.LockType.NoSim)
        {
          return RadioState.NoSim;
        }
        if(myCard.Hardware.Lock.Lock != Semc.MobileComputing.Pcsw.Card.LockType.Ready)
        {
          return RadioState.SimLocked;
        }
    
        if(myCard.Hardware.Radio.IsValid)
        {
          if(myCard.Hardware.Radio.IsOn)
          {
            return RadioState.NoProfile;
          }
          else
          {
            return RadioState.RadioOff;
          }
        }
      }
      return RadioState.Initializing;
    }

    private RadioState StateNoSIM()
    {
      // A newly inserted SIM is routed through SimLocked rather than straight to the radio states,
      // so unlocking is always settled first.
      if(myCard.Hardware.Lock.IsSimInserted)
      {
        return RadioState.SimLocked;
      }

      return RadioState.NoSim;
    }

    private RadioState StateSimLocked()
    {
      if(myCard.Hardware.Lock.IsSimUnlocked)
      {
        // Unlocking leads to RadioOff; in the same Run, StateRadioOff moves on to NoProfile if the
        // radio is already on.
        return RadioState.RadioOff;
      }

      return RadioState.SimLocked;
    }

    private RadioState StateRadioOff()
    {
      // IsOn is tested before IsTurningOn, so a radio reporting both goes directly to NoProfile.
      if(myCard.Hardware.Radio.IsOn)
      {
        return RadioState.NoProfile;
      }
      else if(myCard.Hardware.Radio.IsTurningOn)
      {
        return RadioState.RadioTurningOn;
      }

      return RadioState.RadioOff;
    }

    private RadioState StateRadioTurnOff()
    {
      if(!myCard.Hardware.Radio.IsOn)
      {
        return RadioState.RadioOff;
      }

      return RadioState.RadioTurningOff;
    }

    private RadioState StateRadioTurnOn()
    {
      if(myCard.Hardware.Radio.IsOn)
      {
        return RadioState.NoProfile;
      }

      return RadioState.RadioTurningOn;
    }

    private RadioState StateNoService()
    {
      // Order sets precedence: radio off, then turning off, then denied registration, then
      // service, then profile. A denied registration is therefore reported even when no profile is
      // active.
      if(!myCard.Hardware.Radio.IsOn)
      {
        return RadioState.RadioOff;
      }
      else if (myCard.Hardware.Radio.IsTurningOff)
      {
        return RadioState.RadioTurningOff;
      }
      else if(myCard.Network.Service.Registration == RegistrationType.Denied)
      {
        return RadioState.RegistrationDenied;
      }
      else if(myCard.Network.Service.HasService)
      {
        return RadioState.Idle;
      }
      else if(!myCore.ConnectionProfileManager.HasActiveProfile)
      {
        return RadioState.NoProfile;
      }
      return RadioState.NoService;
    }

    private RadioState StateRegistrationDenied()
    {
      // Unlike StateNoService, the profile check comes before the service check here, so losing
      // the profile leaves RegistrationDenied for NoProfile even when service is present.
      if(!myCard.Hardware.Radio.IsOn)
      {
        return RadioState.RadioOff;
      }
      else if (myCard.Hardware.Radio.IsTurningOff)
      {
        return RadioState.RadioTurningOff;
      }
      else if(!myCore.ConnectionProfileManager.HasActiveProfile)
      {
        return RadioState.NoProfile;
      }
      else if(myCard.Network.Service.HasService)
      {
        return RadioState.Idle;
      }

      return RadioState.RegistrationDenied;
    }

    private RadioState StateNoProfile()
    {
      // An active profile moves on to NoService, and StateNoService then reaches Idle in the same
      // Run if service exists.
      if(myCore.ConnectionProfileManager.HasActiveProfile)
      {
        return RadioState.NoService;
      }
      else if (myCard.Hardware.Radio.IsTurningOff)
      {
        return RadioState.RadioTurningOff;
      }
      return RadioState.NoProfile;
    }

    private RadioState StateIdle()
    {
      // Connection status is checked before profile, service and radio, so a pending or live
      // connection is tracked first.
      if(myCard.Connection.Status.IsConnecting)
      {
        return RadioState.Connecting;
      }
      else if(myCard.Connection.Status.IsConnected)
      {
        return RadioState.Connected;
      }
      else if(!myCore.ConnectionProfileManager.HasActiveProfile)
      {
        return RadioState.NoProfile;
      }
      else if(!myCard.Network.Service.HasService)
      {
        return RadioState.NoService;
      }
      else if(myCard.Hardware.Radio.IsTurningOff)
      {
        return RadioState.RadioTurningOff;
      }

      return RadioState.Idle;
    }

    private RadioState StateConnecting()
    {
      // Disconnecting takes priority over Connected; an attempt that ends disconnected returns to
      // Idle.
      if(myCard.Connection.Status.IsDisconnecting)
      {
        return RadioState.Disconnecting;
      }
      else if(myCard.Connection.Status.IsConnected)
      {
        return RadioState.Connected;
      }
      else if(myCard.Connection.Status.IsDisconnected)
      {
        return RadioState.Idle;
      }
      else if(myCard.Hardware.Radio.IsTurningOff )
      {
        return RadioState.RadioTurningOff;
      }

      return RadioState.Connecting;
    }

    private RadioState StateDisconnecting()
    {
      // Apart from the top-level checks in Run, the only way out of Disconnecting is a
      // disconnected status.
      if(myCard.Connection.Status.IsDisconnected)
      {
        return RadioState.Idle;
      }

      return RadioState.Disconnecting;
    }

    private RadioState StateConnected()
    {
      if(myCard.Connection.Status.IsDisconnecting)
      {
        return RadioState.Disconnecting;
      }
      else if(myCard.Connection.Status.IsDisconnected)
      {
        return RadioState.Idle;
      }

      return RadioState.Connected;
    }
  }
}
