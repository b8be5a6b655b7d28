using System;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the capabilities of the alarm area.
    /// </summary>
    [Flags]
    public enum IntrusionAreaCapabilities : uint
    {
        /// <summary>
        /// Flags the alarm area with no capabilities.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.None)]
        None = 0,

        /// <summary>
        /// Flags the alarm area as capable of instant arming.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.InstantMasterArm)]
        InstantMasterArm = 1,

        /// <summary>
        /// Flags the alarm area as capable of arming with delay entry.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.DelayedMasterArm)]
        DelayedMasterArm = 2,

        /// <summary>
        /// Flags the alarm area as capable of instant perimeter arming.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.InstantPerimeterArm)]
        InstantPerimeterArm = 4,

        /// <summary>
        /// Flags the alarm area as capable of arming with a delay entry.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.DelayedPerimeterArm)]
        DelayedPerimeterArm = 8,

        /// <summary>
        /// Flags the alarm area as capable of manually triggering intrusion alarms.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.TriggerIntrusionAlarm)]
        TriggerIntrusionAlarm = 16,

        /// <summary>
        /// Flags the alarm area as capable of disarming.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.Disarm)]
        Disarm = 32,

        /// <summary>
        /// Flags the alarm area as capable of specifying an entry delay while arming
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.CanSpecifyDelayOnArm)]
        CanSpecifyDelayOnArm = 64,

        /// <summary>
        /// Flags the alarm area as capable of silencing an alarm.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.SilenceAlarm)]
        SilenceAlarm = 128,

        /// <summary>
        /// Flags the alarm area as capable of acknowledging an alarm.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.AcknowledgeAlarm)]
        AcknowledgeAlarm = 256,

        /// <summary>
        /// Flags the alarm area as capable of forcing an arm action.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.ForceArm)]
        ForceArm = 512,

        /// <summary>
        /// Flags the alarm area as capable of changing the arming type without disarming.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.ChangeArmTypeWithoutDisarm)]
        ChangeArmTypeWithoutDisarm = 1024,

        /// <summary>
        /// Flags the alarm area as capable of every implemented type of action.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities.All)]
        All = 0xffffffff
    }
}
