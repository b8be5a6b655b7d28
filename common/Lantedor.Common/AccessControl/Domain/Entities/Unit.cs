using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>An access-control unit (door controller) the role owns: its settings, its state and its clock.</summary>
    public class Unit
    {
        public Unit(Guid entityGuid, string name, UnitConfiguration configuration, TimeZoneInfo timeZone = null)
        {
            EntityGuid = entityGuid;
            Name = name;
            Configuration = configuration;
            TimeZone = timeZone ?? TimeZoneInfo.Utc;
        }

        public Guid EntityGuid { get; }
        public string Name { get; }
        public UnitConfiguration Configuration { get; }
        public UnitState State { get; } = new UnitState();
        /// <summary>The time zone of the unit's clock.</summary>
        public TimeZoneInfo TimeZone { get; }

        /// <summary>The unit's local time of a UTC time.</summary>
        public DateTime ToLocalTime(DateTime utc)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), TimeZone);
        }

        /// <summary>The UTC time of a time of the unit's clock.</summary>
        public DateTime ToUniversalTime(DateTime local)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), TimeZone);
        }

        /// <summary>Raised when an action is to be carried out by the unit itself (its extension).</summary>
        public event Action<Unit, Lantedor.Synergis.Routables.Actions.Action> UnitActionSent;

        /// <summary>Until when the unit keeps its engineering logs (UTC); null when it does not.</summary>
        public DateTime? EngineeringLogsUntilUtc { get; private set; }

        /// <summary>The unique ids of the outputs whose door-event behaviors the unit runs itself.</summary>
        public ISet<string> OutputsRunByUnit { get; } = new HashSet<string>();

        /// <summary>Hands the action to the unit's extension.</summary>
        public void SendUnitAction(Lantedor.Synergis.Routables.Actions.Action action)
        {
            UnitActionSent?.Invoke(this, action);
        }

        /// <summary>Turns the unit's engineering logs on for the days given, or off.</summary>
        public void SetEngineeringLogsEnabled(bool enabled, int durationInDays)
        {
            EngineeringLogsUntilUtc = enabled ? DateTime.UtcNow.AddDays(durationInDays) : (DateTime?)null;
        }

        /// <summary>
        /// True when the unit runs the behavior of the output itself on the door's event, so the
        /// role does not run it a second time.
        /// </summary>
        public bool IsDoorTriggerOutputActionHandledByUnit(string outputUniqueId, Lantedor.Synergis.Common.Enumerations.EventType eventType,
            Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior.OutputBehaviorDescription behavior)
        {
            return outputUniqueId != null && behavior != null && OutputsRunByUnit.Contains(outputUniqueId);
        }

        public override string ToString() => $"{Name} ({EntityGuid})";
    }
}
