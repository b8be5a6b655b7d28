// Written from its callers in 054 (the analog monitor controller reads them off an entity update's valid flags).
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// The entity's dynamic properties an update names, in the low word of its valid flags. The running
    /// state is the valid flags' own bit; the others share bits that other entity types use for other
    /// groups (as ValidFlags' aliases do). Which bit the Directory gives each is not in the checkout:
    /// they are distinct bits, so each is told apart.
    /// </summary>
    [Flags]
    public enum DynamicProperty : uint
    {
        RunningState = (uint)ValidFlags.RunningState,
        Property0 = 1u << 24,
        MonitoringSequenceCurrentEntity = 1u << 25,
        MonitorSequenceRunning = 1u << 26,
        CameraHasBegunToRecord = 1u << 27,
    }
}
