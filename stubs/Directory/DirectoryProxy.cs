// Part of the Directory server stand-in: one connection to it, as a role or service holds it
// through IDatastoreProxy. Entity edits and change notices run on the connection's own update
// thread, as the platform's proxy does; a connection made on a WPF dispatcher's thread (the client's UI thread) runs
// them on that dispatcher, after the call that asked for them returned.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Lantedor.Directory.Proxy;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;
using DescriptionHelper = Lantedor.Directory.Proxy.Helpers.DescriptionHelper;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryProxy : IDatastoreProxy, IEntityManager, IEventManager, ISecurityManager, IDisposable
    {
        private readonly DirectoryServer m_server;
        private readonly BlockingCollection<Action> m_updateQueue = new BlockingCollection<Action>();
        private readonly Thread m_updateThread;
        private readonly Dispatcher m_dispatcher;
        private BOUser m_user;

        internal DirectoryProxy(DirectoryServer server, ApplicationType applicationType)
        {
            m_server = server;
            ApplicationType = applicationType;
            if (SynchronizationContext.Current is DispatcherSynchronizationContext)
            {
                m_dispatcher = Dispatcher.CurrentDispatcher;
                m_updateThread = m_dispatcher.Thread;
                return;
            }
            m_updateThread = new Thread(RunUpdates) { IsBackground = true, Name = "Directory proxy updates" };
            m_updateThread.Start();
        }

        public event EventHandler<LoggedOnEventArgs> BeforeLoggedOn;
        public event EventHandler<LoggedOnEventArgs> LoggedOn;
        public event EventHandler<LoggedOffEventArgs> LoggedOff;
        public event EventHandler<EntityRemovedEventArgs> EntityRemoved;
        public event EventHandler<EntityAddedEventArgs> EntityAdded;
        public event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated;
        public event EventHandler<EntityQueryCompletedEventArgs> EntityQueryCompleted;

        /// <summary>An action or event another connection (or the Directory) sent.</summary>
        public event EventHandler<RoutableReceivedEventArgs> RoutableReceived;

        public event EventHandler<LogonFailedEventArgs> LogonFailed;

        public bool IsLoggedOn { get; private set; }
        public Guid ApplicationGuid { get; } = Guid.NewGuid();

        /// <summary>The Directory stand-in's id: one per proxy, as each proxy runs a Directory of its own.</summary>
        public Guid DirectoryGuid { get; } = Guid.NewGuid();
        /// <summary>The stand-in's connection has no application entity: it is named after the machine.</summary>
        public string ApplicationName { get { return Environment.MachineName; } }

        /// <summary>The Directory stand-in keeps no file cache.</summary>
        public IFileCacheManager FileCacheManager { get { return null; } }
        public object SyncRoot { get; } = new object();
        public ApplicationType ApplicationType { get; private set; }

        /// <summary>The server this connection logged on for, when a server process logged it on.</summary>
        public Guid LoggedOnServer { get; private set; }

        public Guid CurrentUserGuid { get { return m_user == null ? Guid.Empty : m_user.EntityGuid; } }
        public IBOUser CurrentUser { get { return m_user; } }
        public bool IsAdministrator { get { return m_user != null && m_user.IsAdministrator; } }
        public bool ObfuscateEntityNames { get { return false; } }
        public ILogin Login { get { return m_login ?? (m_login = new DirectoryLogin(this)); } }
        /// <summary>The file's visitors.</summary>
        public IVisitorManager VisitorManager { get { return m_visitorManager ?? (m_visitorManager = new VisitorManager(m_server, () => m_user, Answer)); } }
        private IVisitorManager m_visitorManager;

        /// <summary>The inputs, outputs and readers of the file's units, as the Access Manager roles list them.</summary>
        public IIOConfigurationManager IOConfigurationManager { get { return m_ioConfigurationManager ?? (m_ioConfigurationManager = new IOConfigurationManager(m_server, Answer)); } }
        private IIOConfigurationManager m_ioConfigurationManager;
        public INetworkManager NetworkManager { get { return null; } }
        public IEntityManager EntityManager { get { return this; } }

        /// <summary>The stand-in triggers no alarms.</summary>
        public IAlarmManager AlarmManager { get { return null; } }
        public IEventManager EventManager { get { return this; } }
        public ISecurityManager SecurityManager { get { return this; } }
        public IBOSystemConfiguration SystemConfiguration { get { return m_server.SystemConfiguration; } }

        /// <summary>The file's first server: the stand-in runs the Directory on none, so the first listed is the main one.</summary>
        public IBOServer MainServer { get { return m_server.FindAll(EntityType.Server).OfType<IBOServer>().FirstOrDefault(); } }

        /// <summary>Logs on as a user of the Directory file; false for an unknown user or a wrong password.</summary>
        public bool Logon(string userName, string password)
        {
            var user = m_server.FindByName(userName) as BOUser;
            if (user == null || user.Type != EntityType.User || user.Password != password)
            {
                LogonFailed?.Invoke(this, new LogonFailedEventArgs());
                return false;
            }
            m_user = user;
            SetLoggedOn();
            return true;
        }

        /// <summary>Logs on as the server process of a server of the Directory file; false for a server it does not list.</summary>
        public bool LogonAsServer(Guid serverId)
        {
            var server = m_server.Find(serverId);
            if (server == null || server.Type != EntityType.Server) return false;
            LoggedOnServer = serverId;
            SetLoggedOn();
            return true;
        }

        /// <summary>Logs on as the platform's service account (a server's roles and agents).</summary>
        internal void SetLoggedOnAsService()
        {
            SetLoggedOn();
        }

        private void SetLoggedOn()
        {
            BeforeLoggedOn?.Invoke(this, new LoggedOnEventArgs());
            IsLoggedOn = true;
            LoggedOn?.Invoke(this, new LoggedOnEventArgs());
        }

        public void Logoff()
        {
            if (!IsLoggedOn || !MayLogOff()) return;
            IsLoggedOn = false;
            m_user = null;
            LoggedOff?.Invoke(this, new LoggedOffEventArgs());
        }

        public void Dispose()
        {
            Logoff();
            m_server.Disconnect(this);
            m_updateQueue.CompleteAdding();
        }

        private void RunUpdates()
        {
            foreach (var workItem in m_updateQueue.GetConsumingEnumerable())
                workItem();
        }

        public bool IsProxyThread()
        {
            return Thread.CurrentThread == m_updateThread;
        }

        /// <summary>Queues the work to the update thread, or posts it to the connecting thread's dispatcher.</summary>
        public void QueueUpdateWorkItem(Action workItem)
        {
            if (m_dispatcher != null)
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, workItem);
            else
                m_updateQueue.Add(workItem);
        }

        /// <summary>Runs the work on the update thread and waits for it; its exception is thrown here.</summary>
        public void QueueAndWaitUpdateWorkItem(Action workItem)
        {
            if (IsProxyThread())
            {
                workItem();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                QueueUpdateWorkItem(() =>
                {
                    try { workItem(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw error;
        }

        internal void RaiseEntityInvalidated(EntityInvalidatedEventArgs args)
        {
            QueueUpdateWorkItem(() => EntityInvalidated?.Invoke(this, args));
        }

        internal void RaiseEntityRemoved(EntityRemovedEventArgs args)
        {
            QueueUpdateWorkItem(() => EntityRemoved?.Invoke(this, args));
        }

        internal void RaiseRoutableReceived(Routable routable)
        {
            RoutableReceived?.Invoke(this, new RoutableReceivedEventArgs(routable));
        }

        // IEntityManager: the entities are the Directory's own, every data group loaded.

        public T GetEntity<T>(Guid entityId) where T : class, IBOEntity
        {
            var entity = m_server.Find(entityId);
            return entity == null || entity.Deleted ? null : entity.BusinessObject as T ?? entity as T;
        }

        /// <summary>The entity as the user sees it: null when the file gives the user no access to it.</summary>
        public T GetSecureEntity<T>(Guid entityId, Guid userId) where T : class, IBOEntity
        {
            var user = m_server.Find(userId) as BOUser;
            return user != null && user.HasAccess(entityId) ? GetEntity<T>(entityId) : null;
        }

        public T GetEntity<T>(Guid entityId, EntityType type, ValidFlags flags) where T : class, IBOEntity
        {
            var entity = GetEntity<T>(entityId);
            return entity != null && entity.Type == type ? entity : null;
        }

        public List<Guid> GetEntityList(EntityType type)
        {
            return m_server.FindAll(type).Select(e => e.EntityGuid).ToList();
        }

        public bool EntityExist(Guid entityGuid)
        {
            return GetEntity<IBOEntity>(entityGuid) != null;
        }

        public bool EntityExist(Guid entityGuid, bool queryIfMissing)
        {
            return EntityExist(entityGuid);
        }

        /// <summary>The ids of the queried entities that the Directory holds; for a page query, those of its kinds and criteria the user reaches.</summary>
        public WFEntityQueryResult ExecuteEntityQuery(EntityQuery query)
        {
            var pageQuery = query as EntityPageQuery;
            if (pageQuery != null)
                return new WFEntityQueryResult(EntityPageQueries.Run(m_server, pageQuery, m_user));
            var guidQuery = query as EntityGuidQuery;
            var found = guidQuery == null ? Enumerable.Empty<Guid>() : guidQuery.Entries.Where(e => EntityExist(e.EntityGuid)).Select(e => e.EntityGuid);
            return new WFEntityQueryResult(found.ToList());
        }

        /// <summary>The query's own kind is run; a query of no kind the stand-in knows finds nothing.</summary>
        public WFEntityQueryResult ExecuteEntityQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IEntityQuery query)
        {
            var entityQuery = query as EntityQuery;
            return entityQuery != null ? ExecuteEntityQuery(entityQuery) : new WFEntityQueryResult(new List<Guid>());
        }

        public IAsyncResult BeginEntityQuery(EntityQuery query, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<WFEntityQueryResult>(callback, state);
            Task.Run(() => result.Complete(ExecuteEntityQuery(query)));
            return result;
        }

        public WFEntityQueryResult EndEntityQuery(IAsyncResult asyncResult)
        {
            return ((AsyncResult<WFEntityQueryResult>)asyncResult).EndInvoke();
        }

        /// <summary>Runs the query; its result comes through EntityQueryCompleted with the id returned (on the connecting thread's dispatcher, once returned).</summary>
        public int BeginEntityQuery(EntityQuery query)
        {
            var id = m_server.NextQueryId();
            Answer(() => EntityQueryCompleted?.Invoke(this, new EntityQueryCompletedEventArgs(id, ExecuteEntityQuery(query).Results)));
            return id;
        }

        /// <summary>Raises a query's answer: on the connecting thread's dispatcher once the call returned, else from the pool.</summary>
        internal void Answer(Action answer)
        {
            if (m_dispatcher != null)
                QueueUpdateWorkItem(answer);
            else
                Task.Run(answer);
        }

        public void EntityQuery(EntityQuery query)
        {
            BeginEntityQuery(query);
        }

        public bool EntityQuery(EntityQuery query, ref List<Guid> results, ref SystemError error, ref int count)
        {
            WFEntityQueryResult result = ExecuteEntityQuery(query);
            results = result.Results;
            count = result.ResultCount;
            return result.Successful;
        }

        public T CreateEntity<T>(EntityType type) where T : class, IBOEntity
        {
            BOEntity entity;
            var id = Guid.NewGuid();
            switch (type)
            {
                case EntityType.IntrusionArea: entity = new BOIntrusionArea(m_server, id); break;
                case EntityType.Camera: entity = new BOCamera(m_server, id); break;
                case EntityType.VideoEncoderDevice: entity = new BOVideoEncoderDevice(m_server, id); break;
                case EntityType.Application: entity = new BOApplication(m_server, id); break;
                case EntityType.User:
                case EntityType.UserGroup: entity = new BOUser(m_server, id, type); break;
                // The access-control kinds (a door, its access points, a cardholder, a credential, ...) as the file gives them, with no attribute yet.
                default: entity = AccessControlEntityReader.Create(m_server, id, type, new System.Xml.Linq.XElement(type.ToString())) ?? new BOEntity(m_server, id, type); break;
            }
            m_server.Add(entity);
            entity.ChangedFlags = ValidFlags.Entity;
            m_server.NoteChanged(entity);
            return entity.BusinessObject as T ?? entity as T;
        }

        public bool RemoveEntity(Guid entityGuid)
        {
            return m_server.Remove(entityGuid);
        }

        public bool HasChanges
        {
            get { return m_server.HasChanges; }
        }

        public bool SafeUpdateDS()
        {
            m_server.Commit(this);
            return true;
        }

        public bool UpdateDS()
        {
            return SafeUpdateDS();
        }

        public bool UpdateDS(out SystemError error)
        {
            error = null;
            return SafeUpdateDS();
        }

        public IAsyncResult BeginUpdateDS(AsyncCallback callback, object state)
        {
            var result = new AsyncResult<SystemError>(callback, state);
            QueueUpdateWorkItem(() => { SafeUpdateDS(); result.Complete((SystemError)null); });
            return result;
        }

        public EntityUpdateResult EndUpdateDS(IAsyncResult asyncResult)
        {
            return ((AsyncResult<SystemError>)asyncResult).EndInvoke();
        }

        /// <summary>Runs the edits on the update thread and writes them.</summary>
        public Task<SystemError> DoUpdateAsync(Action updateAction)
        {
            return Task.Run(() => { QueueAndWaitUpdateWorkItem(() => { updateAction(); SafeUpdateDS(); }); return (SystemError)null; });
        }

        public Task DoWorkItemAsync(Action workItem)
        {
            return Task.Run(() => QueueAndWaitUpdateWorkItem(workItem));
        }

        /// <summary>Every entity of the Directory file is loaded with all its data groups.</summary>
        public Task PrefetchAsync(IEnumerable<Guid> entities, ValidFlags flags)
        {
            return Task.FromResult(0);
        }

        public Task<WFEntityQueryResult> QueryAsync(EntityQuery query)
        {
            return Task.Run(() => ExecuteEntityQuery(query));
        }

        public void Rollback()
        {
            m_server.Rollback();
        }

        // IEventManager

        public DescriptionHelper BuildDescriptionHelper(List<Parameter> parameters, int template)
        {
            return new DescriptionHelper(template, parameters);
        }

        public void SendRoutable(Routable routable)
        {
            m_server.Send(this, routable);
        }

        /// <summary>The stand-in's transactions end at once: the routable is sent as it is added.</summary>
        public void AddRoutable(int transaction, Routable routable)
        {
            SendRoutable(routable);
        }

        private int m_lastTransaction;

        /// <summary>A new transaction number; the routables added to it are sent at once.</summary>
        public int BeginEventTransaction()
        {
            return System.Threading.Interlocked.Increment(ref m_lastTransaction);
        }

        public void EndEventTransaction(int transaction)
        {
        }

        /// <summary>Sends the forgiveness to the cardholder, whose owner role carries it out.</summary>
        public void ThrowForgiveAntipassbackAction(int transaction, Guid cardholder)
        {
            var action = Lantedor.Synergis.Routables.Actions.ActionBuilder.Build<Lantedor.Synergis.Routables.Actions.GuidAction>(Lantedor.Synergis.Common.Enumerations.ActionType.ForgiveAntipassback);
            action.Recipient = cardholder;
            action.GuidPayload = cardholder;
            AddRoutable(transaction, action);
        }

        /// <summary>Routes the action to the file's other connections; it is always sent.</summary>
        public bool SendAction(Lantedor.Synergis.Routables.Actions.Action action)
        {
            m_server.Send(this, action);
            return true;
        }

        /// <summary>The entity's name as the file gives it; empty for an entity it does not hold.</summary>
        public string GetEventSourceName(Guid source)
        {
            return m_server.Find(source)?.Name ?? string.Empty;
        }

        // ISecurityManager: privileges as the Directory file grants them.

        /// <summary>Whether the user (or group) is granted the privilege; the entity must be one the user reaches.</summary>
        public bool IsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId)
        {
            var user = m_server.Find(privilegedEntityId) as BOUser;
            return user != null && user.IsGranted(privilege) && user.HasAccess(entityId);
        }

        /// <summary>Whether the logged-on user is granted the privilege.</summary>
        public bool IsPrivilegeGranted(Privilege privilege)
        {
            return m_user != null && m_user.IsGranted(privilege);
        }

        public bool IsEntityTypeDisplayed(EntityType entityType)
        {
            return true;
        }

        public bool IsActionDisplayed(ActionType actionType)
        {
            return true;
        }

        public bool AreAccessLevelsOnLoggedOnUserSufficient(ActionType actionType)
        {
            return IsLoggedOn;
        }

        public bool AreAccessLevelsOnLoggedOnUserSufficient(Guid recipient, ActionType actionType)
        {
            return IsLoggedOn && (m_user == null || m_user.HasAccess(recipient));
        }

        public bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel level, Guid entityGuid)
        {
            return IsLoggedOn && (m_user == null || m_user.HasAccess(entityGuid));
        }

        /// <summary>The file's partitions the user may see: all for an administrator, else those the user is a member of (its
        /// grants name no access level per entity type).</summary>
        public ICollection<Guid> GetAllPartitions(EntityAccessLevel level, EntityType entityType)
        {
            if (!IsLoggedOn)
                return new List<Guid>();
            return m_server.FindAll(EntityType.Partition).Select(p => p.EntityGuid).Where(p => m_user == null || m_user.IsAdministrator || m_user.Partitions.Contains(p)).ToList();
        }

        /// <summary>The file's partitions the user reaches, when the user is granted the privilege; none otherwise.</summary>
        public ICollection<Guid> GetAllPartitions(Guid privilege)
        {
            if (m_user != null && !m_user.IsGranted(privilege))
                return new List<Guid>();
            return GetAllPartitions(EntityAccessLevel.View, EntityType.Partition);
        }

        /// <summary>Those of the partitions the user reaches, when the user is granted the privilege.</summary>
        public ICollection<Guid> GetAcceptedPartitions(IEnumerable<Guid> partitions, Privilege privilege)
        {
            if (!IsLoggedOn || (m_user != null && !m_user.IsGranted(privilege.Id)))
                return new List<Guid>();
            return partitions.Where(p => m_user == null || m_user.HasAccess(p)).ToList();
        }

        /// <summary>The Directory stand-in issues no access tokens.</summary>
        public Task<EntityAccessTokenQueryResult> GetAccessTokenAsync(IAccessTokenDescriptor descriptor, List<Guid> entities)
        {
            return Faulted<EntityAccessTokenQueryResult>();
        }

        /// <summary>The Directory stand-in issues no access tokens.</summary>
        public Task<SecurityCenterAccessTokenResponse> ObtainTokensAsync(SecurityCenterAccessTokenRequest request)
        {
            return Faulted<SecurityCenterAccessTokenResponse>();
        }

        private static Task<T> Faulted<T>()
        {
            var source = new TaskCompletionSource<T>();
            source.SetException(new NotSupportedException("The Directory stand-in issues no access tokens."));
            return source.Task;
        }

        /// <summary>The Directory file holds no event-to-actions, so the query completes with none.</summary>
        public IAsyncResult BeginEvent2ActionPageQuery(Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionPageQuery query, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionInfoCollection>(callback, state);
            Task.Run(() => result.Complete(new Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionInfoCollection(new Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionInfo[0])));
            return result;
        }

        public Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionInfoCollection EndEvent2ActionPageQuery(IAsyncResult asyncResult)
        {
            return ((AsyncResult<Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionInfoCollection>)asyncResult).EndInvoke();
        }
    }
}
