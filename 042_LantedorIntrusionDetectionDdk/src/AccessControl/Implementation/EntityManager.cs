/*
 * Gives typed access to access-control entities (credentials, cardholders, cardholder groups,
 * users and user groups) held by a datastore proxy, along with their creation, deletion and
 * update. Four static dictionaries, filled once by the static constructor, map each entity
 * interface type to a lambda that creates, fetches, removes or pre-queries the proxy's payload
 * object and wraps it in the matching class. Most public methods first call EnsureConnected, then
 * look up the lambda for the requested type; lookups by guid run a proxy query or prefetch first
 * and then hand each resulting guid to a retriever. The constructor subscribes to the proxy's
 * entity and logon events, re-raises entity changes as filtered events of its own, and keeps
 * CurrentUser in step with logon state under a lock. Dispose removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Routables.Events;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>
    /// Per-instance state is only the proxy, the role guid, the current user, the logger and the
    /// disposed flag. All per-type logic sits in static dictionaries that every instance shares,
    /// and each lambda receives the calling instance as a parameter.
    /// </summary>
    internal class EntityManager : IEntityManager, IEntityManagerClientContext, IDisposable
    {
        #region Enumerations

        public delegate void VoidDelegate();

        #endregion 

        #region Constants

        /// <summary>
        /// The ValidFlags set that GetEntities passes to PrefetchAsync. Changing it changes what
        /// every asynchronous retrieval asks the proxy to prefetch.
        /// </summary>
        private const ValidFlags DefaultFlags =
            ValidFlags.DateTime | ValidFlags.String | ValidFlags.SecurityDescriptor |
            ValidFlags.ExternalOwnershipInfo;

        #endregion 

        #region Instance Fields

        private readonly Logger m_logger;

        #endregion 

        #region Constructors

        /// <summary>
        /// Runs once, before the type is first used, so all four dictionaries are filled before any
        /// instance method reads them. Dictionary.Add throws on a duplicate key, so each Populate
        /// method must run only once, and this constructor guarantees that.
        /// </summary>
        static EntityManager()
        {
            PopulateRetriever();
            PopulateCacher();
            PopulateCreator();
            PopulateDeleter();
        }

        /// <summary>
        /// Uses Guid.Empty as the role, so ProcessPartitions and ProcessOwnership receive an empty
        /// role guid for entities handled by such an instance.
        /// </summary>
        internal EntityManager(IDatastoreProxy proxy) : this(proxy, Guid.Empty)
        {
        }

        /// <summary>
        /// The constructor and the three logon handlers each assign CurrentUser inside this lock,
        /// so those assignments never interleave.
        /// </summary>
        private readonly object m_currentUserLock = new object();
        /// <summary>
        /// The handlers are subscribed before IsLoggedOn is checked. A logon that completes after
        /// subscription therefore reaches OnProxyLoggedOn, and a session that is already open is
        /// handled by the block below.
        /// </summary>
        internal EntityManager(IDatastoreProxy proxy, Guid roleGuid)
        {
            RoleGuid = roleGuid;
            Proxy = proxy;
            m_logger = Logger.CreateInstanceLogger(this);

            Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            Proxy.EntityManager.EntityAdded += OnEntityAdded;

            Proxy.LoggedOn += OnProxyLoggedOn;
            Proxy.LoggedOff += OnProxyLoggedOff;
            Proxy.LogonFailed += OnProxyLoggonFailed;

            //Initialize some fields
            lock (m_currentUserLock)
            {
                // When the proxy is already logged on, the user is loaded here from the proxy
                // cache by CurrentUserGuid. Otherwise CurrentUser stays null until OnProxyLoggedOn
                // sets it.
                if (proxy.IsLoggedOn)
                {
                    TBOUser user = Proxy.EntityManager.GetEntity<TBOUser>(Proxy.CurrentUserGuid);
                    CurrentUser = new User(user, this);
                }
            }
        }

        #endregion 

        #region Properties

        /// <summary>
        /// Null before the first logon and after a logoff or a failed logon. It is assigned only
        /// inside m_currentUserLock.
        /// </summary>
        public IUser CurrentUser { get; private set; }


        public bool IsProxyThread => Proxy.EntityManager.IsProxyThread();

        /// <summary>
        /// Read at call time by ProcessPartitions and ProcessOwnership. Changing it affects
        /// entities processed afterwards, not ones already created.
        /// </summary>
        public Guid RoleGuid { get; set; }


        public object SynchRoot => Proxy.EntityManager.SyncRoot;

        internal IDatastoreProxy Proxy { get; private set; }

        #endregion 

        #region Events

        /// <summary>
        /// Raised by OnEntityAdded only when at least one non-System entry remains after filtering,
        /// and carries only those entries.
        /// </summary>
        public event EventHandler<AddedEventArgs> EntityAdded;

        /// <summary>
        /// Raised by OnEntityInvalidated on the same terms as EntityAdded: System entries are
        /// dropped, and the event is skipped when nothing remains.
        /// </summary>
        public event EventHandler<InvalidatedEventArgs> EntityInvalidated;

        /// <summary>
        /// Raised by OnEntityRemoved on the same terms as EntityAdded.
        /// </summary>
        public event EventHandler<RemovedEventArgs> EntityRemoved;

        /// <summary>
        /// Raised after CurrentUser has been set to null, so handlers already see the logged-off
        /// state.
        /// </summary>
        public event EventHandler<System.EventArgs> LoggedOff;

        #endregion 

        #region Fields

        /// <summary>
        /// Keyed by entity interface type. Each function runs a proxy query and returns the
        /// matching guids; an empty or null guid list means every entity of that type.
        /// </summary>
        private static readonly Dictionary<Type, Func<EntityManager, IEnumerable<Guid>, IEnumerable<Guid>>> s_cacher =
            new Dictionary<Type, Func<EntityManager, IEnumerable<Guid>, IEnumerable<Guid>>>();

        /// <summary>
        /// Keyed by entity interface type. Each function creates a proxy payload with the given
        /// name, applies defaults and partitions, and returns the wrapper.
        /// </summary>
        private static readonly Dictionary<Type, Func<string, EntityManager, IEntity>> s_creator =
            new Dictionary<Type, Func<string, EntityManager, IEntity>>();

        /// <summary>
        /// Keyed by type. Each function removes the entity with the given guid through the proxy
        /// and returns the proxy's boolean result.
        /// </summary>
        private static readonly Dictionary<Type, Func<Guid, EntityManager, bool>> s_deleter =
            new Dictionary<Type, Func<Guid, EntityManager, bool>>();

        /// <summary>
        /// Keyed by entity interface type. Each function reads the payload from the proxy cache by
        /// guid and wraps it, or returns null when the proxy has no such entity.
        /// </summary>
        private static readonly Dictionary<Type, Func<Guid, EntityManager, IEntity>> s_retriever =
            new Dictionary<Type, Func<Guid, EntityManager, IEntity>>();

        #endregion

        #region General access

        /// <summary>
        /// Uses the standard dispose pattern. The m_disposed flag checked in Dispose(bool) makes a
        /// second call do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion 

        #region Implementation of IProxyClient

        /// <summary>
        /// Pairs with EndUpdate. EndUpdate does not call EnsureConnected; it only wraps the proxy's
        /// result in an EntityUpdateResult.
        /// </summary>
        public IAsyncResult BeginUpdate(AsyncCallback callback, object state)
        {
            EnsureConnected();
            return Proxy.EntityManager.BeginUpdateDS(callback, state);
        }

        /// <summary>
        /// The lookup is by typeof(T), so T must be exactly one of the five registered interfaces;
        /// a concrete class such as Credential has no entry and throws. For example,
        /// CreateEntity&lt;ICardholder&gt;("Lobby") yields a cardholder named "Lobby" with an
        /// activation date of UTC now and access disabled.
        /// </summary>
        public T CreateEntity<T>(string name) where T : IEntity
        {
            EnsureConnected();
            Type type = typeof(T);
            Func<string, EntityManager, IEntity> creationMethod;
            if (!s_creator.TryGetValue(type, out creationMethod))
            {
                var message =
                    $"Cannot create new entity of type \"{type}\".  The logic to create this entity was not found";
                m_logger.TraceError(message);
                throw new InvalidOperationException(message);
            }
            return (T)creationMethod(name, this);
        }

        /// <summary>
        /// A null entity returns false before any lookup. Otherwise the deleter is found by the
        /// entity's Type property, and when no entry matches, the error is logged and an
        /// InvalidOperationException is thrown.
        /// </summary>
        public bool DeleteEntity(IEntity entity)
        {
            EnsureConnected();
            if (entity == null)
            {
                return false;
            }
            Type entityType = entity.Type;
            Func<Guid, EntityManager, bool> deleterMethod;
            if (!s_deleter.TryGetValue(entityType, out deleterMethod))
            {
                var message =
                    $"Cannot delete entity of type \"{entityType}\".  The logic to delete entity \"{entity.EntityGuid}\" of this type was not found.";
                m_logger.TraceError(message);
                throw new InvalidOperationException(message);
            }
            return deleterMethod(entity.EntityGuid, this);
        }

        public Task<SystemError> DoUpdateAsync(Action updateAction)
        {
            EnsureConnected();
            return Proxy.EntityManager.DoUpdateAsync(updateAction);
        }

        public Task DoWorkItemAsync(Action workItem)
        {
            EnsureConnected();
            return Proxy.EntityManager.DoWorkItemAsync(workItem);
        }

        /// <summary>
        /// No connection check is made here, unlike BeginUpdate.
        /// </summary>
        public IEntityUpdateResult EndUpdate(IAsyncResult asyncResult)
        {
            return new EntityUpdateResult(Proxy.EntityManager.EndUpdateDS(asyncResult));
        }

        /// <summary>
        /// The picture is passed by ref to the proxy. Only this method's local copy of the
        /// reference can be replaced; the caller's variable is not.
        /// </summary>
        public void SetCardholderPicture(Cardholder cardholder, Image picture)
        {
            EnsureConnected();
            Proxy.FileCacheManager.SetCardholderPicture(cardholder.EntityGuid, ref picture);
        }

        public ImageSource GetIcon(Guid entityGuid)
        {
            EnsureConnected();
            return EntityImage.GetSmallImage(Proxy, entityGuid);
        }

        /// <summary>
        /// The caller's action is captured in an anonymous delegate handed to the proxy. It runs
        /// only when the proxy invokes that delegate, not as part of this call's check.
        /// </summary>
        public void QueueUpdateWorkItem(Action action)
        {
            EnsureConnected();
            Proxy.EntityManager.QueueUpdateWorkItem(
                delegate
                {
                    action();
                });
        }

        /// <summary>
        /// The public enum is converted to the internal EntityType, every guid of that type is
        /// queried asynchronously, and the result is chained into GetEntities. Unwrap flattens the
        /// nested task. If the query faults, reading t.Result throws inside the continuation, so
        /// the returned task faults as well.
        /// </summary>
        public Task<IList<T>> RetrieveEntities<T>(AccessControlEntityType type) where T : class, IEntity
        {
            EnsureConnected();
            EntityType globalType = (EntityType)EnumerationConverter.ConvertToInternal(type);
            return QueryAllByType(globalType).ContinueWith(t => GetEntities<T>(t.Result)).Unwrap();
        }

        /// <summary>
        /// A null sequence makes GetEntities throw ArgumentNullException straight from this call,
        /// not as a faulted task, because GetEntities is not an async method.
        /// </summary>
        public Task<IList<T>> RetrieveEntities<T>(IEnumerable<Guid> entities) where T : IEntity
        {
            EnsureConnected();
            return GetEntities<T>(entities);
        }

        /// <summary>
        /// Each recognised enum value adds its matching internal type to one page query. Values not
        /// listed in the switch add nothing. Every returned guid is then converted by
        /// PerformQueryAndConvert.
        /// </summary>
        public List<IEntity> RetrieveEntity(IEnumerable<AccessControlEntityType> accessControlEntityTypes)
        {
            EntityPageQuery pageQuery = new EntityPageQuery();
            foreach (AccessControlEntityType entityType in accessControlEntityTypes)
            {
                switch (entityType)
                {
                        case AccessControlEntityType.Cardholder:
                            pageQuery.EntityTypes.Add(EntityType.Cardholder, Array.Empty<byte>());
                            break;

                        case AccessControlEntityType.CardholderGroup:
                            pageQuery.EntityTypes.Add(EntityType.CardholderGroup, Array.Empty<byte>());
                            break;

                        case AccessControlEntityType.Credential:
                            pageQuery.EntityTypes.Add(EntityType.Credential, Array.Empty<byte>());
                            break;

                        case AccessControlEntityType.User:
                            pageQuery.EntityTypes.Add(EntityType.User, Array.Empty<byte>());
                            break;

                        case AccessControlEntityType.UserGroup:
                            pageQuery.EntityTypes.Add(EntityType.Usergroup, Array.Empty<byte>());
                            break;
                }
            }

            return PerformQueryAndConvert(pageQuery);
        }

        /// <summary>
        /// A null argument is asserted, then rejected. The returned list follows the query's result
        /// order, and guids whose entity is missing or has an unsupported type are left out.
        /// </summary>
        public List<IEntity> RetrieveEntity(IEnumerable<Guid> entityGuids)
        {
            EnsureConnected();
            if (entityGuids == null)
            {
                m_logger.Assert(false, "entityGuids is null");
                throw new ArgumentNullException(nameof(entityGuids));
            }
            EntityPageQuery pageQuery = new EntityPageQuery();
            pageQuery.EntityGuids.AddRange(entityGuids);
            return PerformQueryAndConvert(pageQuery);
        }

        /// <summary>
        /// Passes an empty list with getAll set to true, so the cacher receives no guids and
        /// queries every entity of type T.
        /// </summary>
        public List<T> RetrieveEntity<T>() where T : IEntity
        {
            EnsureConnected();
            return InternalRetrieveEntity<T>(new List<Guid>(), true);
        }

        /// <summary>
        /// No query or prefetch runs first. The retriever reads straight from the proxy cache by
        /// guid, so a guid the proxy does not hold yields null.
        /// </summary>
        public T RetrieveEntity<T>(Guid entityGuid) where T : IEntity
        {
            EnsureConnected();
            Type type = typeof(T);
            if (!s_retriever.ContainsKey(type))
            {
                var message = $"Cannot create an entity of type = {type}.  The creation logic was not found.";
                m_logger.TraceError(message);
                throw new InvalidOperationException(message);
            }
            return (T)s_retriever[type](entityGuid, this);
        }

        /// <summary>
        /// A null sequence returns an empty list, and so does an empty one, inside
        /// InternalRetrieveEntity, without a network query.
        /// </summary>
        public List<T> RetrieveEntity<T>(IEnumerable<Guid> entities) where T : IEntity
        {
            EnsureConnected();
            if (entities == null)
            {
                return new List<T>();
            }
            return InternalRetrieveEntity<T>(entities, false);
        }

        /// <summary>
        /// Runs a synchronous datastore update. On failure, the exception carried in the
        /// SystemError's Origin is rethrown when present; otherwise false is returned to the
        /// caller.
        /// </summary>
        public bool Update()
        {
            EnsureConnected();
            SystemError systemError;
            bool result = Proxy.EntityManager.UpdateDS(out systemError);
            if (!result && systemError != null && systemError.Origin != null)
            {
                throw systemError.Origin;
            }
            return result;
        }

        #endregion 

        #region Events

        /// <summary>
        /// Called by every creator after the name is set and before the wrapper is built, so the
        /// new payload is synced against the current RoleGuid.
        /// </summary>
        private static void ProcessPartitions(TBOEntity payload, EntityManager em)
        {
            PartitionHelper.SyncPartition(em.Proxy, em.RoleGuid, payload.EntityGuid);
        }

        #endregion 

        #region Population of the dictionaries

        /// <summary>
        /// Populates the dictionary that associates the type of an entity with the logic to pre-cache
        /// a list of such these entities.  The list of entities might not be provided by the caller.
        /// </summary>
        private static void PopulateCacher()
        {
            //Card
            s_cacher.Add(
                typeof(ICredential),
                (em, entities) => PreCacheProxy(entities, EntityType.Credential, em));

            //Cardholder
            s_cacher.Add(
                typeof(ICardholder),
                (em, entities) => PreCacheProxy(entities, EntityType.Cardholder, em));

            //CardholderGroup
            s_cacher.Add(
                typeof(ICardholderGroup),
                (em, entities) => PreCacheProxy(entities, EntityType.CardholderGroup, em));

            //User
            s_cacher.Add(
                typeof(IUser),
                (em, entities) => PreCacheProxy(entities, EntityType.User, em));

            //UserGroup
            s_cacher.Add(
                typeof(IUserGroup),
                (em, entities) => PreCacheProxy(entities, EntityType.Usergroup, em));
        }

        /// <summary>
        /// Called first by most public methods. It throws InvalidOperationException while the proxy
        /// is not logged on, so those methods never reach the proxy in that state.
        /// </summary>
        private void EnsureConnected()
        {
            if (!Proxy.IsLoggedOn)
            {
                throw new InvalidOperationException("The proxy is not logged on.");
            }
        }

        /// <summary>
        /// Populates the dictionary that associates the type of an entity with the logic to create it.
        /// </summary>
        private static void PopulateCreator()
        {
            //Credential
            s_creator.Add(
                typeof(ICredential),
                (name, em) =>
                {
                    // A new credential gets an activation date of UTC now and starts with access
                    // disabled; enabling it is left to the caller. The cardholder creator below
                    // uses the same defaults.
                    TBOCredential payload = em.Proxy.EntityManager.CreateEntity<TBOCredential>(EntityType.Credential);
                    payload.Name = name;
                    payload.ActivationDate = DateTime.UtcNow;
                    payload.AccessStatus = AccessStatus.Disabled;

                    ProcessPartitions(payload, em);
                    return new Credential(payload, em);
                });

            //Cardholder
            s_creator.Add(
                typeof(ICardholder),
                (name, em) =>
                {
                    TBOCardholder payload = em.Proxy.EntityManager.CreateEntity<TBOCardholder>(EntityType.Cardholder);
                    payload.Name = name;
                    payload.ActivationDate = DateTime.UtcNow;
                    payload.AccessStatus = AccessStatus.Disabled;

                    ProcessPartitions(payload, em);
                    return new Cardholder(payload, em);
                });

            //CardholderGroup
            s_creator.Add(
                typeof(ICardholderGroup),
                (name, em) =>
                {
                    // Group and user creators set only the name before partition processing, with
                    // no activation date or access status.
                    TBOCardholderGroup payload = em.Proxy.EntityManager.CreateEntity<TBOCardholderGroup>(EntityType.CardholderGroup);
                    payload.Name = name;

                    ProcessPartitions(payload, em);
                    return new CardholderGroup(payload, em);
                });

            //User
            s_creator.Add(
                typeof(IUser),
                (name, em) =>
                {
                    TBOUser payload = em.Proxy.EntityManager.CreateEntity<TBOUser>(EntityType.User);
                    payload.Name = name;

                    ProcessPartitions(payload, em);
                    return new User(payload, em);
                });

            //UserGroup
            s_creator.Add(
                typeof(IUserGroup),
                (name, em) =>
                {
                    TBOUsergroup payload = em.Proxy.EntityManager.CreateEntity<TBOUsergroup>(EntityType.Usergroup);
                    payload.Name = name;

                    ProcessPartitions(payload, em);
                    return new UserGroup(payload, em);
                });
        }

        /// <summary>
        /// Populates the dictionary that associates the type of an entity with the delete proxy functions.
        /// </summary>
        private static void PopulateDeleter()
        {
            //Credential
            s_deleter.Add(
                typeof(ICredential),
                (guid, em) => em.Proxy.EntityManager.RemoveEntity(guid));

            //CardholderGroup
            s_deleter.Add(
                typeof(ICardholderGroup),
                (guid, em) => em.Proxy.EntityManager.RemoveEntity(guid));

            //User
            s_deleter.Add(
                typeof(IUser),
                (guid, em) => em.Proxy.EntityManager.RemoveEntity(guid));

            //UserGroup
            s_deleter.Add(
                typeof(IUserGroup),
                (guid, em) => em.Proxy.EntityManager.RemoveEntity(guid));

            //Cardholder
            s_deleter.Add(
                typeof(ICardholder),
                (guid, em) => em.Proxy.EntityManager.RemoveEntity(guid));
        }

        /// <summary>
        /// Populate the dictionary that associates the type of an entity with the logic to retrieve it from the proxy.
        /// </summary>
        private static void PopulateRetriever()
        {
            //Credential
            s_retriever.Add(
                typeof(ICredential),
                (guid, em) =>
                {
                    // Each retriever returns null when the proxy cache lacks the guid, so callers
                    // that collect retriever results can receive null items.
                    TBOCredential entity = em.Proxy.EntityManager.GetEntity<TBOCredential>(guid);
                    return entity != null ? new Credential(entity, em) : null;
                });

            //Cardholder
            s_retriever.Add(
                typeof(ICardholder),
                (guid, em) =>
                {
                    TBOCardholder entity = em.Proxy.EntityManager.GetEntity<TBOCardholder>(guid);
                    return entity != null ? new Cardholder(entity, em) : null;
                });

            //CardholderGroup
            s_retriever.Add(
                typeof(ICardholderGroup),
                (guid, em) =>
                {
                    TBOCardholderGroup entity = em.Proxy.EntityManager.GetEntity<TBOCardholderGroup>(guid);
                    return entity != null ? new CardholderGroup(entity, em) : null;
                });

            //User
            s_retriever.Add(
                typeof(IUser),
                (guid, em) =>
                {
                    var entity = em.Proxy.EntityManager.GetEntity<TBOUser>(guid);
                    return entity != null ? new User(entity, em) : null;
                });

            //UserGroup
            s_retriever.Add(
                typeof(IUserGroup),
                (guid, em) =>
                {
                    var entity = em.Proxy.EntityManager.GetEntity<TBOUsergroup>(guid);
                    return entity != null ? new UserGroup(entity, em) : null;
                });
        }

        #endregion 

        #region Precache

        /// <summary>
        /// Builds one of two queries. With no guids, an EntityTypeQuery asks for every entity of
        /// entityType. With guids {a, b}, a page query limits the search to those guids and that
        /// type. The query runs synchronously, and its result guids feed the retrievers in
        /// InternalRetrieveEntity.
        /// </summary>
        private static IEnumerable<Guid> PreCacheProxy(IEnumerable<Guid> entities, EntityType entityType, EntityManager em)
        {
            EntityQuery query;

            if (entities == null || !entities.Any())
            {
                query = new EntityTypeQuery
                {
                    QueryTypeData =
                    {
                        new EntityTypeQueryData(entityType)
                    }
                };
            }
            else
            {
                var pageQuery = new EntityPageQuery();
                pageQuery.EntityGuids.AddRange(entities);
                pageQuery.EntityTypes.Add(entityType, Array.Empty<byte>());
                query = pageQuery;
            }

            var queryResult = em.Proxy.EntityManager.ExecuteEntityQuery(query);

            return queryResult.Results;
        }

        #endregion 

        #region Process Event

        /// <summary>
        /// Adds an ownership record to the payload built from the current RoleGuid, the external
        /// system type and the proxy's application guid.
        /// </summary>
        private static void ProcessOwnership(TBOEntity payload, EntityManager em)
        {
            payload.AddOwner(
                new EntityOwnershipInfo(em.RoleGuid, ExternalSystemType.SynergisSoftware, em.Proxy.ApplicationGuid));
        }

        #endregion 

        #region Entities

        /// <summary>
        /// A null argument throws. The sequence is materialised once with ToList, so it is
        /// enumerated a single time. An empty list returns an already completed task without
        /// calling the proxy. Otherwise every guid is prefetched, then each is mapped through
        /// GetEntity; nulls and entities that are not T are dropped. For example, a cardholder guid
        /// and a user guid with T = ICardholder give a one-item list.
        /// </summary>
        private Task<IList<T>> GetEntities<T>(IEnumerable<Guid> entityGuids) where T : IEntity
        {
            if (entityGuids == null)
            {
                throw new ArgumentNullException(nameof(entityGuids));
            }

            var guids = entityGuids.ToList();
            if (guids.Count == 0)
            {
                return ((IList<T>)new List<T>()).TaskFromResult();
            }

            return Proxy.EntityManager.PrefetchAsync(guids, DefaultFlags)
                .ContinueWithEx<IList<T>>(
                    t =>
                    {
                        return guids.Select(GetEntity).Where(a => a != null).OfType<T>().ToList();
                    });
        }

        /// <summary>
        /// Reads the base payload only to learn its type, then lets the typed retriever read it
        /// again and wrap it. Returns null when the guid is unknown or the type has no retriever.
        /// </summary>
        private IEntity GetEntity(Guid entityId)
        {
            TBOEntity entity = Proxy.EntityManager.GetEntity<TBOEntity>(entityId);
            if (entity == null)
            {
                m_logger.TraceWarning("Cannot find entity with guid = " + entityId);
                return null;
            }
            Func<Guid, EntityManager, IEntity> retriever = GetRetriever(entity.Type);
            return retriever?.Invoke(entityId, this);
        }

        /// <summary>
        /// Maps an internal EntityType onto the interface key used by s_retriever. Types outside
        /// the five handled cases leave the retriever null and log a warning.
        /// </summary>
        private Func<Guid, EntityManager, IEntity> GetRetriever(EntityType type)
        {
            Func<Guid, EntityManager, IEntity> retriever = null;
            switch (type)
            {
                case EntityType.Cardholder:
                    s_retriever.TryGetValue(typeof(ICardholder), out retriever);
                    break;

                case EntityType.CardholderGroup:
                    s_retriever.TryGetValue(typeof(ICardholderGroup), out retriever);
                    break;

                case EntityType.Credential:
                    s_retriever.TryGetValue(typeof(ICredential), out retriever);
                    break;

                case EntityType.User:
                    s_retriever.TryGetValue(typeof(IUser), out retriever);
                    break;

                case EntityType.Usergroup:
                    s_retriever.TryGetValue(typeof(IUserGroup), out retriever);
                    break;
            }

            if (retriever == null)
            {
                m_logger.TraceWarning("Cannot find retriever logic for type = {0}", (object)type);
            }

            return retriever;
        }

        /// <summary>
        /// Internal implementation of the RetrieveEntity methods
        /// </summary>
        /// <param name="entities">List of entities to retrieve</param>
        /// <param name="getAll">True to retrieve all entities of a specific type, false to retrieve the ones in
        /// the passed lists of entities
        /// </param>
        private List<T> InternalRetrieveEntity<T>(IEnumerable<Guid> entities, bool getAll) where T : IEntity
        {
            // When getAll is true, the empty check is skipped on purpose, because an empty list is
            // what makes the cacher query every entity of the type.
            if (!getAll)
            {
                //No entity to retrieve, we abort to prevent a network call
                if (!entities.Any())
                {
                    return new List<T>();
                }
            }

            // Both dictionaries must hold typeof(T); otherwise an InvalidOperationException is
            // thrown before any query is sent.
            Type entityType = typeof(T);
            Func<EntityManager, IEnumerable<Guid>, IEnumerable<Guid>> cacher;
            if (!s_cacher.TryGetValue(entityType, out cacher))
            {
                string message =
                    $"Cannot populate proxy cache with entities.  Cache creation was not found for type = {entityType}.";
                m_logger.TraceError(message);
                throw new InvalidOperationException(message);
            }

            Func<Guid, EntityManager, IEntity> retriever;
            if (!s_retriever.TryGetValue(entityType, out retriever))
            {
                string message =
                    $"Cannot retrieve an entity of type = {typeof(T)}.  The retrieve logic was not found.";
                m_logger.TraceError(message);
                throw new InvalidOperationException(message);
            }

            // The cacher's result guids are retrieved one by one. Cast keeps null references, so a
            // guid the proxy cannot supply becomes a null item in the list.
            var ret = cacher(this, entities).Select(entId => retriever(entId, this)).Cast<T>().ToList();

            return ret;
        }

        /// <summary>
        /// The event is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot make the invocation hit null. The other two Invoke helpers
        /// follow the same pattern.
        /// </summary>
        private void InvokeEntityAdded(AddedEventArgs e)
        {
            EventHandler<AddedEventArgs> handler = EntityAdded;
            handler?.Invoke(this, e);
        }

        private void InvokeEntityInvalidated(InvalidatedEventArgs e)
        {
            EventHandler<InvalidatedEventArgs> handler = EntityInvalidated;
            handler?.Invoke(this, e);
        }

        private void InvokeEntityRemoved(RemovedEventArgs e)
        {
            EventHandler<RemovedEventArgs> handler = EntityRemoved;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Runs the page query synchronously, then converts each guid through its payload type.
        /// </summary>
        private List<IEntity> PerformQueryAndConvert(EntityPageQuery pageQuery)
        {
            var result = Proxy.EntityManager.ExecuteEntityQuery(pageQuery);

            List<IEntity> payload = new List<IEntity>();
            // A return inside this lambda only ends the current guid's iteration; ForEach goes on
            // with the next guid, so missing entities and unsupported types are logged and
            // skipped, not fatal.
            result.Results.ForEach(
                entityId =>
                {
                    var entity = Proxy.EntityManager.GetEntity<TBOEntity>(entityId);
                    if (entity == null)
                    {
                        m_logger.TraceWarning("Cannot find entity with guid = " + entityId);
                        return;
                    }

                    Func<Guid, EntityManager, IEntity> retriever;
                    switch (entity.Type)
                    {
                        case EntityType.Cardholder:
                            if (!s_retriever.TryGetValue(typeof(ICardholder), out retriever))
                            {
                                m_logger.TraceWarning(
                                    "Cannot find retriever logic for (Guid = {0}, type = {1})",
                                    entityId, entity.Type);
                                return;
                            }
                            break;

                        case EntityType.CardholderGroup:
                            if (!s_retriever.TryGetValue(typeof(ICardholderGroup), out retriever))
                            {
                                m_logger.TraceWarning(
                                    "Cannot find retriever logic for (Guid = {0}, type = {1})",
                                    entityId, entity.Type);
                                return;
                            }
                            break;

                        case EntityType.Credential:
                            if (!s_retriever.TryGetValue(typeof(ICredential), out retriever))
                            {
                                m_logger.TraceWarning(
                                    "Cannot find retriever logic for (Guid = {0}, type = {1})",
                                    entityId, entity.Type);
                                return;
                            }
                            break;

                        case EntityType.User:
                            if (!s_retriever.TryGetValue(typeof(IUser), out retriever))
                            {
                                m_logger.TraceWarning(
                                    "Cannot find retriever logic for (Guid = {0}, type = {1})",
                                    entityId, entity.Type);
                                return;
                            }
                            break;

                        case EntityType.Usergroup:
                            if (!s_retriever.TryGetValue(typeof(IUserGroup), out retriever))
                            {
                                m_logger.TraceWarning(
                                    "Cannot find retriever logic for (Guid = {0}, type = {1})",
                                    entityId, entity.Type);
                                return;
                            }
                            break;

                        // Any payload type other than the five access-control types is logged and
                        // left out of the result.
                        default:
                            m_logger.TraceWarning("Cannot convert entity (Guid = {0}) of type = {1}", entityId,
                                entity.Type);
                            return;
                    }
                    var actualEntity = retriever(entityId, this);
                    payload.Add(actualEntity);
                });

            return payload;
        }

        /// <summary>
        /// Asynchronously queries every guid of one type. If the query task faults, reading
        /// t.Result inside the continuation rethrows, and the returned task faults.
        /// </summary>
        private Task<List<Guid>> QueryAllByType(EntityType type)
        {
            EntityTypeQuery query = new EntityTypeQuery();
            query.QueryTypeData.Add(new EntityTypeQueryData(type));
            return
                Proxy.EntityManager.QueryAsync(query).ContinueWith(t => t.Result.Results);
        }

        #endregion

        #region Event handler

        /// <summary>
        /// Logs every update in detail, then drops entries whose converted type is System and
        /// re-raises the rest. For example, one cardholder update plus one System update produces
        /// an EntityAdded event with one entry. When every entry is System, no event is raised.
        /// </summary>
        private void OnEntityAdded(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs e)
        {
            TraceEntry entry = new TraceEntry(
                $"OnEntityAdded --> IsLocal = {e.IsLocalUpdate}, IsRollback = {e.IsRollbackUpdate}.  See details")
            {
                DetailedMessage = string.Join(Environment.NewLine,
                    e.Updates.Select(
                        data =>
                            $"EntityGuid = {data.EntityGuid}, EntityName = {data.EntityName}, EntityType = {data.EntityType}, OwnerApplicationGuid = {data.OwnerApplicationGuid}"))
            };
            m_logger.TraceDebug(entry);

            List<EntityEventData> updates =
                e.Updates.Where(x => x.EntityType.ToAccessControlEntityType() != AccessControlEntityType.System)
                    .Select(
                        data =>
                            new EntityEventData(data.EntityGuid, data.OwnerApplicationGuid,
                                data.EntityType.ToAccessControlEntityType())).ToList();
            if (updates.Count > 0)
            {
                InvokeEntityAdded(new AddedEventArgs(updates, e.IsLocalUpdate, e.IsRollbackUpdate));
            }
        }

        /// <summary>
        /// Works like OnEntityAdded, except that invalidation data exposes ApplicationGuid, which
        /// fills the owner slot of each EntityEventData.
        /// </summary>
        private void OnEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            TraceEntry entry =
                new TraceEntry(
                    "OnEntityInvalidated --> IsLocal = {0}, IsRollback = {1}.  See details", e.IsLocalUpdate,
                    e.IsRollbackUpdate)
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        e.Updates.Select(
                            data =>
                                $"EntityGuid = {data.EntityGuid}, EntityName = {data.EntityName}, EntityType = {data.EntityType}, OwnerApplicationGuid = {data.ApplicationGuid}"))
                };
            m_logger.TraceDebug(entry);

            List<EntityEventData> updates =
                e.Updates.Where(x => x.EntityType.ToAccessControlEntityType() != AccessControlEntityType.System)
                    .Select(
                        data =>
                            new EntityEventData(data.EntityGuid, data.ApplicationGuid,
                                data.EntityType.ToAccessControlEntityType())).ToList();
            if (updates.Count > 0)
            {
                InvokeEntityInvalidated(new InvalidatedEventArgs(updates, e.IsLocalUpdate, e.IsRollbackUpdate));
            }
        }

        /// <summary>
        /// Works like OnEntityAdded for removals: System entries are dropped, and EntityRemoved is
        /// raised only when something remains.
        /// </summary>
        private void OnEntityRemoved(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs e)
        {
            TraceEntry entry = new TraceEntry("OnEntityRemoved --> IsLocal = {0}, IsRollback = {1}.  See details",
                e.IsLocalUpdate, e.IsRollbackUpdate)
            {
                DetailedMessage = string.Join(Environment.NewLine,
                    e.Updates.Select(
                        data =>
                            $"EntityGuid = {data.EntityGuid}, EntityName = {data.EntityName}, EntityType = {data.EntityType}, OwnerApplicationGuid = {data.OwnerApplicationGuid}"))
            };
            m_logger.TraceDebug(entry);

            List<EntityEventData> updates =
                e.Updates.Where(x => x.EntityType.ToAccessControlEntityType() != AccessControlEntityType.System)
                    .Select(
                        data =>
                            new EntityEventData(data.EntityGuid, data.OwnerApplicationGuid,
                                data.EntityType.ToAccessControlEntityType())).ToList();
            if (updates.Count > 0)
            {
                InvokeEntityRemoved(new RemovedEventArgs(updates, e.IsLocalUpdate, e.IsRollbackUpdate));
            }
        }

        private void OnLoggedOff()
        {
            EventHandler<System.EventArgs> handler = LoggedOff;
            handler?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// CurrentUser is cleared inside the lock, and LoggedOff is raised after the lock is
        /// released, so subscribers run without holding m_currentUserLock.
        /// </summary>
        private void OnProxyLoggedOff(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
        {
            lock (m_currentUserLock)
            {
                CurrentUser = null;
            }
            OnLoggedOff();
        }

        /// <summary>
        /// Each logon reloads the user from the proxy cache by CurrentUserGuid and replaces any
        /// earlier User wrapper.
        /// </summary>
        private void OnProxyLoggedOn(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs e)
        {
            lock (m_currentUserLock)
            {
                var user = Proxy.EntityManager.GetEntity<TBOUser>(Proxy.CurrentUserGuid);
                CurrentUser = new User(user, this);
            }
        }

        /// <summary>
        /// A failed logon clears CurrentUser but raises no event of its own.
        /// </summary>
        private void OnProxyLoggonFailed(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LogonFailedEventArgs e)
        {
            lock (m_currentUserLock)
            {
                CurrentUser = null;
            }
        }

        #endregion 

        #region Dispose

        private bool m_disposed;

        /// <summary>
        /// With disposing false, only the flag is set. Event unsubscription and logger disposal
        /// happen only on the Dispose() path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Removes exactly the six handlers added in the constructor, so the proxy's
                    // events no longer hold delegates that reference this instance.
                    Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
                    Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                    Proxy.EntityManager.EntityAdded -= OnEntityAdded;

                    Proxy.LoggedOn -= OnProxyLoggedOn;
                    Proxy.LoggedOff -= OnProxyLoggedOff;
                    Proxy.LogonFailed -= OnProxyLoggonFailed;
                    m_logger.Dispose();
                }
                m_disposed = true;
            }
        }

        #endregion 

    }
}
