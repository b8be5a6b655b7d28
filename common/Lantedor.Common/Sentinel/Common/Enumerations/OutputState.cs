// Written from its caller in 054 (the peripherals tab shows a stopped output device as Unlocked, beside the state the
// device reports).
namespace Lantedor.Sentinel.Common.Enumerations
{
    /// <summary>The state an output device is shown in while it is not running.</summary>
    public enum OutputState
    {
        Unlocked,
    }
}
