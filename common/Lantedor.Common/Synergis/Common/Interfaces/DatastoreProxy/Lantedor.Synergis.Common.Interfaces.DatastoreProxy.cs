using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Routables;
using DescriptionHelper = Lantedor.Directory.Proxy.Helpers.DescriptionHelper;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>A client connection to the Directory: its entity cache, its event bus and its security checks.</summary>
    public partial interface IDatastoreProxy
    {
        event EventHandler<LoggedOnEventArgs> LoggedOn;
        event EventHandler<LoggedOffEventArgs> LoggedOff;

        bool IsLoggedOn { get; }
        IEntityManager EntityManager { get; }
        IEventManager EventManager { get; }
        ISecurityManager SecurityManager { get; }

        /// <summary>The name of the application this connection logged on for (054's snapshot audit names its workstation so).</summary>
        string ApplicationName { get; }
    }

    /// <summary>The proxy's cache of Directory entities.</summary>
    public partial interface IEntityManager : IWorkItemQueuer
    {
        event EventHandler<EntityRemovedEventArgs> EntityRemoved;
        event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated;

        IBOSystemConfiguration SystemConfiguration { get; }

        /// <summary>The system's main server (the one the Directory runs on); null when none is known.</summary>
        IBOServer MainServer { get; }

        /// <summary>The cached entity, or null.</summary>
        T GetEntity<T>(Guid entityId) where T : class, IBOEntity;

        /// <summary>The entity with the given data groups loaded (none named: those it has), queried when missing; null
        /// when it does not exist or is of another type.</summary>
        T GetEntity<T>(Guid entityId, EntityType type, ValidFlags flags = default(ValidFlags)) where T : class, IBOEntity;

        List<Guid> GetEntityList(EntityType type);

        WFEntityQueryResult ExecuteEntityQuery(EntityQuery query);
        IAsyncResult BeginEntityQuery(EntityQuery query, AsyncCallback callback, object state);
        WFEntityQueryResult EndEntityQuery(IAsyncResult asyncResult);

        /// <summary>Writes the pending entity edits to the Directory, logging instead of throwing on a conflict.</summary>
        bool SafeUpdateDS();
    }

    public interface IEventManager
    {
        DescriptionHelper BuildDescriptionHelper(List<Parameter> parameters, int template);
        void SendRoutable(Routable routable);
        /// <summary>Routes the action to its recipient; false when it could not be sent (043's callers report it).</summary>
        bool SendAction(Lantedor.Synergis.Routables.Actions.Action action);
        /// <summary>Adds the routable to the event transaction, which sends it.</summary>
        void AddRoutable(int transaction, Routable routable);
        /// <summary>Opens an event transaction: the routables added to it go out together when it ends (054's enroller).</summary>
        int BeginEventTransaction();
        void EndEventTransaction(int transaction);
        /// <summary>The name of the entity an event comes from (039's PTZ command list shows its camera's).</summary>
        string GetEventSourceName(Guid source);
        /// <summary>Adds to the transaction the action forgiving the cardholder's antipassback violation (039's event tiles).</summary>
        void ThrowForgiveAntipassbackAction(int transaction, Guid cardholder);
        /// <summary>Starts the query of the system's event-to-actions (039's unit swap); the result is read with <see cref="EndEvent2ActionPageQuery"/>.</summary>
        IAsyncResult BeginEvent2ActionPageQuery(Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionPageQuery query, AsyncCallback callback, object state);
        Lantedor.Sentinel.Common.DataSet.Event2ActionQuery.Event2ActionInfoCollection EndEvent2ActionPageQuery(IAsyncResult asyncResult);
    }

    public partial interface ISecurityManager
    {
        bool IsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId);
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows
{
    /// <summary>Runs work on the entity manager's update queue, where entity edits are made.</summary>
    public interface IWorkItemQueuer
    {
        void QueueUpdateWorkItem(Action workItem);
        void QueueAndWaitUpdateWorkItem(Action workItem);
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>One entity named by a change notification, with the data groups that changed.</summary>
    public class EntityUpdate : Lantedor.Synergis.Routables.Events.EventUpdateData
    {
        public EntityUpdate(Guid entityGuid, EntityType entityType, ValidFlags validFlag)
            : base(entityGuid, entityType, validFlag)
        {
        }

        public string EntityName { get; set; }

        /// <summary>The application that owns the entity.</summary>
        public Guid OwnerApplicationGuid { get; set; }

        /// <summary>The same as <see cref="OwnerApplicationGuid"/>, the name invalidation handlers read.</summary>
        public Guid ApplicationGuid
        {
            get { return OwnerApplicationGuid; }
        }
    }

    public class EntityRemovedEventArgs : UpdateEventArgs
    {
        public EntityRemovedEventArgs(IEnumerable<EventInsertData> updates)
        {
            Updates = new List<EventInsertData>(updates);
        }

        /// <summary>The entities removed (the handlers read each as the entity's insert data).</summary>
        public new IList<EventInsertData> Updates { get; private set; }

        protected override IEnumerable<EntityUpdate> GetUpdates() => Updates;

        /// <summary>True when the change was written by this process.</summary>
        public bool IsLocalUpdate { get; set; }

        /// <summary>True when the change undoes an update that failed.</summary>
        public bool IsRollbackUpdate { get; set; }
    }

    public class EntityInvalidatedEventArgs : UpdateEventArgs
    {
        public EntityInvalidatedEventArgs(IEnumerable<EntityUpdate> updates, bool isLocalUpdate)
        {
            Updates = new List<EntityUpdate>(updates);
            IsLocalUpdate = isLocalUpdate;
        }

        public new IList<EntityUpdate> Updates { get; private set; }

        protected override IEnumerable<EntityUpdate> GetUpdates() => Updates;

        /// <summary>True when the change was written by this process.</summary>
        public bool IsLocalUpdate { get; private set; }

        /// <summary>True when the change undoes an update that failed.</summary>
        public bool IsRollbackUpdate { get; set; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    using Lantedor.Synergis.Common.Interfaces.User;

    /// <summary>A Directory entity as the proxy caches it; edits go between BeginEdit and EndEdit.</summary>
    public partial interface IBOEntity
    {
        Guid EntityGuid { get; }
        string Name { get; set; }
        void BeginEdit();
        void EndEdit();
        /// <summary>Adds every ancestor of the entity (areas, folders) to the list.</summary>
        void GetAllHierarchicalParents(ref List<Guid> parents);
        /// <summary>Adds the entity's children (a group's members) at every depth (039's door page reads a user group's).</summary>
        void GetAllChildren(ISet<Guid> children);
    }

    public partial interface IBOCamera : IBOEntity
    {
        PtzLockState LockState { get; set; }
        Guid LockingUserId { get; set; }
        Guid LockingUserAppId { get; set; }
        DateTime PtzLockStateTimeUp { get; set; }
        /// <summary>Seconds.</summary>
        long PtzLockDelay { get; set; }
        /// <summary>Seconds.</summary>
        long PtzIdleDelay { get; set; }
        PtzIdleActionType PtzIdleAction { get; set; }
        int PtzIdleActionNumber { get; set; }
        Guid VideoEncoderDevice { get; }
    }

    public partial interface IBOUser : IBOEntity
    {
        /// <summary>The user's PTZ priority; lower is stronger.</summary>
        byte SecurityLevel { get; }
        bool IsAdministrator { get; }
        /// <summary>The user's PTZ priorities per entity, inherited ones included.</summary>
        IEnumerable<IPtzPriority> PtzPrioritiesRecursive { get; }
    }

    public partial interface IBOVideoEncoderDevice : IBOEntity
    {
        Guid CameraId { get; }
    }

    public interface IBOApplication : IBOEntity
    {
        ApplicationType AppType { get; }
        string ApplicationVersion { get; }
        string MachineName { get; }
        /// <summary>The user logged on in the application, or Guid.Empty.</summary>
        Guid LoggedUser { get; }
        /// <summary>Raises the manual action of that type from the application, in the event transaction (037's door-forced behavior).</summary>
        void ThrowManualAction(int transactionId, ActionType actionType, string payload);
        // Read by 039's unit enroller (it offers only the Access Managers whose server has the application's version).
        /// <summary>The application's version (its ApplicationVersion read as a version).</summary>
        Version Version { get; }
    }

    public partial interface IBOSystemConfiguration : IBOEntity
    {
        bool IsEnabledAuditLog(ActivityType activity);
    }
}
