/*
 * Hands each door, area, output, unit and discovery command off the caller's thread. Every command
 * except lockdown goes through Run, which refuses work after Dispose and returns a pool task, so
 * failures in the command fault that task. Door and area commands go straight to their processors.
 * Unit commands are first checked against the unit repository: a single-unit command throws for an
 * unknown unit, while a command over a list skips unknown units. Lockdown also reads and updates
 * the repository's cached lockdown state and builds a text report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior;

namespace Lantedor.AccessControl
{
    /// <summary>
    /// The service through which every door, area, output and unit command of the role goes: it
    /// names the entity the command is for and hands the command to the processor of that kind
    /// of entity (the unit-management side sends it on to the unit that holds the entity).
    /// </summary>
    public class AccessControlHostService : IDisposable
    {
        /// <summary>
        /// Used only to check that a unit guid is held by the role and, in LockdownAsync, to read
        /// and write each unit's cached lockdown state.
        /// </summary>
        private readonly IUnitRepository m_units;
        private readonly IDoorCommandProcessor m_doors;
        private readonly IAreaCommandProcessor m_areas;
        private readonly IUnitCommandProcessor m_unitCommands;
        private readonly IOutputBehaviorRunnerService m_outputBehaviors;
        private readonly IUnitDiscoveryManager m_discovery;
        /// <summary>
        /// Set by Dispose and read by Run on the caller's thread before any task is started.
        /// </summary>
        private bool m_disposed;

        public AccessControlHostService(IUnitRepository units, IDoorCommandProcessor doors, IAreaCommandProcessor areas,
            IUnitCommandProcessor unitCommands, IOutputBehaviorRunnerService outputBehaviors, IUnitDiscoveryManager discovery)
        {
            m_units = units;
            m_doors = doors;
            m_areas = areas;
            m_unitCommands = unitCommands;
            m_outputBehaviors = outputBehaviors;
            m_discovery = discovery;
        }

        /// <summary>
        /// The source application, time, event type and source entity travel inside the command;
        /// only the door guid chooses where it goes.
        /// </summary>
        public Task UnlockDoorManuallyAsync(Guid door, Guid sourceApplication, DateTime timestampUtc, int sourceEventType, Guid sourceEntity)
            => Run(() => m_doors.Send(door, new DoorCommand.UnlockManually(sourceApplication, timestampUtc, sourceEventType, sourceEntity)));

        public Task SetDoorMaintenanceModeAsync(Guid door, bool enabled)
            => Run(() => m_doors.Send(door, new DoorCommand.SetMaintenanceMode(enabled)));

        public Task OverrideUnlockingScheduleAsync(Guid door, IDoorAutoUnlockOverride schedule)
            => Run(() => m_doors.Send(door, new DoorCommand.OverrideUnlockSchedule(schedule)));

        /// <summary>
        /// The guid is passed unchanged to the door processor, which looks it up among the role's
        /// doors.
        /// </summary>
        public Task SoundBuzzerAsync(Guid doorOrReader) => Run(() => m_doors.Send(doorOrReader, new DoorCommand.Buzzer(true)));

        public Task SilenceBuzzerAsync(Guid doorOrReader) => Run(() => m_doors.Send(doorOrReader, new DoorCommand.Buzzer(false)));

        /// <summary>
        /// Area commands are not checked against the unit repository; the area processor keeps its
        /// own per-area state.
        /// </summary>
        public Task ResetPeopleCountAsync(Guid area) => Run(() => m_areas.Send(area, new AreaCommand.ResetPeopleCount()));

        public Task ModifyPeopleCountAsync(Guid area, Guid cardholder, bool inAccess)
            => Run(() => m_areas.Send(area, new AreaCommand.ModifyPeopleCount(cardholder, inAccess)));

        public Task StartExecutingOutputBehaviorAsync(DeviceReference output, OutputBehaviorDescription behavior)
            => Run(() => m_outputBehaviors.Start(output, behavior));

        /// <summary>Synchronizes every unit of the role; what asked (an action) goes with the command.</summary>
        public Task SyncAllUnitsAsync(object hint = null)
            => Run(() => ForEachUnit(m_units.Units, unit => m_unitCommands.Send(unit, new UnitCommand.Synchronize(false, hint))));

        /// <summary>
        /// Ordinary synchronizations are never forced; only the three-argument overload can ask for
        /// a forced one.
        /// </summary>
        public Task SyncUnitAsync(Guid unit, object hint) => SyncUnitAsync(unit, hint, false);

        /// <summary>
        /// RequireUnit runs inside the pool task, so an unknown unit faults the returned task
        /// rather than throwing from this call.
        /// </summary>
        public Task SyncUnitAsync(Guid unit, object hint, bool forced)
            => Run(() => m_unitCommands.Send(RequireUnit(unit), new UnitCommand.Synchronize(forced, hint)));

        public Task ResetUnitAsync(Guid unit) => Run(() => m_unitCommands.Send(RequireUnit(unit), new UnitCommand.Reset()));

        /// <summary>
        /// Sent to Guid.Empty because the unit being enrolled is not yet held by the role; the
        /// command processor lets Enroll through without a unit check.
        /// </summary>
        public Task EnrollUnitAsync(Guid sourceApplication, Guid requestId, byte extensionType, IUnitConnectionInfo connectionInfo)
            => Run(() => m_unitCommands.Send(Guid.Empty, new UnitCommand.Enroll(sourceApplication, requestId, extensionType, connectionInfo)));

        public Task TriggerDiscoveryAsync() => Run(() => m_discovery.TriggerDiscovery());

        /// <summary>
        /// Units the role does not hold are dropped silently, and every held unit gets the same
        /// firmware bytes and time.
        /// </summary>
        public Task SetFirmwareUpgradesAsync(IEnumerable<Guid> units, DateTime upgradeTime, byte[] firmware, string fileName, bool upgradeDownstreamDevices)
            => Run(() => ForEachUnit(units, unit => m_unitCommands.Send(unit, new UnitCommand.FirmwareUpgrade(upgradeTime, firmware, fileName, upgradeDownstreamDevices))));

        public Task CancelFirmwareUpgradesAsync(IEnumerable<Guid> units)
            => Run(() => ForEachUnit(units, unit => m_unitCommands.Send(unit, new UnitCommand.FirmwareUpgrade(DateTime.MinValue, null, null, false))));

        /// <summary>
        /// Puts the units in lockdown or out of it and tells, one line a unit, what became of each:
        /// "unknown" for a unit the role does not hold, "unchanged" when it already was so and only
        /// a change was asked, else "engaged" or "released".
        /// </summary>
        public Task<string> LockdownAsync(IEnumerable<Guid> units, bool activate, bool onlyIfDifferent)
        {
            // Runs on a pool thread without going through Run; if a send throws, the task faults
            // and the lines already written are lost.
            return Task.Run(() =>
            {
                var report = new StringBuilder();
                foreach (var guid in units)
                {
                    // A guid listed twice is handled twice: with onlyIfDifferent, the second copy
                    // reads the state written at the first and reports "unchanged".
                    var unit = m_units.GetUnitByGuid(guid);
                    string outcome;
                    if (unit == null)
                        outcome = "unknown";
                    else if (onlyIfDifferent && unit.State.IsLockedDown == activate)
                        outcome = "unchanged";
                    else
                    {
                        m_unitCommands.Send(guid, new UnitCommand.Lockdown(activate));
                        // The cache is updated only after Send returns, so a send that throws
                        // leaves the cached state as it was.
                        unit.State.IsLockedDown = activate;
                        outcome = activate ? "engaged" : "released";
                    }
                    // One line per input guid, in input order, e.g. the guid followed by ":
                    // engaged".
                    report.AppendLine(guid + ": " + outcome);
                }
                return report.ToString();
            });
        }

        public void Dispose()
        {
            // Only marks the service; commands already running on the pool keep going, and later
            // calls through Run throw.
            m_disposed = true;
        }

        /// <summary>
        /// Returns its argument so that it can be used inline as the target of a send; an unknown
        /// guid raises ArgumentException.
        /// </summary>
        private Guid RequireUnit(Guid unit)
        {
            if (m_units.GetUnitByGuid(unit) == null)
                throw new ArgumentException("The role holds no unit " + unit, nameof(unit));
            return unit;
        }

        private void ForEachUnit(IEnumerable<Guid> units, Action<Guid> send)
        {
            // The filter is fully evaluated into a list before any send, so the input is
            // enumerated only once, and a lookup failure stops the call before any unit is
            // commanded.
            foreach (var unit in units.Where(u => m_units.GetUnitByGuid(u) != null).ToList())
                send(unit);
        }

        private Task Run(Action command)
        {
            // Checked on the caller's thread, so after Dispose the call itself throws instead of
            // returning a faulted task.
            if (m_disposed)
                throw new ObjectDisposedException(nameof(AccessControlHostService));
            return Task.Run(command);
        }
    }
}
