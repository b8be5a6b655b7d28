using System;
using Lantedor.Synergis.Common.Interfaces.AccessManager;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A command to a door or its reader.</summary>
    public abstract class DoorCommand
    {
        /// <summary>Unlocks the door once, for the application and event that asked.</summary>
        public sealed class UnlockManually : DoorCommand
        {
            public UnlockManually(Guid sourceApplication, DateTime timestampUtc, int sourceEventType, Guid sourceEntity)
            {
                SourceApplication = sourceApplication;
                TimestampUtc = timestampUtc;
                SourceEventType = sourceEventType;
                SourceEntity = sourceEntity;
            }

            public Guid SourceApplication { get; }
            public DateTime TimestampUtc { get; }
            public int SourceEventType { get; }
            public Guid SourceEntity { get; }
        }

        public sealed class SetMaintenanceMode : DoorCommand
        {
            public SetMaintenanceMode(bool enabled)
            {
                Enabled = enabled;
            }

            public bool Enabled { get; }
        }

        /// <summary>Overrides the door's unlock schedule; null ends the override.</summary>
        public sealed class OverrideUnlockSchedule : DoorCommand
        {
            public OverrideUnlockSchedule(IDoorAutoUnlockOverride schedule)
            {
                Schedule = schedule;
            }

            public IDoorAutoUnlockOverride Schedule { get; }
        }

        /// <summary>Turns the reader's buzzer on (true) or off.</summary>
        public sealed class Buzzer : DoorCommand
        {
            public Buzzer(bool on)
            {
                On = on;
            }

            public bool On { get; }
        }
    }
}
