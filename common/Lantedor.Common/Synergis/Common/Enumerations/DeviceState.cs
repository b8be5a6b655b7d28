// Written from its callers in 039 (the shunt, unshunt and unit swap steps read an access point's device state).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The state of the device (reader, input, output) an access point is wired to.</summary>
    public enum DeviceState
    {
        None = 0,
        Unknown,
        Normal,
        Valid,
        OnOnline,
        OnOffline,
        Unaccessible,
        Blocked,
        Disabled,
        ForceConfigDisabled,
        Malfunctioning,
        NotConfigured,
        NotApplicable,
    }
}
