// Written from its caller in 043 (the system status' bypass-input action).
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.IntrusionDetection.Routables.Actions
{
    /// <summary>Bypasses the intrusion unit input named as recipient.</summary>
    public class BypassInputAction : Action
    {
    }
}
