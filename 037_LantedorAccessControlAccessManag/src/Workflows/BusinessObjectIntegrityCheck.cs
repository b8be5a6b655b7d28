/*
 * Repairs and audits the devices of the access control units that the ownership strategy marks as
 * managed. UpdateMissingBoDevicesUniqueIdFieldAsync rebuilds each device that has an empty
 * UniqueId through its parent unit's extension descriptor. It then applies the computed IDs in one
 * queued work item, followed by a queued commit. DetectDuplicateDevices groups each unit's devices
 * by UniqueId and posts the GUIDs of the devices in each shared group to the role service. Both
 * methods read units and devices through the datastore proxy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.Utils;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.AccessControl.AccessManager.Workflows
{
    /// <summary>
    /// Fills in missing device unique IDs and detects duplicate IDs that used to be allowed by the system
    /// </summary>
    internal class BusinessObjectIntegrityCheck
    {
        private readonly IEntityOwnershipStrategy m_ownershipPolicy;
        private readonly IDatastoreProxy m_proxy;
        private readonly IProxyEntityUpdaterService m_proxyEntityUpdater;
        private readonly Diagnostics.Logging.ILogger m_logger;
        private readonly AccessManagerRoleService m_service;

        public BusinessObjectIntegrityCheck(IDatastoreProxy proxy, 
                                            IEntityOwnershipStrategy ownershipPolicy,
                                            IProxyEntityUpdaterService proxyEntityUpdater,
                                            Diagnostics.Logging.ILogger logger,
                                            AccessManagerRoleService service)
        {
            m_proxy = proxy;
            m_ownershipPolicy = ownershipPolicy; 
            m_proxyEntityUpdater = proxyEntityUpdater;
            m_logger = logger;
            m_service = service;
        }

        /// <summary>
        /// Failures while loading descriptors or rebuilding devices are collected rather than
        /// ending the loops. Every device that can be fixed is still queued before an
        /// AggregateException reports the failures.
        /// </summary>
        public async Task UpdateMissingBoDevicesUniqueIdFieldAsync()
        {
            var all = m_proxy.AllEntitiesOfType(EntityType.AccessControlUnit);
            m_logger.Debug?.Trace($"{all.Count()} all units");

            var managedUnits = all.Where(m_ownershipPolicy.IsManagedEntity);
            m_logger.Debug?.Trace($"{managedUnits.Count()} managed units");

            // Keyed by device object, and filled only with devices whose rebuilt ID is non-empty.
            var devicesToFix = new Dictionary<IBODevice, string>();

            var bo = managedUnits.BOEntityOfType<IBOAccessControlUnit>(m_proxy);

            // This is a deferred query. Any() below evaluates it, and the foreach evaluates it
            // again, each time reading devices through the proxy. Null entries and devices that
            // already have an ID are dropped.
            var boDevices = bo.SelectMany(
                boUnit => boUnit.Devices.BOEntityOfType<IBODevice>(m_proxy)
                    .Where(boDevice => boDevice != null && string.IsNullOrEmpty(boDevice.UniqueId)));

            if (!boDevices.Any())
            {
                return;
            }

            var exceptionsToThrow = new List<Exception>();

            // Descriptors are keyed by unit GUID and built for every managed unit, including units
            // with no device to fix. Each device finds its own descriptor through PhysicalParent.
            var descriptors = new Dictionary<Guid, IDeviceExtensionDescriptor>();

            foreach (var unit in bo)
            {
                try
                {
                    var descriptor =
                        DeviceExtensionManager.Instance.GetDescriptorWithException(unit.ExtensionType,
                                                                                   unit.SpecificExtensionXml);

                    descriptors[unit.EntityGuid] = descriptor;
                }
                catch (Exception exception)
                {
                    m_logger.Warning?.Trace(exception, "Unable to deserialize descriptor for unit {0}: {1} (Xml: '{2}')", unit.EntityGuid, exception.Message, unit.SpecificExtensionXml);
                    exceptionsToThrow.Add(exception);
                }
            }

            foreach (var boDevice in boDevices)
            {
                // A device whose parent unit gave no descriptor is skipped without a new error.
                // That unit's failure is already in exceptionsToThrow.
                if (descriptors.TryGetValue(boDevice.PhysicalParent, out var descr))
                {
                    try
                    {
                        m_logger.Debug?.Trace($"Fixing device {boDevice.EntityGuid}: Xml: {boDevice.XmlData}");
                        string uniqueId = null;
                        // The device type picks the interface the descriptor builds from the XML,
                        // and only the built object's UniqueID is kept.
                        switch (boDevice.DeviceType)
                        {
                            case DeviceType.Input:
                                uniqueId = descr.BuildDeviceFromXml(boDevice.XmlData, typeof(IInput)).UniqueID;
                                break;
                            case DeviceType.Reader:
                                uniqueId = descr.BuildDeviceFromXml(boDevice.XmlData, typeof(IReader)).UniqueID;
                                break;
                            case DeviceType.Output:
                                uniqueId = descr.BuildDeviceFromXml(boDevice.XmlData, typeof(IOutput)).UniqueID;
                                break;
                            // Any other type throws here, and the catch below turns it into one
                            // collected exception for this device.
                            default:
                                throw new ArgumentException("ty");
                        }

                        // A null or empty built ID leaves the device unchanged and adds no error.
                        if (!string.IsNullOrEmpty(uniqueId))
                        {
                            devicesToFix.Add(boDevice, uniqueId);
                        }
                    }
                    catch (Exception exception)
                    {
                        exceptionsToThrow.Add(exception);
                    }
                }
            }

            if (devicesToFix.Any())
            {
                // The assignments run inside the updater's work item. The commit is queued only
                // after that item has completed, and its callback logs the commit's exception
                // message.
                await m_proxyEntityUpdater.QueueWorkItemAndWaitAsync($"Updating the UniqueID of {devicesToFix.Count} devices", ct => FixBoDevicesUniqueId(devicesToFix));

                m_proxyEntityUpdater.QueueCommit(b => m_logger.Info?.Trace(b.ExceptionMessage));
            }

            if (exceptionsToThrow.Any())
            {
                throw new AggregateException(exceptionsToThrow);
            }
        }

        /// <summary>
        /// Duplicates are checked only among the devices of one unit, so equal IDs in different
        /// units are not reported.
        /// </summary>
        public void DetectDuplicateDevices()
        {
            var all = m_proxy.AllEntitiesOfType(EntityType.AccessControlUnit);
            m_logger.Debug?.Trace($"{all.Count()} all units");

            var managedUnits = all.Where(m_ownershipPolicy.IsManagedEntity);
            m_logger.Debug?.Trace($"{managedUnits.Count()} managed units");

            var result = new List<Guid>();

            foreach (var unit in managedUnits.BOEntityOfType<IBOAccessControlUnit>(m_proxy))
            {
                // For example, devices A and B with UniqueId "X" and C with "Y" form groups of two
                // and one, and only the "X" group passes Count() > 1. Devices in one unit that
                // share a null UniqueId, or share an empty one, also form a group and are
                // reported.
                foreach (var duplicateId in unit.Devices.BOEntityOfType<IBODevice>(m_proxy).Where(d => d != null).GroupBy(d => d.UniqueId).Where(g => g.Count() > 1))
                {
                    m_logger.Info?.Trace(
                        $"Duplicate UniqueID device found : {duplicateId.Key} in unit {unit.Name} ({unit.EntityGuid})");

                    result.AddRange(duplicateId.Select(u => u.EntityGuid));
                }
            }

            // The set is posted even when no duplicates were found. ToImmutableHashSet keeps each
            // GUID once.
            m_service.Post(new RoleCommand.ProcessDuplicateDeviceUniqueIdDetected(result.ToImmutableHashSet()));
        }

        /// <summary>
        /// Runs as the updater's work item and only assigns UniqueId on each device object. The
        /// commit is queued after this item has completed.
        /// </summary>
        private void FixBoDevicesUniqueId(Dictionary<IBODevice, string> devices)
        {
            foreach (var item in devices)
            {
                var boDevice = item.Key;
                var uniqueId = item.Value;

                m_logger.Info?.Trace($"Fixing boDevice {boDevice.EntityGuid} : setting UniqueId to {uniqueId}");
                boDevice.UniqueId = uniqueId;
            }
        }
    }
}
