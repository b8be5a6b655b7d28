namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>
    /// Whether an input, or some input of an area, is bypassed. The one type for the concept: the client module
    /// names its members Unbypassed/Bypassed/BypassForced/Unset, the intrusion panel kit (042) Off/On, which stand
    /// for the same members.
    /// </summary>
    public enum BypassedState
    {
        Off = 0,
        On = 1,
        /// <summary>Bypassed by the panel itself when it armed with bypass; not counted as an open input.</summary>
        BypassForced = 2,
        /// <summary>Not known (the input is not running).</summary>
        Unset = 3,
        Unbypassed = Off,
        Bypassed = On,
    }
}
