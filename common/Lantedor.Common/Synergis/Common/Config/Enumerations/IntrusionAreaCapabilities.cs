using System;

namespace Lantedor.Synergis.Common.Config.Enumerations
{
    /// <summary>What an intrusion area can do, as the directory keeps it.</summary>
    [Flags]
    public enum IntrusionAreaCapabilities : uint
    {
        None = 0,
        InstantMasterArm = 1,
        DelayedMasterArm = 2,
        InstantPerimeterArm = 4,
        DelayedPerimeterArm = 8,
        TriggerIntrusionAlarm = 16,
        Disarm = 32,
        CanSpecifyDelayOnArm = 64,
        SilenceAlarm = 128,
        AcknowledgeAlarm = 256,
        ForceArm = 512,
        ChangeArmTypeWithoutDisarm = 1024,
        /// <summary>The names the client modules use for the same capabilities.</summary>
        IdsDisarm = Disarm,
        CanBeTripped = TriggerIntrusionAlarm,
        CanBeSilenced = SilenceAlarm,
        SupportSilenceIntrusionAlarm = SilenceAlarm,
        CanAcknowledge = AcknowledgeAlarm,
        SupportIntrusionAlarmAck = AcknowledgeAlarm,
        SupportsConfigurableArmingDelay = CanSpecifyDelayOnArm,
        /// <summary>The area switches from one armed scope to the other (bypassing what the switch needs) without a disarm.</summary>
        AllowForcedBypass = ChangeArmTypeWithoutDisarm,
        All = 0xffffffff
    }
}
