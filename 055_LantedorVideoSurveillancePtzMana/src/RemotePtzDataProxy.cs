namespace Lantedor.VideoSurveillance.PtzManagement
{
    using Lantedor.Diagnostics.Logging;
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
    using Lantedor.Synergis.Routables;
    using Lantedor.Synergis.Routables.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Lantedor.Synergis.Common.Interfaces.User;
    using Lantedor.Synergis.Common.Interfaces;

    /// <summary>
    /// Class used to create a remote data proxy
    /// </summary>
    public class RemotePtzDataProxy : LantedorService, IPtzDataProxy
    {
        //---------------------------------------------------------------------
        // Private Fields
        //---------------------------------------------------------------------
        System.Action m_callbackDirectoryProxyUpdated;

        //---------------------------------------------------------------------
        // Protected Fields
        //---------------------------------------------------------------------
        IDatastoreProxy m_proxy;

        //---------------------------------------------------------------------
        // Constructors and Destructors
        //---------------------------------------------------------------------

        /// <summary>
        /// Construct a PtzDataProxy given the Synergis client proxy and the callback to execute 
        /// when the directory proxy is updated.
        /// </summary>
        /// <param name="proxy">The proxy</param>
        public RemotePtzDataProxy(IDatastoreProxy proxy) :
            this(proxy, null)
        {
        }

        /// <summary>
        /// Construct a PtzDataProxy given the Synergis client proxy and the callback to execute 
        /// when the directory proxy is updated.
        /// </summary>
        /// <param name="proxy">The proxy</param>
        /// <param name="callbackDirectoryProxyUpdated">The callback when the directory proxy is updated</param>
        public RemotePtzDataProxy(IDatastoreProxy proxy, System.Action callbackDirectoryProxyUpdated)
        {
            m_proxy = proxy;
            m_callbackDirectoryProxyUpdated = callbackDirectoryProxyUpdated;


            // Log off and log on on the proxy
            m_proxy.LoggedOff += this.OnProxyLoggedOff;
            // Connection state events are forwarded unchanged as ConnectionLost and
            // ConnectionEstablished.
            m_proxy.LoggedOn += this.OnProxyLoggedOn;

            // For remove we will have to use routables to know what entity is being deleted. 
            m_proxy.EntityManager.EntityRemoved += this.OnEntityRemoved;
            // Subscribing here means the proxy must already hold a usable EntityManager when this
            // object is built.
            m_proxy.EntityManager.EntityInvalidated += this.OnEntityInvalidated;
        }

        //---------------------------------------------------------------------
        // Events
        //---------------------------------------------------------------------

        /// <summary>
        /// Event raised when the camera is added, removed or updated
        /// </summary>
        public event CameraChangedEventHandler CameraChanged;

        /// <summary>
        /// Event raised when a camera is removed
        /// </summary>
        public event EntityDeletedEventHandler CameraRemoved;

        /// <summary>
        /// Event raised when the proxy is logged on
        /// </summary>
        public event EventHandler ConnectionEstablished;

        /// <summary>
        /// Event raised when the connection to the directory is lost. 
        /// </summary>
        public event EventHandler ConnectionLost;

        /// <summary>
        /// Event raised when the encoder is added, removed or updated
        /// </summary>
        public event EncoderChangedEventHandler EncoderChanged;


        /// <summary>
        /// Event raised when an encoder is removed
        /// </summary>
        public event EntityDeletedEventHandler EncoderRemoved;


        /// <summary>
        /// Event raised when all users need to be refreshed
        /// </summary>
        public event EventHandler AllUserChanged;

        /// <summary>
        /// Event raised when the user are added, removed or updated
        /// </summary>
        public event UserChangedEventHandler UserChanged;


        /// <summary>
        /// Event raised when a user is removed
        /// </summary>
        public event EntityDeletedEventHandler UserRemoved;


        //---------------------------------------------------------------------
        // Protected Methods
        //---------------------------------------------------------------------

        /// <summary>
        /// remote object is destroyed when the service is stopped.
        /// </summary>
        protected override void OnDispose()
        {
            // Only the entity manager handlers are removed; the LoggedOn and LoggedOff
            // subscriptions made in the constructor stay attached.
            if (m_proxy != null && m_proxy.EntityManager != null)
            {
                m_proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
                m_proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            }

            // Clearing the proxy means any later call that skips the IsDisposed check fails with a
            // null reference.
            m_proxy = null;
            m_callbackDirectoryProxyUpdated = null;
        }

        //---------------------------------------------------------------------
        // Private Methods
        //---------------------------------------------------------------------

        /// <summary>
        /// Callback on entity update
        /// </summary>
        /// <param name="sender">The proxy class that triggered the event</param>
        /// <param name="args">The event parameters</param>
        void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs args)
        {
            try
            {
                // Ignore local updates
                if (args.IsLocalUpdate)
                {
                    return;
                }

                // This throw is caught by the outer handler below, so a disposed instance silently
                // stops reacting to invalidations instead of failing the caller.
                if (this.IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().Name);
                }

                (m_proxy.EntityManager as IWorkItemQueuer).QueueUpdateWorkItem(() =>
                {
                    // Exceptions inside the queued item are caught here because the outer try only
                    // covers queueing, not execution.
                    try
                    {
                        // All User means that we can not determine any Id from the LockEvent (ex: Unlock all user and a user get his PTZ release)
                        // In this case a server wide refresh of the user is needed
                        var allUser = args.Updates.Any(update =>
                                (update.EntityType == EntityType.Camera && (((update.ValidFlag) & ValidFlags.ValidCameraLock) != ValidFlags.None)) ||
                                (update.EntityType == EntityType.System && (((update.ValidFlag) & ValidFlags.ValidOutOfBounds) != ValidFlags.None))
                        );

                        // Cameras are refetched when either out-of-bounds or PTZ data changed; a
                        // lock-only camera change does not land here but sets allUser instead.
                        var updateCameras = args.Updates.Where(update => update.EntityType == EntityType.Camera && (update.ValidFlag & (ValidFlags.ValidOutOfBounds | ValidFlags.ValidPtz)) != ValidFlags.None).ToArray();

                        var updateUsers = args.Updates.Where(update => update.EntityType == EntityType.User && (update.ValidFlag & ValidFlags.ValidOutOfBounds) != ValidFlags.None).ToArray();

                        var updateEncoders = args.Updates.Where(update => update.EntityType == EntityType.VideoEncoderDevice && (update.ValidFlag & ValidFlags.ValidOutOfBounds) != ValidFlags.None).ToArray();

                        var entityQuery = new EntityGuidQuery();

                        // All camera, encoder and user guids go into one query so the datastore is
                        // hit once before any event reads from the cache.
                        foreach (var updateCamera in updateCameras)
                        {
                            // The camera query asks for the same flags GetCamera later reads,
                            // idle data included, so the getters below find the entity already loaded.
                            entityQuery.AddQuery(updateCamera.EntityGuid, EntityType.Camera, ValidFlags.ValidOutOfBounds | ValidFlags.ValidCameraLock | ValidFlags.ValidPtz | ValidFlags.ValidUserWrite | ValidFlags.ValidCameraPtzIdle);
                        }

                        foreach (var updateEncoder in updateEncoders)
                        {
                            entityQuery.AddQuery(updateEncoder.EntityGuid, EntityType.VideoEncoderDevice, ValidFlags.ValidOutOfBounds);
                        }

                        // When a full user refresh follows, querying single users here would only
                        // duplicate the work done by the all-user query.
                        if (!allUser)
                        {
                            foreach (var updateUser in updateUsers)
                            {
                                entityQuery.AddQuery(updateUser.EntityGuid, EntityType.User, ValidFlags.ValidOutOfBounds);
                            }
                        }

                        // This must run before the events are raised, otherwise the handlers'
                        // calls to GetCamera, GetEncoder and GetUser could read stale cached data.
                        m_proxy.EntityManager.ExecuteEntityQuery(entityQuery);

                        foreach (var updateCamera in updateCameras)
                        {
                            if (this.CameraChanged != null)
                            {
                                // GetCamera returns null when the camera is not in the datastore,
                                // so handlers can receive event args carrying a null camera.
                                this.CameraChanged(this, new CameraChangedEventArgs(GetCamera(updateCamera.EntityGuid)));
                            }
                        }

                        foreach (var updateEncoder in updateEncoders)
                        {
                            if (this.EncoderChanged != null)
                            {
                                var ptzEncoder = GetEncoder(updateEncoder.EntityGuid);
                                // Unlike cameras and users, an encoder that can no longer be read
                                // raises no event at all.
                                if (ptzEncoder != null)
                                {
                                    this.EncoderChanged(this, new EncoderChangedEventArgs(ptzEncoder));
                                }
                            }
                        }

                        // A camera lock change or a system out-of-bounds change cannot name the
                        // user involved, so every user is reloaded and one AllUserChanged replaces
                        // the per-user events.
                        if (allUser)
                        {
                            var entityGuids = m_proxy.EntityManager.GetEntityList(EntityType.User);
                            var queryAllUser = new EntityGuidQuery();
                            // User-write data is requested here, unlike the per-user query above,
                            // because GetUser reads it when handlers rebuild their users.
                            entityGuids.ForEach(p => queryAllUser.AddQuery(p, EntityType.User, ValidFlags.ValidUserWrite | ValidFlags.ValidOutOfBounds));
                            m_proxy.EntityManager.ExecuteEntityQuery(queryAllUser);

                            if (this.AllUserChanged != null)
                            {
                                this.AllUserChanged.Raise(this, EventArgs.Empty);
                            }
                        }
                        else
                        {
                            foreach (var user in updateUsers)
                            {
                                if (this.UserChanged != null)
                                {
                                    this.UserChanged(this, new UserChangedEventArgs(GetUser(user.EntityGuid)));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures after the connection drops are expected and are not logged;
                        // only errors while logged on are traced.
                        if (m_proxy.IsLoggedOn)
                        {
                            this.ServiceLogger.TraceError(ex, string.Format("exception caught in OnEntityInvalidated.  Details: {0}", ex.Message));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // After disposal m_proxy is null, so this check can itself throw out of the
                // handler.
                if (m_proxy.IsLoggedOn)
                {
                    this.ServiceLogger.TraceError(ex, string.Format("exception caught in OnEntityInvalidated.  Details: {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Generates an event upon the deletion of an BOEntity
        /// </summary>
        /// <param name="sender">IDatastoreProxy</param>
        /// <param name="e">Event Arg</param>
        void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Unlike OnEntityInvalidated, this throw is not caught and reaches whoever raised
            // EntityRemoved.
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Entity types other than user, camera and encoder are ignored.
            foreach (var update in e.Updates)
            {
                switch (update.EntityType)
                {
                    case EntityType.User:
                        if (UserRemoved != null)
                        {
                            UserRemoved(this, new EntityDeletedEventArgs(update.EntityGuid));
                        }
                        break;
                    case EntityType.Camera:
                        if (CameraRemoved != null)
                        {
                            CameraRemoved(this, new EntityDeletedEventArgs(update.EntityGuid));
                        }
                        break;
                    case EntityType.VideoEncoderDevice:
                        if (EncoderRemoved != null)
                        {
                            EncoderRemoved(this, new EntityDeletedEventArgs(update.EntityGuid));
                        }
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Notify on proxy fail
        /// </summary>
        /// <param name="sender">The proxy</param>
        /// <param name="e">Event args</param>
        void OnProxyLoggedOff(object sender, System.EventArgs e)
        {
            if (this.ConnectionLost != null)
            {
                this.ConnectionLost(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notify on proxy control recovery
        /// </summary>
        /// <param name="sender">The proxy</param>
        /// <param name="e">Event args</param>
        void OnProxyLoggedOn(object sender, System.EventArgs e)
        {
            if (this.ConnectionEstablished != null)
            {
                this.ConnectionEstablished(this, EventArgs.Empty);
            }
        }

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------

        /// <summary>
        /// Return the application information
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <returns>The application information</returns>
        public ProxyBufferApplicationInfo GetApplicationInfo(Guid applicationId)
        {
            IBOApplication application = m_proxy.EntityManager.GetEntity<IBOApplication>(applicationId);

            if (application != null)
            {
                return new ProxyBufferApplicationInfo(application.AppType, application.ApplicationVersion, application.MachineName);
            }

            // An unknown application yields an Undefined placeholder with empty version and
            // machine name instead of null.
            return new ProxyBufferApplicationInfo(ApplicationType.Undefined, string.Empty, string.Empty);
        }

        /// <summary>
        /// Get the camera in the datastore
        /// </summary>
        /// <param name="cameraGuid">The camera id</param>
        /// <returns>The camera</returns>
        public ProxyBufferCamera GetCamera(Guid cameraGuid)
        {

            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // This uses the same flags queried in OnEntityInvalidated, so after that query the
            // entity is served from the cache.
            var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid, EntityType.Camera, ValidFlags.ValidOutOfBounds | ValidFlags.ValidCameraLock | ValidFlags.ValidPtz | ValidFlags.ValidUserWrite | ValidFlags.ValidCameraPtzIdle);

            if (camera == null)
            {
                return null;
            }

            var hierarchicalParents = new List<Guid>();
            // The list is filled in place through the ref argument, so it starts empty and holds
            // every ancestor of the camera.
            camera.GetAllHierarchicalParents(ref hierarchicalParents);
            return new ProxyBufferCamera
            {
                Id = cameraGuid,
                LockState = camera.LockState,
                LockingUserId = camera.LockingUserId,
                LockingUserAppId = camera.LockingUserAppId,
                LockDelay = new TimeSpan(camera.PtzLockDelay * TimeSpan.TicksPerSecond),
                IdleDelay = new TimeSpan(camera.PtzIdleDelay * TimeSpan.TicksPerSecond),
                PtzLockTimeUp = camera.PtzLockStateTimeUp,
                Name = camera.Name,
                IdleAction = camera.PtzIdleAction,
                IdleActionNumber = camera.PtzIdleActionNumber,
                EncoderId = camera.VideoEncoderDevice,
                HierarchicalParents = hierarchicalParents
            };
        }

        /// <summary>
        /// Build a localized descriptive string for an event based on a list of parameters as well as a value to 
        /// identify the template to use
        /// </summary>
        /// <param name="parameters">The parameters to insert into the description string.</param>
        /// <param name="template">An identifying value of the string template</param>
        /// <returns>A localized string contained</returns>
        public string GetDescriptionHelper(List<DescriptionParameter> parameters, int template)
        {
            try
            {
                var parameterList = new List<Synergis.Common.Interfaces.Parameter>();
                foreach (DescriptionParameter paramValue in parameters)
                {
                    var parameter = new Synergis.Common.Interfaces.Parameter(paramValue.ParameterValue, paramValue.KeepCurentFormat);
                    parameterList.Add(parameter);
                }

                // Any failure while building or serializing the description gives an empty string
                // instead of an exception.
                return m_proxy.EventManager.BuildDescriptionHelper(parameterList, template).Serialize();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Return an encoder object for the encoder id specified
        /// </summary>
        /// <param name="encoderGuid">The encoder's unique id</param>
        /// <returns>The encoder</returns>
        public ProxyBufferVideoEncoderDevice GetEncoder(Guid encoderGuid)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            var encoder = m_proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(encoderGuid);
            if (encoder == null)
            {
                return null;
            }

            return new ProxyBufferVideoEncoderDevice
            {
                Id = encoder.EntityGuid,
                CameraId = encoder.CameraId
            };
        }

        /// <summary>
        /// Get if the privilege is granted on an entityId
        /// </summary>
        /// <param name="privilege">PrivilegeGuid</param>
        /// <param name="privilegedEntityId">The entity that holds the privilege</param>
        /// <returns>Is privilege granted</returns>
        public bool GetIsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            return m_proxy.SecurityManager.IsPrivilegeGranted(privilege, privilegedEntityId, entityId);
        }

        /// <summary>
        /// Return a user object for the user id specified
        /// </summary>
        /// <param name="userGuid">The user's unique id</param>
        /// <returns>The user</returns>
        public ProxyBufferUser GetUser(Guid userGuid)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Out-of-bounds and user-write data are requested because the user fields below depend
            // on them.
            var user = m_proxy.EntityManager.GetEntity<IBOUser>(userGuid, EntityType.User, ValidFlags.ValidOutOfBounds | ValidFlags.ValidUserWrite);

            if (user == null)
            {
                return null;
            }

            var result = new ProxyBufferUser
            {
                Id = userGuid,
                PtzPriority = user.SecurityLevel,
                IsAdministrator = user.IsAdministrator,
                Name = user.Name
            };

            foreach (IPtzPriority item in user.PtzPrioritiesRecursive)
            {
                // The priority is narrowed to a byte, so values above 255 wrap around, and a
                // repeated task throws from Add if the collection is a dictionary.
                result.PtzPrioritiesOverride.Add(item.Task, (byte)item.Priority);
            }

            return result;
        }

        /// <summary>
        /// Return an encoder object for the encoder device id specified
        /// </summary>
        /// <param name="videoEncoderDeviceGuid">The encoder's unique id</param>
        /// <returns>The video encoder device</returns>
        public ProxyBufferVideoEncoderDevice GetVideoEncoderDevice(Guid videoEncoderDeviceGuid)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            var encoderDevice = m_proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(videoEncoderDeviceGuid);
            if (encoderDevice == null)
            {
                return null;
            }

            return new ProxyBufferVideoEncoderDevice
            {
                Id = videoEncoderDeviceGuid,
                CameraId = encoderDevice.CameraId
            };
        }

        /// <summary>
        /// Verify if AuditLog enabled for PtzCommands
        /// </summary>
        /// <param name="ptzCommands"></param>
        /// <returns></returns>
        public bool IsEnabledAuditLog(ActivityType ptzCommands)
        {
            // When no system configuration is loaded, auditing reports as disabled.
            var systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
            return systemConfiguration != null && systemConfiguration.IsEnabledAuditLog(ptzCommands);
        }

        /// <summary>
        /// Send a generic routable via the proxy
        /// </summary>
        /// <param name="e">The routable event to send</param>
        public void SendRoutable(Routable e)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Routable types other than event and action are dropped without notice.
            if (e.RoutableType == RoutableType.Event)
            {
                m_proxy.EventManager.SendRoutable(e);
            }
            else if (e.RoutableType == RoutableType.Action)
            {
                // An action routable is assumed to be an Actions.Action instance; any other type
                // throws an InvalidCastException here.
                m_proxy.EventManager.SendAction((Synergis.Routables.Actions.Action)e);
            }
        }

        /// <summary>
        /// Update a list of cameras at once.  Once the update is complete, the refresh event will be 
        /// raised if the camera has changed as a result of the modification
        /// </summary>
        /// <param name="cameras">List of camera to update</param>
        public void UpdateCameras(IEnumerable<ProxyBufferCamera> cameras)
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // Caller expects a synchronous DS update. In case of conflict when updating we need to detect the conflict earlier.
            (m_proxy.EntityManager as IWorkItemQueuer).QueueAndWaitUpdateWorkItem(() =>
            {
                // Process all camera a the same time as we donnot have a batch update and if we get an unexpected consequence
                // we donnot want other in a invalid state.
                foreach (var camera in cameras)
                {
                    var cameraDatastore = m_proxy.EntityManager.GetEntity<IBOCamera>(camera.Id);
                    if (cameraDatastore != null)
                    {
                        // The lock fields are written between BeginEdit and EndEdit so they are
                        // applied as one edit.
                        cameraDatastore.BeginEdit();
                        cameraDatastore.LockingUserId = camera.LockingUserId;
                        cameraDatastore.LockingUserAppId = camera.LockingUserAppId;
                        cameraDatastore.LockState = camera.LockState;
                        cameraDatastore.PtzLockStateTimeUp = camera.PtzLockTimeUp;


                        cameraDatastore.EndEdit();
                    }
                }

                // A supplied callback replaces SafeUpdateDS, so that callback is responsible for
                // pushing the edits to the datastore.
                if (m_callbackDirectoryProxyUpdated != null)
                {
                    m_callbackDirectoryProxyUpdated();
                }
                else
                {
                    m_proxy.EntityManager.SafeUpdateDS();
                }
                // Update should raise the entity invalidate and trigger the refresh event.
            });
        }

    }
}
