/*
 * Enumerates lock types; Unknown comes first, so a default LockType value is Unknown.
 */
namespace F3507gAPI
{
    /// <summary>
    /// Lock type
    /// </summary>
    public enum LockType
    {
        Unknown,

        NoSim,

        Ready,

        Pin,

        Puk,

        Phone,

        Network,

        Other,
    }
}
