/*
 * Enumerates radio states numbered from zero in declared order, Starting through Connected, so a
 * default or unset RadioState field reads as Starting.
 */
namespace F3507gAPI
{
    /// <summary>
    /// All possible radio states.
    /// </summary>
    public enum RadioState
    {
        Starting,

        NoDevice,

        Communicating,

        Initializing,

        NoSim,

        SimLocked,

        RadioTurningOn,

        RadioTurningOff,

        RadioOff,

        NoService,

        RegistrationDenied,

        NoProfile,

        Idle,

        Connecting,

        Disconnecting,

        Connected
    }
}
