/*
 * Wraps a datastore proxy so the PTZ layer sees cameras, users, encoders and applications as flat
 * buffer objects, and turns the proxy's entity and logon notifications into typed events. The
 * constructor subscribes to the proxy; the invalidation handler reads each update's entity type
 * and valid-flag bits to decide which change event to raise, and may start an asynchronous query
 * for all users whose completion raises AllUserChanged. Getters read entities through the entity
 * manager, and UpdateCameras writes lock state back inside a queued work item. After Dispose, most
 * public members throw ObjectDisposedException, and the proxy reference is cleared.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    /// <summary>
    /// Exposes the PTZ related entities of the datastore proxy and notifies about their changes.
    /// </summary>
    public class PtzDataProxy : IPtzDataProxy, IDisposable
    {
        #region Fields
        /// <summary>
        /// Called at the end of UpdateCameras in place of SafeUpdateDS; null when the one-argument
        /// constructor is used.
        /// </summary>
        Action m_callbackDirectoryProxyUpdated;
        /// <summary>
        /// Set once by the constructor and nulled by OnDispose, so all calls through it depend on
        /// the IsDisposed checks that run first.
        /// </summary>
        IDatastoreProxy m_proxy;
        #endregion

        #region Properties
        /// <summary>
        /// Proxy will be consider disposed and should not be used anymore.
        /// </summary>
        public bool IsDisposed { get; private set; }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when all users changed.
        /// </summary>
        public event EventHandler AllUserChanged;

        /// <summary>
        /// Occurs when camera changed.
        /// </summary>
        public event CameraChangedEventHandler CameraChanged;

        /// <summary>
        /// Occurs when camera removed.
        /// </summary>
        public event EntityDeletedEventHandler CameraRemoved;

        /// <summary>
        /// Occurs when connection established.
        /// </summary>
        public event EventHandler ConnectionEstablished;

        /// <summary>
        /// Occurs when connection lost.
        /// </summary>
        public event EventHandler ConnectionLost;

        /// <summary>
        /// Occurs when encoder changed.
        /// </summary>
        public event EncoderChangedEventHandler EncoderChanged;

        /// <summary>
        /// Occurs when encoder removed.
        /// </summary>
        public event EntityDeletedEventHandler EncoderRemoved;

        /// <summary>
        /// Occurs when user changed.
        /// </summary>
        public event UserChangedEventHandler UserChanged;

        /// <summary>
        /// Occurs when user removed.
        /// </summary>
        public event EntityDeletedEventHandler UserRemoved;
        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzDataProxy"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        public PtzDataProxy(IDatastoreProxy proxy)
            : this(proxy, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzDataProxy"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="callbackDirectoryProxyUpdated">The callback directory proxy updated.</param>
        public PtzDataProxy(IDatastoreProxy proxy, Action callbackDirectoryProxyUpdated)
        {
            m_proxy = proxy;
            m_callbackDirectoryProxyUpdated = callbackDirectoryProxyUpdated;
            // The proxy must be non-null, since every subscription here dereferences it.
            m_proxy.LoggedOff += OnProxyLoggedOff;
            m_proxy.LoggedOn += OnProxyLoggedOn;
            m_proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            m_proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
        }
        #endregion

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Forwards to OnDispose, which ends early on later calls, so disposing twice is
            // harmless.
            OnDispose();
        }

        void OnDispose()
        {
            if (IsDisposed)
                return;

            // Set before unsubscribing, so a handler already running sees the disposed state on
            // its next check.
            IsDisposed = true;
            if (m_proxy != null)
            {
                // Only the two entity-manager subscriptions are detached here.
                m_proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
                m_proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                m_proxy = null;
            }
            // Dropping the callback makes UpdateCameras fall back to SafeUpdateDS if it were
            // reached, but the disposed check stops it first.
            m_callbackDirectoryProxyUpdated = null;
        }

        void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs args)
        {
            // Every exception, including the ObjectDisposedException thrown below, is caught by
            // the empty catch, so none propagates back into the entity manager's event dispatch.
            try
            {
                // Updates marked local are ignored outright, so none of the events below are
                // raised for them.
                if (args.IsLocalUpdate)
                    return;

                if (IsDisposed)
                    throw new System.ObjectDisposedException(GetType().Name);

                // Collects the need for a user refresh across the whole batch, so several group or
                // camera updates still start a single query.
                bool isUserPriorityUpdated = false;
                foreach (var updateEventData in args.Updates)
                {
                    switch (updateEventData.EntityType)
                    {
                        case EntityType.UserGroup:
                            // A group change with the user bit set can change the effective PTZ
                            // priorities of its members, which is handled by refreshing all users
                            // below rather than raising a per-user event.
                            if ((updateEventData.ValidFlag & ValidFlags.ValidUser) != 0)
                                isUserPriorityUpdated = true;
                            break;
                        case EntityType.User:
                            // The changed user is reloaded with GetUser before the event is
                            // raised, so subscribers receive fresh buffer data.
                            if ((updateEventData.ValidFlag & ValidFlags.ValidUser) != 0)
                            {
                                if (UserChanged != null)
                                    UserChanged(this, new UserChangedEventArgs(GetUser(updateEventData.EntityGuid)));
                            }
                            break;
                        case EntityType.Camera:
                            // One camera update can take both paths: for example, ValidFlag with
                            // ValidCamera and ValidPtz set both schedules the all-user refresh and
                            // raises CameraChanged, while ValidCamera alone only schedules the
                            // refresh.
                            if ((updateEventData.ValidFlag & ValidFlags.ValidCamera) != 0)
                                isUserPriorityUpdated = true;
                            if ((updateEventData.ValidFlag & (ValidFlags.ValidUser | ValidFlags.ValidPtz)) != 0)
                            {
                                if (CameraChanged != null)
                                    CameraChanged(this, new CameraChangedEventArgs(GetCamera(updateEventData.EntityGuid)));
                            }
                            break;
                        case EntityType.VideoEncoderDevice:
                            // The encoder is loaded only when someone is subscribed, and the event
                            // is skipped when the lookup returns null.
                            if ((updateEventData.ValidFlag & ValidFlags.ValidUser) != 0)
                            {
                                if (EncoderChanged != null)
                                {
                                    var encoderDevice = GetEncoder(updateEventData.EntityGuid);
                                    if (encoderDevice != null)
                                        EncoderChanged(this, new EncoderChangedEventArgs(encoderDevice));
                                }
                            }
                            break;
                    }
                }
                if (isUserPriorityUpdated)
                {
                    // Builds one query that asks for user and mandatory data for every known user;
                    // BeginEntityQuery returns at once, and completion is handled in
                    // OnInvalidateAllUserQueryCompleted.
                    var userIds = m_proxy.EntityManager.GetEntityList(EntityType.User);
                    EntityGuidQuery q = new EntityGuidQuery();
                    userIds.ForEach((p) => q.AddQuery(p, EntityType.User, ValidFlags.ValidUser | ValidFlags.ValidMandatory));
                    m_proxy.EntityManager.BeginEntityQuery(q, OnInvalidateAllUserQueryCompleted, null);
                }
            }
            catch
            {}
        }

        void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Unlike the invalidation handler, this check has no surrounding catch, so the
            // exception reaches the caller of the EntityRemoved event.
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            foreach (var update in e.Updates)
            {
                // Only the entity id is passed on; removed entities of other types are ignored.
                switch (update.EntityType)
                {
                    case EntityType.User:
                        // Each removed event is raised only when it has subscribers, so the
                        // remaining updates are still processed.
                        if (UserRemoved != null)
                            UserRemoved(this, new EntityDeletedEventArgs(update.EntityGuid));
                        break;
                    case EntityType.Camera:
                        if (CameraRemoved != null)
                            CameraRemoved(this, new EntityDeletedEventArgs(update.EntityGuid));
                        break;
                    case EntityType.VideoEncoderDevice:
                        if (EncoderRemoved != null)
                            EncoderRemoved(this, new EntityDeletedEventArgs(update.EntityGuid));
                        break;
                }
            }
        }

        void OnInvalidateAllUserQueryCompleted(IAsyncResult ar)
        {
            try
            {
                // Completes the query started in OnEntityInvalidated; if it throws, the catch
                // below means AllUserChanged is not raised.
                m_proxy.EntityManager.EndEntityQuery(ar);
                AllUserChanged.Raise(this, EventArgs.Empty);
            }
            catch
            {}
        }

        /// <summary>
        /// Logon state changes are relayed with no disposed check.
        /// </summary>
        void OnProxyLoggedOff(object sender, EventArgs e)
        {
            if (ConnectionLost != null)
                ConnectionLost(this, EventArgs.Empty);
        }

        void OnProxyLoggedOn(object sender, EventArgs e)
        {
            if (ConnectionEstablished != null)
                ConnectionEstablished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the Application's information.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns></returns>
        public ProxyBufferApplicationInfo GetApplicationInfo(Guid applicationId)
        {
            // No disposed check here, so after disposal the null m_proxy makes this call throw.
            var ptzAppEntity = m_proxy.EntityManager.GetEntity<IBOApplication>(applicationId);
            if (ptzAppEntity != null)
                return new ProxyBufferApplicationInfo(ptzAppEntity.AppType, ptzAppEntity.ApplicationVersion, ptzAppEntity.MachineName);
            // A missing application gives an Undefined info with empty version and machine name
            // instead of null.
            return new ProxyBufferApplicationInfo(ApplicationType.Undefined, string.Empty, string.Empty);
        }

        /// <summary>
        /// Gets the camera proxy according to the guid.
        /// </summary>
        /// <param name="cameraGuid">The camera's guid.</param>
        /// <returns></returns>
        public ProxyBufferCamera GetCamera(Guid cameraGuid)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            // Requests PTZ, mandatory, user, encoder-id and camera data so that every property
            // copied below is loaded.
            var boCamera = m_proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid, EntityType.Camera,
                                                                              ValidFlags.ValidPtz | ValidFlags.ValidMandatory | ValidFlags.ValidUser | ValidFlags.ValidVideoEncoderGUID | ValidFlags.ValidCamera);
            if (boCamera == null)
                return null;

            var parents = new List<Guid>();
            // The parent list is filled through the ref argument and stored as is in the buffer.
            boCamera.GetAllHierarchicalParents(ref parents);
            // Delays are stored as whole seconds: PtzLockDelay 30 gives 30 × 10,000,000 ticks,
            // which is a TimeSpan of 30 seconds.
            return new ProxyBufferCamera
            {
                Id = cameraGuid,
                LockState = boCamera.LockState,
                LockingUserId = boCamera.LockingUserId,
                LockingUserAppId = boCamera.LockingUserAppId,
                LockDelay = TimeSpan.FromTicks(boCamera.PtzLockDelay * TimeSpan.TicksPerSecond),
                IdleDelay = TimeSpan.FromTicks(boCamera.PtzIdleDelay * TimeSpan.TicksPerSecond),
                PtzLockTimeUp = boCamera.PtzLockStateTimeUp,
                Name = boCamera.Name,
                IdleAction = boCamera.PtzIdleAction,
                IdleActionNumber = boCamera.PtzIdleActionNumber,
                EncoderId = boCamera.VideoEncoderDevice,
                HierarchicalParents = parents
            };
        }

        /// <summary>
        /// Gets the preview of the given parameters and the given event type.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="template">The event's description.</param>
        /// <returns></returns>
        public string GetDescriptionHelper(List<DescriptionParameter> parameters, int template)
        {
            try
            {
                // Each DescriptionParameter becomes a Parameter carrying its value and its
                // keep-format flag, in the same order.
                var listOfParameters = new List<Parameter>();
                foreach (var param in parameters)
                {
                    var parameter = new Parameter(param.ParameterValue, param.KeepCurentFormat);
                    listOfParameters.Add(parameter);
                }
                return m_proxy.EventManager.BuildDescriptionHelper(listOfParameters, template).Serialize();
            }
            catch (Exception)
            {
                // Any failure, including a null parameter list or a build or serialize error,
                // yields an empty string instead of an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the encoder proxy according to the guid.
        /// </summary>
        /// <param name="encoderGuid">The encoder's guid.</param>
        /// <returns></returns>
        public ProxyBufferVideoEncoderDevice GetEncoder(Guid encoderGuid)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            var boEncoder = m_proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(encoderGuid);
            if (boEncoder == null)
                return null;

            // The Id comes from the entity's own guid, where GetVideoEncoderDevice uses the guid
            // passed in.
            return new ProxyBufferVideoEncoderDevice
            {
                Id = boEncoder.EntityGuid,
                CameraId = boEncoder.CameraId
            };
        }

        /// <summary>
        /// Verifies if a user has the privilege specified to a given entity.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <param name="privilegedEntityId">The privileged entity.</param>
        /// <param name="entityId">The entity.</param>
        /// <returns></returns>
        public bool GetIsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            // The answer comes straight from the proxy's security manager.
            return m_proxy.SecurityManager.IsPrivilegeGranted(privilege, privilegedEntityId, entityId);
        }

        /// <summary>
        /// Gets the user proxy according to the guid.
        /// </summary>
        /// <param name="userGuid">The user's guid.</param>
        /// <returns></returns>
        public ProxyBufferUser GetUser(Guid userGuid)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            var boUser = m_proxy.EntityManager.GetEntity<IBOUser>(userGuid, EntityType.User,
                                                                  ValidFlags.ValidUser | ValidFlags.ValidMandatory);
            if (boUser == null)
                return null;

            // The base PTZ priority is the user's security level; per-task overrides are added
            // next.
            var user = new ProxyBufferUser
            {
                Id = userGuid,
                PtzPriority = boUser.SecurityLevel,
                IsAdministrator = boUser.IsAdministrator,
                Name = boUser.Name,
            };

            // Each task-specific priority is narrowed to a byte before it is stored, so values
            // from 0 to 255 keep their value.
            foreach (var overriden in boUser.PtzPrioritiesRecursive)
                user.PtzPrioritiesOverride.Add(overriden.Task, (byte)overriden.Priority);

            return user;
        }

        /// <summary>
        /// Gets the video encoder device.
        /// </summary>
        /// <param name="videoEncoderDeviceGuid">The video encoder device guid.</param>
        /// <returns></returns>
        public ProxyBufferVideoEncoderDevice GetVideoEncoderDevice(Guid videoEncoderDeviceGuid)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            var boEncoderDevice = m_proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(videoEncoderDeviceGuid);
            if (boEncoderDevice == null)
                return null;

            // Same result as GetEncoder, except that the Id is the guid supplied by the caller.
            return new ProxyBufferVideoEncoderDevice
            {
                Id = videoEncoderDeviceGuid,
                CameraId = boEncoderDevice.CameraId,
            };
        }

        /// <summary>
        /// Determines whether PTZ audit log is enabled.
        /// </summary>
        /// <param name="ptzCommands">The PTZ commands.</param>
        public bool IsEnabledAuditLog(ActivityType ptzCommands)
        {
            var systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
            // No disposed check; a missing system configuration means auditing is treated as
            // disabled.
            return (systemConfiguration != null) && systemConfiguration.IsEnabledAuditLog(ptzCommands);
        }

        /// <summary>
        /// Sends a routable.
        /// </summary>
        /// <param name="e"></param>
        public void SendRoutable(Lantedor.Synergis.Routables.Routable e)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            // Events are routed as routables and actions through SendAction; any other routable
            // type is silently ignored.
            switch (e.RoutableType)
            {
                case Lantedor.Synergis.Routables.RoutableType.Event:
                    m_proxy.EventManager.SendRoutable(e);
                    break;

                case Lantedor.Synergis.Routables.RoutableType.Action:
                    // The cast relies on every routable of type Action being an Action instance.
                    m_proxy.EventManager.SendAction((Lantedor.Synergis.Routables.Actions.Action)e);
                    break;
            }
        }


        /// <summary>
        /// Update the PTZ Directory.
        /// </summary>
        /// <param name="cameras">Collection of camera to update</param>
        public void UpdateCameras(IEnumerable<ProxyBufferCamera> cameras)
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(GetType().Name);

            // All edits and the final datastore update run inside one work item on the entity
            // manager, and the cameras sequence is only enumerated when that work item runs.
            m_proxy.EntityManager.QueueAndWaitUpdateWorkItem(() =>
            {
                foreach (var boCamera in cameras)
                {
                    // Cameras that no longer exist in the entity manager are skipped without
                    // error.
                    var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(boCamera.Id);
                    if (camera != null)
                    {
                        // Only the four lock-related fields are written, between BeginEdit and
                        // EndEdit; other buffer fields such as delays or name are not written
                        // back.
                        camera.BeginEdit();
                        camera.LockingUserId = boCamera.LockingUserId;
                        camera.LockingUserAppId = boCamera.LockingUserAppId;
                        camera.LockState = boCamera.LockState;
                        camera.PtzLockStateTimeUp = boCamera.PtzLockTimeUp;
                        camera.EndEdit();
                    }
                }
                // A callback supplied at construction replaces the default SafeUpdateDS call, so
                // the caller then has to make sure the changes get saved.
                if (m_callbackDirectoryProxyUpdated != null)
                    m_callbackDirectoryProxyUpdated();
                else
                    m_proxy.EntityManager.SafeUpdateDS();
            });
        }
    }
}
