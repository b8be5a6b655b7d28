using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A zone entity: whether its unit runs it itself.</summary>
    public interface IBOZone : IBOEntity
    {
        ZoneWorkingBehavior WorkingBehavior { get; }

        // Read and written by 039's I/O zone pages and the unit swapper.
        /// <summary>The unit (and interface module) that runs the zone; empty when the server does.</summary>
        Guid AccessControlUnit { get; set; }
        Guid InterfaceModule { get; set; }
        /// <summary>The zone's formula over its inputs, each input named by its guid in parentheses.</summary>
        string ZoneFormula { get; set; }
        /// <summary>The custom events sent when the zone turns active, normal or in trouble (their ids).</summary>
        int ZoneActiveEvent { get; set; }
        int ZoneNormalEvent { get; set; }
        int ZoneTroubleEvent { get; set; }
        /// <summary>How many times the zone must turn active before it fires again.</summary>
        int ZoneThreshold { get; set; }
        /// <summary>The output behaviors applied while the zone is active and inactive.</summary>
        Guid OutputBehavior { get; set; }
        Guid OutputBehaviorInactive { get; set; }
        bool ActiveActionOnDisarmedTrouble { get; set; }

        /// <summary>True when the zone is armed by an input (ArmingInput), false when by its schedules.</summary>
        bool OnInput { get; set; }
        Guid ArmingInput { get; set; }
        Guid CountDownSounder { get; set; }
        TimeSpan ArmingDelay { get; set; }
        bool ArmingDelayOn { get; set; }
        TimeSpan ArmedGracePeriod { get; set; }
        bool ArmedGracePeriodOn { get; set; }
        /// <summary>The schedules the zone is armed by, and those during which it is not.</summary>
        IEnumerable<Guid> Schedules { get; }
        void AddSchedule(Guid schedule);
        void ClearSchedules();
        List<Guid> ArmingSchedulesExceptions { get; set; }
        /// <summary>The inputs the zone watches.</summary>
        IEnumerable<Guid> Devices { get; }

        bool IsInMaintenance { get; }
        void EnableMaintenance();
        void DisableMaintenance();
    }
}
