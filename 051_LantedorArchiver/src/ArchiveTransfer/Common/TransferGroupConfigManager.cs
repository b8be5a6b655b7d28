/*
 * Keeps the in-memory map from group Id to ITransferGroupConfig, brings it in line with transfer
 * group entities from configuration, and writes non-persistent groups to the disk cache through
 * TransferGroupCacheReader. Configuration updates go through UpdateFromConfig: unsupported types
 * are ignored, groups not owned by this role are removed, and new groups are created, filled and
 * announced with TransferGroupAdded. Removals raise TransferGroupRemoved, and change notifications
 * from each TransferGroupConfig are forwarded as TransferGroupChanged. At start,
 * LoadTemporaryTransferGroupFromCacheAsync puts cached groups back into the map without replacing
 * entries that are already there. All map access locks m_configs; because Monitor locks are
 * reentrant, helpers lock it again inside outer locks without deadlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.ArchiveTransfer.Cache;
using Lantedor.Archiver.ArchiveTransfer.TransferController;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Archiver.Common;
using Lantedor.VideoSurveillance.Common.Security;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Bookkeeping of configuration for all archive transfer groups
    /// </summary>
    public class TransferGroupConfigManager : Loggable
    {
        /// <summary>
        /// Maps group Id to its config and also serves as the lock object for every read and write
        /// of the map.
        /// </summary>
        private readonly Dictionary<Guid, ITransferGroupConfig> m_configs;
        private readonly TransferGroupCacheReader m_transferGroupCacheReader;
        /// <summary>
        /// Handed to every TransferGroupConfig that this class creates or reloads from cache.
        /// </summary>
        private readonly SecurityTokenRequester m_requester;

        public event EventHandler<TransferGroupAddedEventArgs> TransferGroupAdded;
        public event EventHandler<TransferGroupRemovedEventArgs> TransferGroupRemoved;
        public event EventHandler<TransferGroupConfigUpdatedEventArgs> TransferGroupChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="requester"></param>
        public TransferGroupConfigManager(SecurityTokenRequester requester)
        {
            m_configs = new Dictionary<Guid, ITransferGroupConfig>();
            m_transferGroupCacheReader = new TransferGroupCacheReader();
            m_requester = requester;
        }

        /// <summary>
        /// Passes on the original sender, which is the config itself, so subscribers can tell which
        /// group changed.
        /// </summary>
        private void OnTransferGroupChanged(object sender, TransferGroupConfigUpdatedEventArgs e)
        {
            TransferGroupChanged.Raise(sender, e);
        }

        /// <summary>
        /// Get a specific configuration for a transfer group.
        /// </summary>
        public ITransferGroupConfig GetConfig(Guid id, bool createIfNotExist)
        {
            lock (m_configs)
            {
                ITransferGroupConfig config;

                if (!m_configs.TryGetValue(id, out config) && createIfNotExist)
                {
                    config = CreateTransferGroupConfig(id);
                }

                return config;
            }
        }

        /// <summary>
        /// Remove a transfer group.
        /// </summary>
        /// <param name="transferGroupId"></param>
        public void Remove(Guid transferGroupId)
        {
            lock (m_configs)
            {
                // Only non-persistent groups have a cache file deleted, since UpdateFromConfig
                // writes cache files only for those.
                if (m_configs.TryGetValue(transferGroupId, out var value) && !value.IsPersistent)
                {
                    // Delete cache file in archive transfer cache folder
                    m_transferGroupCacheReader.DeleteTransferGroupFromCache(value.Id);
                }

                // Removing an unknown Id raises no event. For a known Id, the event is raised
                // after the lock is released.
                if (!m_configs.Remove(transferGroupId))
                {
                    return;
                }
            }

            TransferGroupRemoved.Raise(this, new TransferGroupRemovedEventArgs(transferGroupId));
        }

        /// <summary>
        /// Deletes only the cache file; the map and the events are not touched.
        /// </summary>
        public void RemoveFromCacheFolder(Guid transferGroupConfigId)
        {
            m_transferGroupCacheReader.DeleteTransferGroupFromCache(transferGroupConfigId);
        }

        /// <summary>
        /// Update all transfer groups with the updated configuration.
        /// </summary>
        /// <param name="transferGroups">The list of updated transfer groups</param>
        /// <param name="currentGroupControllers">The current controllers hosting transfer groups</param>
        /// <param name="allGroups">True if all transfer groups are included in the list</param>
        public void UpdateFromConfig(IEnumerable<Archiver.Entities.TransferGroup> transferGroups, Dictionary<Guid, ArchiveTransferGroupController> currentGroupControllers, bool allGroups)
        {
            // The input is copied to a list once because it is read twice: once to build the Id
            // set and once in the update loop.
            var collection = transferGroups.ToList();

            if (allGroups)
            {
                var transferGroupIds = new HashSet<Guid>(collection.Select(o => o.Guid));
                List<Guid> toRemove;
                lock (m_configs)
                {
                    // Removal candidates are persistent groups, plus non-persistent groups that
                    // CanRemoveNonPersistentTransferGroup allows; the controller lookup happens
                    // only for non-persistent entries because || short-circuits. Of those, only
                    // Ids absent from the incoming list are removed. Example: map {A persistent, B
                    // temporary finished with Success, C temporary still running}, incoming [A]
                    // gives toRemove [B], and C stays.
                    toRemove = m_configs.Where(o => o.Value.IsPersistent || CanRemoveNonPersistentTransferGroup(o.Value, currentGroupControllers[o.Value.Id]))
                        .Where(o => !transferGroupIds.Contains(o.Key))
                        .Select(o => o.Key)
                        .ToList();
                }

                // The Ids are collected under the lock, but each Remove runs after it and locks
                // again, so the removal events fire outside this lock.
                foreach (var transferGroupId in toRemove)
                {
                    Remove(transferGroupId);
                }
            }

            // Every incoming group, known or new, then goes through the single-group update.
            foreach (var transferGroup in collection)
            {
                this.UpdateFromConfig(transferGroup);
            }
        }

        /// <summary>
        /// Update a transfer group with the updated configuration.
        /// </summary>
        public void UpdateFromConfig(Archiver.Entities.TransferGroup transferGroup)
        {
            // RestClient is not in the supported list, so configuration entities of that type
            // never create, change or remove configs here.
            if (!IsSupportedTransferType(transferGroup))
            {
                return;
            }

            bool isNewTransferGroup;
            ITransferGroupConfig transferGroupConfig;

            lock (m_configs)
            {
                // Only the owning role should handle the transfer group
                if (!HandleTransferGroup(transferGroup))
                {
                    Remove(transferGroup.Guid);
                    return;
                }

                // Existence is checked before GetConfig creates the entry; this check is how a new
                // group is detected.
                isNewTransferGroup = !Exists(transferGroup.Guid);
                transferGroupConfig = GetConfig(transferGroup.Guid, true);
                // The entity's values are applied to both newly created and existing configs.
                transferGroupConfig.UpdateFrom(transferGroup);
            }

            // The cache write and the Added event happen outside the lock. An existing group
            // raises no Added event here.
            if (isNewTransferGroup)
            {
                if (!transferGroupConfig.IsPersistent)
                {
                    m_transferGroupCacheReader.AddTransferGroupToCache(transferGroupConfig);
                }
                TransferGroupAdded.Raise(this, new TransferGroupAddedEventArgs(transferGroupConfig));
            }
        }

        /// <summary>
        /// Update cache folder with temporary transfer group
        /// </summary>
        /// <param name="importConfig"></param>
        internal void UpdateImportConfig(ImportGroupConfig importConfig)
        {
            // Overwrites that group's cache file with its current state; the map is not changed
            // and no event is raised.
            m_transferGroupCacheReader.AddTransferGroupToCache(importConfig);
        }

        /// <summary>
        /// Update cache folder with temporary transfer group
        /// </summary>
        /// <param name="restoreConfig"></param>
        internal void UpdateRestoreConfig(RestoreGroupConfig restoreConfig)
        {
            m_transferGroupCacheReader.AddTransferGroupToCache(restoreConfig);
        }

        /// <summary>
        /// Load temporary transfer groups from agent cache folder
        /// </summary>
        public void LoadTemporaryTransferGroupFromCacheAsync()
        {
            // The whole load runs under the lock, including the Added events, so event handlers
            // run while the map is locked.
            lock (m_configs)
            {
                var transferGroups = m_transferGroupCacheReader.LoadTransferGroupsFromCache();
                foreach (var group in transferGroups)
                {
                    // A group already in the map, for example one added from configuration, takes
                    // precedence over its cached copy.
                    if (m_configs.ContainsKey(group.Id))
                    {
                        continue;
                    }

                    m_configs[group.Id] = group;
                    // Only TransferGroupConfig instances get the requester, change forwarding and
                    // UpdateRenewalStrategies; other ITransferGroupConfig implementations are
                    // stored and announced as they are.
                    if (group is TransferGroupConfig config)
                    {
                        config.Requester = m_requester;
                        config.ConfigUpdated += OnTransferGroupChanged;

                        config.UpdateRenewalStrategies();
                    }

                    TransferGroupAdded.Raise(this, new TransferGroupAddedEventArgs(group));
                }
            }
        }

        /// <summary>
        /// Check if transfer group type is supported by archive transfer tool
        /// </summary>
        /// <param name="transferGroup"></param>
        /// <returns></returns>
        private static bool IsSupportedTransferType(Archiver.Entities.TransferGroup transferGroup)
        {
            // Only these four types are handled; any other type, including RestClient, makes
            // UpdateFromConfig return at once.
            return transferGroup.TransferType == Archiver.Entities.TransferGroup.Type.ArchiveTransfer ||
                transferGroup.TransferType == Archiver.Entities.TransferGroup.Type.ArchiveConsolidation ||
                transferGroup.TransferType == Archiver.Entities.TransferGroup.Type.BackupArchives ||
                transferGroup.TransferType == Archiver.Entities.TransferGroup.Type.RestoreArchives;
        }

        private TransferGroupConfig CreateTransferGroupConfig(Guid id)
        {
            // The config is subscribed to ConfigUpdated before it is stored, so changes made after
            // it is registered are forwarded.
            var groupConfig = new TransferGroupConfig(id, id.ToString(), m_requester);
            groupConfig.ConfigUpdated += OnTransferGroupChanged;
            lock (m_configs)
            {
                m_configs[id] = groupConfig;
            }
            return groupConfig;
        }

        private bool Exists(Guid id)
        {
            lock (m_configs)
            {
                return m_configs.ContainsKey(id);
            }
        }

        // Only handle transfer groups owned by the current role
        private static bool HandleTransferGroup(Archiver.Entities.TransferGroup transferGroup)
        {
            // A group belonging to another role gives false, which makes UpdateFromConfig remove
            // it locally.
            if (transferGroup.RoleId != GlobalArchiveTransferContext.RoleId)
            {
                return false;
            }

            // Backup and consolidation transfer groups don't need to be hosted when no stream is configured
            switch (transferGroup.TransferType)
            {
                case Archiver.Entities.TransferGroup.Type.BackupArchives:
                case Archiver.Entities.TransferGroup.Type.ArchiveConsolidation:
                    // Example: a BackupArchives group with zero streams gives false and is
                    // removed; once it has one stream, it is hosted.
                    return transferGroup.Streams.Count > 0;
            }

            return true;
        }

        /// <summary>
        /// Persistent groups and RestClient groups always give false. Any other group gives true
        /// when its last transfer ended with Success or SuccessWithWarning, or when its current
        /// status is SuccessWithWarning. Example: a temporary ArchiveTransfer group whose last
        /// result is neither is kept even if configuration no longer lists it.
        /// </summary>
        private static bool CanRemoveNonPersistentTransferGroup(ITransferGroupConfig groupConfig, ArchiveTransferGroupController groupController)
        {
            // Don't remove persistent groups and API groups
            if (groupConfig.IsPersistent || groupConfig.ArchiveTransferType == Archiver.Entities.TransferGroup.Type.RestClient)
            {
                return false;
            }

            return groupController.LastTransferResult == TransferStateStatus.Success ||
                groupController.LastTransferResult == TransferStateStatus.SuccessWithWarning ||
                groupController.Status == TransferStateStatus.SuccessWithWarning;
        }
    }
}
