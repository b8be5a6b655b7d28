/*
 * Turns the role's command objects into calls on the extension of the unit that holds the target.
 * A door is located by its position in its main unit's door list, and that position is mapped to
 * output numbers and a maintenance-mode logical input. Unit commands mostly block on the
 * extension's async calls, which is acceptable because the host service already runs them on pool
 * threads. People counts are kept only in memory, as a per-area set of cardholders. Output numbers
 * come from the device's unique id, read through the datastore proxy. Zone commands are always
 * refused.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Domain
{
    /// <summary>
    /// Carries the role's door, unit, area and zone commands out on the units' extensions. A door is
    /// commanded through its main unit: door n of the unit has its strike on the unit's output n and
    /// its reader's buzzer on the output after the unit's strikes (output doors + n); maintenance
    /// mode is the logical input of the strike's output on the unit's first interface.
    /// </summary>
    public class ExtensionCommandProcessor : IDoorCommandProcessor, IUnitCommandProcessor, IAreaCommandProcessor, IZoneCommandProcessor
    {
        /// <summary>Seconds a manual unlock keeps the strike energised.</summary>
        public const int ManualUnlockSeconds = 5;

        /// <summary>
        /// Function codes passed to SetCommandOutputFunction: Pulse is sent with a duration in
        /// seconds, while On and Off are sent with 0.
        /// </summary>
        private const int Pulse = 1;
        private const int On = 2;
        private const int Off = 3;

        private readonly DirectoryRepositories m_repositories;
        private readonly UnitExtensions m_extensions;
        private readonly ILogger m_logger;
        /// <summary>
        /// Each area maps to the cardholders currently inside it, with the dictionary used as a
        /// set; the state exists only for the life of this instance.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, bool>> m_peopleCounts = new ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, bool>>();

        /// <summary>
        /// Used only by OutputIndex, to read a device's unique id.
        /// </summary>
        private readonly IDatastoreProxy m_proxy;

        public ExtensionCommandProcessor(IDatastoreProxy proxy, DirectoryRepositories repositories, UnitExtensions extensions)
        {
            m_proxy = proxy;
            m_repositories = repositories;
            m_extensions = extensions;
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        public void Send(Guid doorGuid, DoorCommand command)
        {
            // An unknown guid stops the command with ArgumentException before any extension is
            // touched.
            var door = m_repositories.GetDoorByGuidUnsafe(doorGuid);
            if (door == null)
                throw new ArgumentException("No unit of the role holds the door " + doorGuid, nameof(doorGuid));
            var doors = m_repositories.DoorsOf(door.MainUnit);
            // The 1-based position in the main unit's door list. For example, the second of four
            // doors gets index 2, so its strike is output 2 and its buzzer is output 6.
            var index = doors.IndexOf(doorGuid) + 1;
            var extension = m_extensions.Connected(door.MainUnit);
            int result;
            switch (command)
            {
                case DoorCommand.UnlockManually _:
                    result = extension.SetCommandOutputFunction(index, Pulse, ManualUnlockSeconds);
                    break;
                case DoorCommand.Buzzer buzzer:
                    // The buzzer outputs follow all of the unit's strike outputs, which is why the
                    // door count is added to the index.
                    result = extension.SetCommandOutputFunction(doors.Count + index, buzzer.On ? On : Off, 0);
                    break;
                case DoorCommand.SetMaintenanceMode maintenance:
                    // The logical input is looked up for interface 1 and the door's index, and is
                    // set to the requested maintenance state.
                    result = extension.SetLogicalInput(extension.GetMaintenanceModeLogicalId(1, (uint)index), maintenance.Enabled);
                    break;
                default:
                    throw new NotSupportedException(command.GetType().Name + " is not carried out on this unit's extension.");
            }
            // The result is logged before it is checked, so failed commands are traced as well.
            m_logger.TraceInformation("Door {0} (door {1} of unit {2}): {3} -> {4}", doorGuid, index, door.MainUnit, command.GetType().Name, result);
            // Only a negative result counts as a failure; zero and positive results are accepted.
            if (result < 0)
                throw new InvalidOperationException(command.GetType().Name + " on door " + doorGuid + " failed (" + result + ").");
        }

        public void Send(Guid unitGuid, UnitCommand command)
        {
            // Enroll is exempt because the unit it targets is not held yet; the host sends it with
            // Guid.Empty.
            if (m_repositories.GetUnitByGuid(unitGuid) == null && !(command is UnitCommand.Enroll))
                throw new ArgumentException("The role holds no unit " + unitGuid, nameof(unitGuid));
            switch (command)
            {
                case UnitCommand.Enroll enroll:
                    m_extensions.EnrollUnit(enroll.SourceApplication, enroll.RequestId, enroll.ExtensionType, enroll.ConnectionInfo);
                    break;
                case UnitCommand.Lockdown lockdown:
                    // Result blocks the calling thread until the unit answers, and the returned
                    // value is only logged.
                    var engaged = m_extensions.Connected(unitGuid).EngageLockdownAsync(lockdown.Activate, false).Result;
                    m_logger.TraceInformation("Unit {0}: lockdown {1} sent: {2}", unitGuid, lockdown.Activate, engaged);
                    break;
                case UnitCommand.Synchronize synchronize:
                    var extension = m_extensions.Connected(unitGuid);
                    // Always requests a full offline synchronization (operation type All),
                    // whatever the forced flag or hint in the command.
                    var synced = extension.SynchronizeAsync(new OfflineSynchronizationInfo(unitGuid, OfflineSynchronizationOperationType.All), CancellationToken.None).Result;
                    m_logger.TraceInformation("Unit {0}: synchronized, {1} cards", unitGuid, synced.CredentialCount);
                    // Raised on the calling thread after the synchronization completes, with the
                    // credential count the extension reported.
                    Synchronized?.Invoke(unitGuid, synced.CredentialCount);
                    break;
                case UnitCommand.Reset _:
                    m_extensions.Connected(unitGuid).ResetUnit();
                    break;
                case UnitCommand.RunOutputBehavior run:
                    // A positive pulse duration gives a timed pulse rounded up to whole seconds,
                    // e.g. 2.3 s becomes 3. A zero duration turns the output on with a duration of
                    // 0.
                    var output = run.Behavior.PulseDuration > TimeSpan.Zero ? Pulse : On;
                    var outputIndex = OutputIndex(run.Output);
                    var ran = m_extensions.Connected(unitGuid).SetCommandOutputFunction(outputIndex, output, (int)Math.Ceiling(run.Behavior.PulseDuration.TotalSeconds));
                    m_logger.TraceInformation("Unit {0}: output {1} run with behavior {2} -> {3}", unitGuid, outputIndex, run.Behavior.Name, ran);
                    break;
                case UnitCommand.FirmwareUpgrade upgrade when upgrade.Firmware != null:
                    // The firmware bytes are wrapped in a stream that is disposed as soon as
                    // StartFirmwareUpgrade returns.
                    using (var firmware = new MemoryStream(upgrade.Firmware))
                        m_extensions.Connected(unitGuid).StartFirmwareUpgrade(firmware, upgrade.UpgradeDownstreamDevices);
                    break;
                default:
                    throw new NotSupportedException(command.GetType().Name + " is not carried out on this unit's extension.");
            }
        }

        /// <summary>Each unit synchronized, with the number of cards pushed to it.</summary>
        public event Action<Guid, int> Synchronized;

        /// <summary>The people counted in the area: a cardholder is in after an access in, out after one out; a reset empties it.</summary>
        public void Send(Guid areaGuid, AreaCommand command)
        {
            // The area's set is created on the first command of any kind, so a reset of a new area
            // leaves an empty set.
            var counts = m_peopleCounts.GetOrAdd(areaGuid, _ => new ConcurrentDictionary<Guid, bool>());
            switch (command)
            {
                case AreaCommand.ResetPeopleCount _:
                    counts.Clear();
                    break;
                case AreaCommand.ModifyPeopleCount modify:
                    // Setting the key means a repeated access in counts the cardholder once; an
                    // access out for a cardholder not inside has no effect.
                    if (modify.InAccess)
                        counts[modify.Cardholder] = true;
                    else
                        counts.TryRemove(modify.Cardholder, out _);
                    break;
            }
        }

        /// <summary>The cardholders counted in the area.</summary>
        public int PeopleCount(Guid areaGuid)
        {
            ConcurrentDictionary<Guid, bool> counts;
            // An area that has never received a command counts 0.
            return m_peopleCounts.TryGetValue(areaGuid, out counts) ? counts.Count : 0;
        }

        /// <summary>The units of this build have no intrusion zones: arming is refused.</summary>
        public void Send(Guid zoneGuid, ZoneCommand command)
        {
            // Always throws, whatever the zone or command.
            throw new NotSupportedException("The role's units hold no zone " + zoneGuid + ".");
        }

        /// <summary>An output's number on its unit, from its unique id "Output_interface_index".</summary>
        private int OutputIndex(DeviceReference output)
        {
            // A device the proxy does not know gives an empty id, which the check below rejects.
            var uniqueId = m_proxy.EntityManager.GetEntity<IBODevice>(output.DeviceGuid)?.UniqueId ?? string.Empty;
            int index;
            // For example, "Output_1_7" gives 7. An id without the prefix, or whose last
            // underscore-separated part is not an integer, is rejected.
            if (!uniqueId.StartsWith("Output_", StringComparison.Ordinal) || !int.TryParse(uniqueId.Split('_').Last(), out index))
                throw new ArgumentException("The device " + output.DeviceGuid + " is no output of the unit", nameof(output));
            return index;
        }
    }
}
