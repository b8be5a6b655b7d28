// Written from its caller in 043 (the system status' unbypass-input action).
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.IntrusionDetection.Routables.Actions
{
    /// <summary>Ends the bypass of the intrusion unit input named as recipient.</summary>
    public class UnbypassInputAction : Action
    {
    }
}
