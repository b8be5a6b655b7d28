/*
 * Keeps the set of parking zones (Lpr entities) whose LprManager equals the given role, keeps that
 * set in step with the datastore's add, invalidate and remove notifications, and offers lookups
 * and actions on those zones through the datastore proxy. Construction prefetches role, zone, rule
 * and unit data, then fills the zone cache and the pay-by-plate permit snapshot, refreshes running
 * states, and only then subscribes to entity events. Each entity event updates the zone cache
 * under its lock and raises added, removed or running-state events. It then re-derives the permit
 * set, raising PbpPermitsChanged when that set differs, and queues state refreshes for the zones
 * and rules affected. Dispose unsubscribes and forces the owned zones that can still be fetched to
 * NotRunning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;

using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;

namespace Lantedor.ParkingManagement.Proxy
{
    internal class ParkingManagementProxy : IParkingManagementProxy
    {
        /// <summary>
        /// Flag values passed with the Guid prefetch queries for the owning role and for LPR units;
        /// the unit value is also tested on zone invalidation updates.
        /// </summary>
        private const ValidFlags LprRoleValidFlagsToQuery = (ValidFlags)4;
        private const ValidFlags LprUnitValidFlagsToQuery = (ValidFlags)32;

        /// <summary>
        /// Guids of Lpr entities whose LprManager matched RoleId when last checked; every read and
        /// write takes m_parkingZonesCacheLock.
        /// </summary>
        private readonly IList<Guid> m_parkingZonesCache = new List<Guid>();
        private readonly object m_parkingZonesCacheLock = new object();
        private readonly object m_pbpPermitsCacheLock = new object();

        private readonly IInstanceLogger m_logger;
        private readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// Flag values passed with the Guid prefetch queries for hotlist rules and for parking
        /// zones.
        /// </summary>
        private const ValidFlags ParkingZoneRuleValidFlagsToQuery = (ValidFlags)8195;
        private const ValidFlags ParkingZoneValidFlagsToQuery = (ValidFlags)4135;

        private bool m_disposed;
        /// <summary>
        /// Last permit set that was published, used by EvaluatePbpPermits to detect changes; it is
        /// replaced as a whole under m_pbpPermitsCacheLock rather than edited, which is why it is
        /// not readonly.
        /// </summary>
        private IList<Guid> m_pbpPermitsCache = new List<Guid>();

        /// <summary>
        /// Returns a new list on each read, so callers can iterate without holding the lock; cached
        /// Guids whose entity can no longer be fetched are skipped rather than removed from the
        /// cache.
        /// </summary>
        public IEnumerable<IBOParkingZone> OwnedParkingZones
        {
            get
            {
                var parkingZones = new List<IBOParkingZone>();
                lock (m_parkingZonesCacheLock)
                {
                    foreach (var parkingZoneGuid in m_parkingZonesCache)
                    {
                        var parkingZone = m_proxy.EntityManager.GetEntity<IBOParkingZone>(parkingZoneGuid);
                        if (parkingZone != null)
                        {
                            parkingZones.Add(parkingZone);
                        }
                    }
                }

                return parkingZones;
            }
        }

        public Guid RoleId { get; }

        public Guid CurrentUserGuid => m_proxy.CurrentUserGuid;

        /// <summary>
        /// Recomputed from the current entities on each read; m_pbpPermitsCache is not consulted.
        /// </summary>
        public bool SupportPayByPlateSync => GetPbPPermits().Any();

        public event EventHandler<ParkingEntityUpdatedEventArgs> ParkingZoneAdded;
        public event EventHandler<ParkingEntityUpdatedEventArgs> ParkingZoneRemoved;
        public event EventHandler<ParkingEntityUpdatedEventArgs> ParkingZoneRunningStateChanged;
        public event EventHandler PbpPermitsChanged;

        /// <summary>
        /// Initialize runs inside the constructor, so the entity event handlers are already
        /// attached when it returns; zones found at startup raise no ParkingZoneAdded, and
        /// consumers must read OwnedParkingZones instead.
        /// </summary>
        public ParkingManagementProxy(IDatastoreProxy datastoreProxy, Guid lpmRoleGuid)
        {
            Guard.ArgumentNotNull(datastoreProxy, nameof(datastoreProxy));
            Guard.NotEmptyGuid(lpmRoleGuid, nameof(lpmRoleGuid));

            m_logger = LoggerFactory.Build(this);
            m_proxy = datastoreProxy;
            RoleId = lpmRoleGuid;

            Initialize();
        }

        /// <summary>
        /// A second call returns at once. Unsubscribing comes first so no entity handler changes
        /// the cache while zones are forced to NotRunning, and the logger is disposed last because
        /// that step still traces.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            UnsubscribeProxy();
            ForceParkingZoneStates(RunningState.NotRunning);
            m_logger.Dispose();
        }

        /// <summary>
        /// Only Lpr inserts can change ownership; unit and hotlist rule inserts are just
        /// prefetched. Permits are evaluated once for the whole batch.
        /// </summary>
        private void OnEntityAdded(object sender, EntityAddedEventArgs e)
        {
            foreach (var update in e.Updates)
            {
                if (update.EntityType == EntityType.Lpr)
                {
                    AddParkingZone(update);
                }

                if (update.EntityType == EntityType.LprUnit)
                {
                    PreFetchEntity(EntityType.LprUnit, LprUnitValidFlagsToQuery, update.EntityGuid);
                }

                if (update.EntityType == EntityType.LprHotlistRule)
                {
                    PreFetchEntity(EntityType.LprHotlistRule, ParkingZoneRuleValidFlagsToQuery, update.EntityGuid);
                }
            }

            EvaluatePbpPermits(e);
        }

        /// <summary>
        /// The zone cache is updated first so that the permit evaluation and the state refresh that
        /// follow see ownership changes from the same batch.
        /// </summary>
        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            OnParkingZonesInvalidated(e);
            EvaluatePbpPermits(e);
            RefreshEntityStates(e, OwnedParkingZones);
            RefreshParkingRuleStates(e);
        }

        /// <summary>
        /// Hotlist rules are refreshed whether or not they belong to an owned zone; updates whose
        /// rule cannot be fetched are dropped.
        /// </summary>
        private void RefreshParkingRuleStates(EntityInvalidatedEventArgs e)
        {
            ICollection<IBOParkingDiagnostic> lprRules = new List<IBOParkingDiagnostic>();
            foreach (var update in e.Updates.Where(update => update.EntityType == EntityType.LprHotlistRule))
            {
                var lprRule = m_proxy.EntityManager.GetEntity<IBOParkingDiagnostic>(update.EntityGuid);
                if (lprRule != null)
                {
                    lprRules.Add(lprRule);
                }
            }

            RefreshEntityStates(e, lprRules);
        }

        /// <summary>
        /// Zones leave the cache before permits are re-derived, so permits that only removed zones
        /// referenced drop out of the published set.
        /// </summary>
        private void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            RemoveParkingZones(e);
            EvaluatePbpPermits(e);
        }

        /// <summary>
        /// An update whose zone cannot be fetched is skipped, so it neither adds nor removes a
        /// cache entry; removals of deleted zones go through RemoveParkingZones instead. Handlers
        /// run while the cache lock is held.
        /// </summary>
        private void OnParkingZonesInvalidated(EntityInvalidatedEventArgs e)
        {
            foreach (var update in e.Updates.Where(u => u.EntityType == EntityType.Lpr))
            {
                var boParkingZone = m_proxy.EntityManager.GetEntity<IBOParkingZone>(update.EntityGuid);
                if (boParkingZone == null)
                {
                    continue;
                }

                lock (m_parkingZonesCacheLock)
                {
                    if (m_parkingZonesCache.Contains(update.EntityGuid))
                    {
                        // Tests the same flag value used for unit prefetches; for a cached zone
                        // this comes before the ownership check, so one update can raise a
                        // running-state event and then a removal for the same zone.
                        if (update.IsFlagSet(LprUnitValidFlagsToQuery))
                        {
                            RaiseParkingEntityEvent(ParkingZoneRunningStateChanged, update.EntityGuid);
                        }

                        // Example: a cached zone whose LprManager now names another role is
                        // dropped and ParkingZoneRemoved is raised; an uncached zone that now
                        // names RoleId is added and ParkingZoneAdded is raised.
                        if (boParkingZone.LprManager != RoleId)
                        {
                            m_parkingZonesCache.Remove(update.EntityGuid);
                            RaiseParkingEntityEvent(ParkingZoneRemoved, update.EntityGuid);
                        }
                    }
                    else
                    {
                        if (boParkingZone.LprManager == RoleId)
                        {
                            m_parkingZonesCache.Add(update.EntityGuid);
                            RaiseParkingEntityEvent(ParkingZoneAdded, update.EntityGuid);
                        }
                    }
                }
            }
        }

        private void OnPbpPermitsChanged()
        {
            PbpPermitsChanged?.Invoke(this, new EventArgs());
        }

        public bool EntityExist(Guid entityGuid)
        {
            return m_proxy.EntityManager.EntityExist(entityGuid, true);
        }

        /// <summary>
        /// Blocks until the work item has run; each owned zone is stamped with its own
        /// DateTime.UtcNow reading, and the datastore is written once after the loop.
        /// </summary>
        public void ForceParkingZoneStates(RunningState runningState)
        {
            m_proxy.EntityManager.QueueAndWaitUpdateWorkItem(() =>
            {
                foreach (var parkingZone in OwnedParkingZones)
                {
                    m_logger.Debug?.Trace(
                        $"Forcing parking zone running state to {runningState} for {parkingZone.Name}");
                    parkingZone.SetRunningState(DateTime.UtcNow, runningState);
                }

                m_proxy.EntityManager.UpdateDS();
            });
        }

        public IBOLprHotlistRule GetHotlist(Guid hotlistGuid)
        {
            return m_proxy.EntityManager.GetEntity<IBOLprHotlistRule>(hotlistGuid);
        }

        public IBORole GetOwningRole()
        {
            return m_proxy.EntityManager.GetEntity<IBORole>(RoleId);
        }

        /// <summary>
        /// Returns null both when the Guid is not owned and when the entity manager cannot supply
        /// the entity.
        /// </summary>
        public IBOParkingZone GetOwnedParkingZone(Guid parkingZoneGuid)
        {
            lock (m_parkingZonesCacheLock)
            {
                if (m_parkingZonesCache.Contains(parkingZoneGuid))
                {
                    return m_proxy.EntityManager.GetEntity<IBOParkingZone>(parkingZoneGuid);
                }
            }

            return null;
        }

        public IBOParkingZoneRule GetParkingZoneRule(Guid parkingZoneRuleGuid)
        {
            return m_proxy.EntityManager.GetEntity<IBOParkingZoneRule>(parkingZoneRuleGuid);
        }

        /// <summary>
        /// Gathers, across owned zones, the permit of each rule that can be fetched, has
        /// pay-by-plate sync enabled, and names a non-empty permit that exists; Distinct collapses
        /// permits shared by several rules or zones.
        /// </summary>
        public IEnumerable<Guid> GetPbPPermits()
        {
            var pbpPermits = new List<Guid>();
            foreach (var parkingZone in OwnedParkingZones)
            {
                pbpPermits.AddRange(parkingZone.ParkingZoneRules.Select(parkingZoneRule => GetParkingZoneRule(parkingZoneRule))
                    .Where(rule => rule != null && rule.PayByPlateSyncSupport && rule.Permit != Guid.Empty && EntityExist(rule.Permit))
                    .Select(rule => rule.Permit));
            }

            return pbpPermits.Distinct();
        }

        /// <summary>
        /// Returns without logging when the zone is not owned, when no system configuration is
        /// available, or when auditing is disabled for this activity type; nothing is sent if no
        /// trail info is built.
        /// </summary>
        public void LogParkingZoneActivityTrail(Guid parkingZone, Guid initiatorId, ActivityType activityType, int descriptionResourceId)
        {
            if (GetOwnedParkingZone(parkingZone) == null)
            {
                return;
            }

            var systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration == null || !systemConfiguration.IsEnabledAuditLog(activityType))
            {
                return;
            }

            var descriptionHelper = m_proxy.EventManager.BuildDescriptionHelper(resourceId: descriptionResourceId);
            var activityTrailInfo = ActionsHelper.BuildActivityTrailInfo(m_proxy, activityType,
                initiatorId, parkingZone, descriptionHelper);

            if (activityTrailInfo != null)
            {
                var action = ActionsHelper.CreateActionInsertActivityTrails(m_proxy, activityTrailInfo);
                m_proxy.EventManager.SendAction(action);
            }
        }

        /// <summary>
        /// The work item is queued without waiting, so this returns before the datastore write; a
        /// failed write is only logged, with "N.A." when no error object comes back.
        /// </summary>
        public void RaiseOccupancyNotification(Guid parkingZoneId, int vehicles, int violations, int enforcedVehicles, DateTime updateTimestamp)
        {
            var parkingZone = GetOwnedParkingZone(parkingZoneId);
            if (parkingZone == null)
            {
                return;
            }

            m_logger.Info?.Trace(
                $"Updating {parkingZone.Name}. Vehicles: {vehicles} Violations: {violations} Enforced: {enforcedVehicles}");
            m_proxy.EntityManager.QueueUpdateWorkItem(() =>
            {
                parkingZone.SendOccupancyNotification(vehicles, violations, enforcedVehicles, updateTimestamp);
                if (!m_proxy.EntityManager.UpdateDS(out var error))
                {
                    m_logger.Error?.Trace($"Error updating occupancy for {parkingZone.Name}. Error type {error?.ErrorType.ToString() ?? "N.A."}");
                }
            });
        }

        public void RaiseParkingZoneEvent(ParkingZoneEvent parkingZoneEvent)
        {
            Guard.ArgumentNotNull(parkingZoneEvent, nameof(parkingZoneEvent));
            m_proxy.EventManager.SendRoutable(parkingZoneEvent);
        }

        /// <summary>
        /// The zone is prefetched before lookup so its data is requested with the zone flags. The
        /// Contains check keeps a repeated insert from adding a duplicate Guid or raising a second
        /// event, and the event is raised after the lock is released.
        /// </summary>
        private void AddParkingZone(EventInsertData update)
        {
            PreFetchEntity(EntityType.Lpr, ParkingZoneValidFlagsToQuery, update.EntityGuid);

            var parkingZone = m_proxy.EntityManager.GetEntity<IBOParkingZone>(update.EntityGuid);
            if (parkingZone != null && parkingZone.LprManager == RoleId)
            {
                var raiseEvent = false;
                lock (m_parkingZonesCacheLock)
                {
                    if (!m_parkingZonesCache.Contains(update.EntityGuid))
                    {
                        raiseEvent = true;
                        m_parkingZonesCache.Add(update.EntityGuid);
                    }
                }

                if (raiseEvent)
                {
                    RaiseParkingEntityEvent(ParkingZoneAdded, update.EntityGuid);
                }
            }
        }

        /// <summary>
        /// Batches that touch neither zones nor hotlist rules cannot change the permit set and are
        /// ignored. The set differences run both ways because order is irrelevant: an old {A, B}
        /// and a new {B, A} raise nothing, while a new {A} leaves B in old-minus-new and triggers
        /// replacement and the event.
        /// </summary>
        private void EvaluatePbpPermits(UpdateEventArgs e)
        {
            if (!e.Updates.Any(u => u.EntityType == EntityType.Lpr || u.EntityType == EntityType.LprHotlistRule))
            {
                return;
            }

            var permits = GetPbPPermits().ToList();
            lock (m_pbpPermitsCacheLock)
            {
                if (permits.Except(m_pbpPermitsCache).Any() || m_pbpPermitsCache.Except(permits).Any())
                {
                    m_pbpPermitsCache = permits;
                    OnPbpPermitsChanged();
                }
            }
        }

        /// <summary>
        /// Prefetching comes before any lookup, the permit snapshot is taken after the zone cache
        /// because GetPbPPermits reads OwnedParkingZones, and subscribing is last so no handler
        /// runs against a half-built cache.
        /// </summary>
        private void Initialize()
        {
            PreFetchParkingEntities();
            InitializeParkingZoneCache();
            lock (m_pbpPermitsCacheLock)
            {
                m_pbpPermitsCache = GetPbPPermits().ToList();
            }

            RefreshEntityStates();
            SubscribeProxy();
        }

        private void InitializeParkingZoneCache()
        {
            // Unlike AddParkingZone, startup fills the cache without a Contains check or any
            // event.
            var lots = m_proxy.EntityManager.GetEntityList(EntityType.Lpr);
            foreach (var lot in lots)
            {
                var plate = m_proxy.EntityManager.GetEntity<IBOParkingZone>(lot);
                if (plate != null && plate.LprManager == RoleId)
                {
                    lock (m_parkingZonesCacheLock)
                    {
                        m_parkingZonesCache.Add(lot);
                    }
                }
            }
        }

        /// <summary>
        /// Two round trips: a type query yields every Guid of that type, then a single Guid query
        /// requests each of them with the given flags.
        /// </summary>
        private void PreFetchEntities(EntityType entityType, ValidFlags validFlags)
        {
            var query = new EntityTypeQuery();
            query.QueryTypeData.Add(new EntityTypeQueryData(entityType));
            var result = m_proxy.EntityManager.ExecuteEntityQuery(query);

            var guidQuery = new EntityGuidQuery();
            foreach (var guid in result.Results)
            {
                guidQuery.AddQuery(guid, entityType, validFlags);
            }

            m_proxy.EntityManager.ExecuteEntityQuery(guidQuery);
        }

        private void PreFetchEntity(EntityType entityType, ValidFlags validFlags, Guid entityId)
        {
            var guidQuery = new EntityGuidQuery();
            guidQuery.AddQuery(entityId, entityType, validFlags);
            m_proxy.EntityManager.ExecuteEntityQuery(guidQuery);
        }

        private void PreFetchParkingEntities()
        {
            PreFetchEntity(EntityType.Role, LprRoleValidFlagsToQuery, RoleId);
            PreFetchEntities(EntityType.Lpr, ParkingZoneValidFlagsToQuery);
            PreFetchEntities(EntityType.LprHotlistRule, ParkingZoneRuleValidFlagsToQuery);
            PreFetchEntities(EntityType.LprUnit, LprUnitValidFlagsToQuery);
        }

        private void RaiseParkingEntityEvent(EventHandler<ParkingEntityUpdatedEventArgs> eventHandler, Guid parkingEntityGuid)
        {
            eventHandler?.Invoke(this, new ParkingEntityUpdatedEventArgs(parkingEntityGuid));
        }

        /// <summary>
        /// Blocks until done and refreshes every hotlist rule in the entity list, not only rules of
        /// owned zones, followed by one datastore write for all changes.
        /// </summary>
        public void RefreshEntityStates()
        {
            m_proxy.EntityManager.QueueAndWaitUpdateWorkItem(() =>
            {
                foreach (var parkingZone in OwnedParkingZones)
                {
                    m_logger.Debug?.Trace(
                        $"Refresh of parking zone {parkingZone.Name} running state");
                    parkingZone.RefreshState();
                }

                var lprRuleGuids = m_proxy.EntityManager.GetEntityList(EntityType.LprHotlistRule);
                foreach (var lprRuleGuid in lprRuleGuids)
                {
                    var lprRule = m_proxy.EntityManager.GetEntity<IBOParkingDiagnostic>(lprRuleGuid);
                    lprRule?.RefreshState();
                }
                m_proxy.EntityManager.UpdateDS();
            });
        }

        /// <summary>
        /// The filter is materialised before queuing, so the work item acts on a fixed set even if
        /// later events change ownership. Nothing is queued when no entity needs an update, and the
        /// call does not wait for the refresh.
        /// </summary>
        private void RefreshEntityStates(EntityInvalidatedEventArgs e, IEnumerable<IBOParkingDiagnostic> entitiesToCheck)
        {
            var entitiesToUpdate = entitiesToCheck.Where(entity => entity.RequiresRunningStateUpdate(e.Updates)).ToList();

            if (entitiesToUpdate.Any())
            {
                m_proxy.EntityManager.QueueUpdateWorkItem(() =>
                {
                    foreach (var entity in entitiesToUpdate)
                    {
                        m_logger.Debug?.Trace(
                            $"Refreshing {entity.Type} {entity.Name} running state for entity event");
                        entity.RefreshState();
                    }

                    m_proxy.EntityManager.UpdateDS();
                });
            }
        }

        /// <summary>
        /// Guids not in the cache are ignored, so removals of zones owned by other roles raise
        /// nothing. Handlers run while the cache lock is held.
        /// </summary>
        private void RemoveParkingZones(EntityRemovedEventArgs e)
        {
            foreach (var update in e.Updates.Where(u => u.EntityType == EntityType.Lpr))
            {
                lock (m_parkingZonesCacheLock)
                {
                    if (m_parkingZonesCache.Contains(update.EntityGuid))
                    {
                        m_parkingZonesCache.Remove(update.EntityGuid);
                        RaiseParkingEntityEvent(ParkingZoneRemoved, update.EntityGuid);
                    }
                }
            }
        }

        /// <summary>
        /// UnsubscribeProxy must detach exactly these three handlers, so the two lists have to stay
        /// in step.
        /// </summary>
        private void SubscribeProxy()
        {
            m_proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            m_proxy.EntityManager.EntityAdded += OnEntityAdded;
            m_proxy.EntityManager.EntityRemoved += OnEntityRemoved;
        }
        private void UnsubscribeProxy()
        {
            m_proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            m_proxy.EntityManager.EntityAdded -= OnEntityAdded;
            m_proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
        }
    }
}
