using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Routables;
using Lantedor.Threading.Tasks;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    /// <summary>
    /// Memory buffer containing frequently accessed PTZ data.
    /// </summary>
    public class ProxyBuffer : IDisposable
    {
        private readonly IPtzDataProxy m_ptzProxy;
        /// <summary>
        /// Cameras, encoders and users are each held in a CircularLinkedList created with 1000. The
        /// list object is also the lock for its own reads, lookups and event updates.
        /// </summary>
        private readonly CircularLinkedList<ProxyBufferCamera> m_cameras = new CircularLinkedList<ProxyBufferCamera>(1000);
        /// <summary>
        /// Cameras whose lock state or time-up changed locally since the last ReleaseProxyUpdates
        /// call. It is keyed by camera id and holds the cached instances themselves, not copies.
        /// </summary>
        private readonly Dictionary<Guid, ProxyBufferCamera> m_editedCameras = new Dictionary<Guid, ProxyBufferCamera>();
        private readonly CircularLinkedList<ProxyBufferVideoEncoderDevice> m_encoders = new CircularLinkedList<ProxyBufferVideoEncoderDevice>(1000);
        private readonly CircularLinkedList<ProxyBufferUser> m_users = new CircularLinkedList<ProxyBufferUser>(1000);
        private readonly object m_pendingUpdatesLock = new object();
        /// <summary>
        /// Snapshots waiting for the background write-back. Access goes only through
        /// m_pendingUpdatesLock, because the background task drains it while callers add to it.
        /// </summary>
        private readonly Dictionary<Guid, ProxyBufferCamera> m_pendingUpdates = new Dictionary<Guid, ProxyBufferCamera>();
        private bool m_proxyOnline;

        /// <summary>
        /// This object can be used to determine if the dispose method was already run or not.
        /// </summary>
        public bool IsDisposed { get; private set; }

        private ILogger Logger { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyBuffer"/> class.
        /// </summary>
        /// <param name="ptzProxy">IPtzDataProxy interface.</param>
        /// <param name="logger">Logger to log debug information.</param>
        public ProxyBuffer(IPtzDataProxy ptzProxy, ILogger logger)
        {
            Guard.ArgumentNotNull(ptzProxy, nameof(ptzProxy));

            // When no logger is given, the instance logger takes the fixed name; otherwise it
            // reuses the given logger's name.
            Logger = GlobalLogManager.CreateInstanceLogger(this, logger == null ? "PtzManagementProxyBuffer" : logger.Name);

            m_ptzProxy = ptzProxy;
            // The buffer starts out treated as online. Only the ConnectionLost and
            // ConnectionEstablished events change this afterwards.
            m_proxyOnline = true;

            m_ptzProxy.ConnectionEstablished += OnProxyConnectionEstablished;
            m_ptzProxy.ConnectionLost += OnProxyConnectionLost;
            m_ptzProxy.UserChanged += OnProxyUserChanged;
            m_ptzProxy.CameraChanged += OnProxyCameraChanged;
            m_ptzProxy.EncoderChanged += OnProxyEncoderChanged;
            m_ptzProxy.UserRemoved += OnProxyUserRemoved;
            m_ptzProxy.CameraRemoved += OnProxyCameraRemoved;
            m_ptzProxy.EncoderRemoved += OnProxyEncoderRemoved;
            m_ptzProxy.AllUserChanged += OnAllUserChanged;
        }

        /// <summary>
        /// One notice that covers all users drops the whole user cache. Each user is then fetched
        /// again on its next lookup.
        /// </summary>
        private void OnAllUserChanged(object sender, EventArgs e)
        {
            lock (m_users)
            {
                m_users.Clear();
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // A second call returns at once, so the handlers and the proxy are released only once.
            if (IsDisposed)
                return;
            try
            {
                m_ptzProxy.ConnectionEstablished -= OnProxyConnectionEstablished;
                m_ptzProxy.ConnectionLost -= OnProxyConnectionLost;
                m_ptzProxy.UserChanged -= OnProxyUserChanged;
                m_ptzProxy.CameraChanged -= OnProxyCameraChanged;
                m_ptzProxy.EncoderChanged -= OnProxyEncoderChanged;
                m_ptzProxy.UserRemoved -= OnProxyUserRemoved;
                m_ptzProxy.CameraRemoved -= OnProxyCameraRemoved;
                m_ptzProxy.EncoderRemoved -= OnProxyEncoderRemoved;
                m_ptzProxy.AllUserChanged -= OnAllUserChanged;

                m_ptzProxy.Dispose();
                ((IDisposable)Logger).Dispose();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception in Dispose Method.");
            }
            // Set even when the cleanup above throws, so a failing Dispose is not run again.
            IsDisposed = true;
        }

        /// <summary>
        /// Handles the CameraChanged event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CameraChangedEventArgs"/> instance containing the event data.</param>
        private void OnProxyCameraChanged(object sender, CameraChangedEventArgs e)
        {
            lock (m_cameras)
            {
                // Only a camera that is already cached is replaced. Change events for cameras that
                // are not cached are ignored, and such a camera is loaded fresh on its next
                // lookup.
                var indexOfCamera = m_cameras.IndexOf(cam => cam.Id == e.Camera.Id);
                if (indexOfCamera != -1)
                {
                    // Replacing the entry puts a new instance in the cache. The old instance may
                    // still sit in m_editedCameras with its local edits, and ReleaseProxyUpdates
                    // copies from m_editedCameras.
                    m_cameras[indexOfCamera] = e.Camera;
                }
            }
        }

        /// <summary>
        /// Handles the CameraRemoved event of the Proxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EntityDeletedEventArgs"/> instance containing the event data.</param>
        private void OnProxyCameraRemoved(object sender, EntityDeletedEventArgs e)
        {
            lock (m_cameras)
            {
                var indexOfCamera = m_cameras.IndexOf(cam => cam.Id == e.Entity);
                if (indexOfCamera != -1)
                {
                    m_cameras.RemoveAt(indexOfCamera);
                }
            }
        }

        /// <summary>
        /// Handles the ConnectionEstablished event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnProxyConnectionEstablished(object sender, EventArgs e)
        {
            // The whole cache is cleared before the buffer is marked online, since changes made
            // while disconnected were never reported. Every entry is reloaded on first use.
            FlushAll();
            m_proxyOnline = true;
        }

        /// <summary>
        /// Handles the ConnectionLost event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnProxyConnectionLost(object sender, EventArgs e)
        {
            m_proxyOnline = false;
        }

        /// <summary>
        /// Handles the EncoderChanged event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EncoderChangedEventArgs"/> instance containing the event data.</param>
        private void OnProxyEncoderChanged(object sender, EncoderChangedEventArgs e)
        {
            lock (m_encoders)
            {
                var indexOfEncoder = m_encoders.IndexOf(cam => cam.Id == e.Encoder.Id);
                if (indexOfEncoder != -1)
                {
                    m_encoders[indexOfEncoder] = e.Encoder;
                }
            }
        }

        /// <summary>
        /// Handles the EncoderRemoved event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EntityDeletedEventArgs"/> instance containing the event data.</param>
        private void OnProxyEncoderRemoved(object sender, EntityDeletedEventArgs e)
        {
            lock (m_encoders)
            {
                var indexOfCamera = m_encoders.IndexOf(cam => cam.Id == e.Entity);
                if (indexOfCamera != -1)
                {
                    m_encoders.RemoveAt(indexOfCamera);
                }
            }
        }

        /// <summary>
        /// Handles the UserChanged event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="UserChangedEventArgs"/> instance containing the event data.</param>
        private void OnProxyUserChanged(object sender, UserChangedEventArgs e)
        {
            // A change event without a user is ignored rather than comparing ids on null.
            if (e.User == null) return;

            lock (m_users)
            {
                var indexOfUser = m_users.IndexOf(u => u.Id == e.User.Id);
                if (indexOfUser != -1)
                {
                    m_users[indexOfUser] = e.User;
                }
            }
        }

        /// <summary>
        /// Handles the UserRemoved event of the m_ptzProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EntityDeletedEventArgs"/> instance containing the event data.</param>
        private void OnProxyUserRemoved(object sender, EntityDeletedEventArgs e)
        {
            lock (m_users)
            {
                var indexOfUser = m_users.IndexOf(u => u.Id == e.Entity);
                if (indexOfUser != -1)
                {
                    m_users.RemoveAt(indexOfUser);
                }
            }
        }

        /// <summary>
        /// Indicates whether the camera exists.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>True the camera with the specified GUID exists, False otherwise.</returns>
        public bool CameraExists(Guid cameraId)
        {
            return GetCamera(cameraId) != null;
        }

        /// <summary>
        /// Clears the entire buffer, which is normally expected to be up to date. 
        /// </summary>
        public void FlushAll()
        {
            // Each collection is cleared under its own lock, one at a time, so readers can see
            // some caches already cleared and others not yet.
            lock (m_users)
                m_users.Clear();

            lock (m_cameras)
                m_cameras.Clear();

            lock (m_editedCameras)
                m_editedCameras.Clear();

            lock (m_encoders)
                m_encoders.Clear();
        }

        /// <summary>
        /// Gets the camera encoder id.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The encoder id of the camera specified.</returns>
        public Guid GetCameraEncoderId(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            return camera != null ? camera.EncoderId : Guid.Empty;
        }

        /// <summary>
        /// Gets the camera idle action.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The PTZ IdleActionType of the camera specified.</returns>
        public PtzIdleActionType GetCameraIdleAction(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            // An unknown camera reports the enum's default value, the same as a camera with no
            // idle action set.
            return camera?.IdleAction ?? default(PtzIdleActionType);
        }

        /// <summary>
        /// Gets the idle action number to execute upon timeout.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>Idle action number</returns>
        public int GetCameraIdleActionNumber(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            return camera?.IdleActionNumber ?? 0;
        }

        /// <summary>
        /// Gets the camera idle delay after which the camera is released to an available user.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The camera idle delay.</returns>
        public TimeSpan GetCameraIdleDelay(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            // When the camera cannot be found, the defaults from Constants are used instead of a
            // zero delay.
            return camera?.IdleDelay ?? Constants.DefaultCameraIdleDelay;
        }

        /// <summary>
        /// Gets the camera lock delay. If the camera is locked for longer than the delay, the camera is released to an available user.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The camera lock delay.</returns>
        public TimeSpan GetCameraLockDelay(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            return camera?.LockDelay ?? Constants.DefaultCameraLockDelay;
        }

        /// <summary>
        /// Gets the camera time up.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>DateTime specifying the time out value.</returns>
        public DateTime GetCameraTimeUp(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            // DateTime.MinValue means no time-up is known for the camera.
            return camera?.PtzLockTimeUp ?? DateTime.MinValue;
        }

        /// <summary>
        /// Gets the name of the camera.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The name of the camera specified.</returns>
        public string GetCameraName(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            return camera != null ? camera.Name : string.Empty;
        }

        /// <summary>
        /// Returns a camera encoder with the specified encoder guid. 
        /// Tries to find the encoder from the in memory encoders, if not it retrieves it form the server and adds it to the in memory encoders.
        /// </summary>
        /// <param name="encoderId">Camera encoder GUID.</param>
        /// <returns>ProxyBufferVideoEncoderDevice containing the camera encoder information.</returns>
        public ProxyBufferVideoEncoderDevice GetEncoder(Guid encoderId)
        {
            lock (m_encoders)
            {
                var encoder = m_encoders.FirstOrDefault(enc => enc.Id == encoderId);
                if (encoder != null) return encoder;
                // On a cache miss the encoder is fetched while the lock is held. Other encoder
                // lookups therefore wait for the remote call, but the same encoder is never added
                // twice.
                encoder = m_ptzProxy.GetVideoEncoderDevice(encoderId);
                if (encoder != null) m_encoders.Add(encoder);

                return encoder;
            }
        }

        /// <summary>
        /// Gets the lock state of the camera.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>PtzLockState.</returns>
        public PtzLockState GetLockState(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            // A missing camera reports the default lock state. IsLocked treats that state as
            // unlocked.
            return camera?.LockState ?? default(PtzLockState);
        }

        /// <summary>
        /// Gets the user locking the camera.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The guid of the user locking the specified camera.</returns>
        public Guid GetUserLockingCamera(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            return camera?.LockingUserId ?? Guid.Empty;
        }

        /// <summary>
        /// Gets the user application locking the camera.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>The guid of the user login session locking the specified camera.</returns>
        public Guid GetUserAppLockingCamera(Guid cameraId)
        {
            var camera = GetCamera(cameraId);
            return camera?.LockingUserAppId ?? Guid.Empty;
        }

        /// <summary>
        /// Gets the user priority. The user priority is a value from 0 to Constants.MaxPriority. Zero being the highest priority.
        /// </summary>
        /// <param name="userId">User GUID.</param>
        /// <returns>The user priority specific to the user.</returns>
        public byte GetUserPriority(Guid userId)
        {
            var user = GetUser(userId);
            // An unknown user gets 254. Zero is the highest priority, so 254 ranks such a user
            // near the bottom.
            return user?.PtzPriority ?? (byte)254;
        }

        /// <summary>
        /// Gets the user priority, taking into account the user priority override. 
        /// The user priority is a value from 0 to Constants.MaxPriority. Zero being the highest priority.
        /// </summary>
        /// <param name="userId">User GUID.</param>
        /// <param name="cameraId">The camera GUID.</param>
        /// <returns>The user applicable priority towards the specified camera.</returns>
        public byte GetUserPriority(Guid userId, Guid cameraId)
        {
            var user = GetUser(userId);
            var camera = GetCamera(cameraId);

            if (user != null)
            {
                // A priority set directly for this camera wins over one set for any of its
                // hierarchical parents.
                if (user.PtzPrioritiesOverride.ContainsKey(cameraId))
                    return user.PtzPrioritiesOverride[cameraId];

                // When more than one parent has an override, the first matching entry in the
                // dictionary's enumeration order is used, not the nearest parent.
                if (camera != null && user.PtzPrioritiesOverride.Keys.Any(x => camera.HierarchicalParents.Any(p => p == x)))
                    return user.PtzPrioritiesOverride.First(x => camera.HierarchicalParents.Exists(p => p == x.Key)).Value;

                // Without a matching override, the user's general priority applies. A user that
                // cannot be found gets 254, the same as in the single-argument overload.
                return user.PtzPriority;
            }
            return 254;
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <param name="userId">User GUID.</param>
        /// <returns>The name of the user specified.</returns>
        public string GetUserName(Guid userId)
        {
            var user = GetUser(userId);
            return user != null ? user.Name : string.Empty;
        }

        /// <summary>
        /// Gets the application info.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>ApplicationInfo for the given application id</returns>
        public ProxyBufferApplicationInfo GetApplicationInfo(Guid applicationId)
        {
            return m_ptzProxy.GetApplicationInfo(applicationId);
        }

        /// <summary>
        /// Indicates whether the camera is locked by another user.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <param name="userId">User GUID.</param>
        /// <returns>True if the camera is locked by another user, False otherwise.</returns>
        public bool IsCameraLockedByAnotherUser(Guid cameraId, Guid userId)
        {
            var lockingUserId = GetUserLockingCamera(cameraId);
            // An empty locking id means nobody holds the lock, so this returns false for every
            // user in that case.
            return lockingUserId != Guid.Empty && lockingUserId != userId;
        }

        /// <summary>
        /// Indicates whether the camera is currently locked.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <returns>True if the camera is locked, False otherwise.</returns>
        public bool IsLocked(Guid cameraId)
        {
            return GetLockState(cameraId) != default(PtzLockState);
        }

        /// <summary>
        /// Gets if the privilege is granted to the user for a given PTZ entity.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <param name="privilegedEntityId">ID of the privileged entity.</param>
        /// <param name="entityId">The PTZ entity ID.</param>
        /// <returns>True if the privilege is granted. False otherwise.</returns>
        public bool IsPrivilegeGranted(Privilege privilege, Guid privilegedEntityId, Guid entityId)
        {
            // Answers are cached per user, then per privilege, then per entity. Only the first
            // question for each pair goes to the proxy, and the cached answer lasts until that
            // user is dropped from the cache.
            var user = GetUser(privilegedEntityId);
            // A user that cannot be resolved is denied. The privilege map is changed under its
            // own lock.
            if (user == null)
                return false;

            lock (user.Privileges)
            {
                if (!user.Privileges.TryGetValue(privilege, out var entityList))
                {
                    entityList = new Dictionary<Guid, bool>();
                    user.Privileges.Add(privilege, entityList);
                }

                if (!entityList.TryGetValue(entityId, out var isPrivilegeGranted))
                {
                    isPrivilegeGranted = m_ptzProxy.GetIsPrivilegeGranted(privilege, privilegedEntityId, entityId);
                    entityList.Add(entityId, isPrivilegeGranted);
                }

                return isPrivilegeGranted;
            }
        }

        /// <summary>
        /// Returns true when Proxy proxy is online, false otherwise.
        /// </summary>
        public bool IsProxyOnline()
        {
            return m_proxyOnline;
        }

        /// <summary>
        /// Indicates if the Audit log is enabled for PTZ log commands.
        /// </summary>
        /// <param name="ptzCommands">Activity types to send to the log.</param>
        public bool IsEnabledAuditLog(ActivityType ptzCommands)
        {
            return m_ptzProxy.IsEnabledAuditLog(ptzCommands);
        }

        /// <summary>
        /// Sends a specified routable.
        /// </summary>
        /// <param name="routable">The routable to send.</param>
        public void SendRoutable(Routable routable)
        {
            m_ptzProxy.SendRoutable(routable);
        }

        /// <summary>
        /// Sets the camera time up.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <param name="timeUp">The time up.</param>
        public void SetCameraTimeUp(Guid cameraId, DateTime timeUp)
        {
            var camera = GetCamera(cameraId);
            if (camera == null)
                return;

            // The camera is marked for write-back only when the value really changes. Setting the
            // same time-up again queues nothing.
            if (camera.PtzLockTimeUp != timeUp)
            {
                camera.PtzLockTimeUp = timeUp;
                lock (m_editedCameras)
                {
                    if (!m_editedCameras.ContainsKey(camera.Id))
                    {
                        m_editedCameras.Add(camera.Id, camera);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the camera lock state.
        /// </summary>
        /// <param name="cameraId">Camera GUID.</param>
        /// <param name="lockState">State of the lock.</param>
        /// <param name="userId">User GUID.</param>
        /// <param name="userAppId">User login session GUID.</param>
        public void UpdateCameraLockState(Guid cameraId, PtzLockState lockState, Guid userId, Guid userAppId)
        {
            var camera = GetCamera(cameraId);
            if (camera == null)
                return;

            // Any one of the three fields changing is enough to queue the camera. When all three
            // match, nothing is written back.
            if (camera.LockState != lockState || camera.LockingUserId != userId || camera.LockingUserAppId != userAppId)
            {
                camera.LockState = lockState;
                camera.LockingUserId = userId;
                camera.LockingUserAppId = userAppId;
                // The cached instance is edited in place and registered once. Later edits before
                // ReleaseProxyUpdates go out in the same update.
                lock (m_editedCameras)
                {
                    if (!m_editedCameras.ContainsKey(camera.Id))
                    {
                        m_editedCameras.Add(camera.Id, camera);
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether the user exists.
        /// </summary>
        /// <param name="userId">User GUID.</param>
        /// <returns>True if the user exists, False otherwise.</returns>
        public bool UserExists(Guid userId)
        {
            return GetUser(userId) != null;
        }

        public bool IsAdmin(Guid userId)
        {
            ProxyBufferUser user = GetUser(userId);
            // An unknown user is never an administrator.
            return user == null ? false : user.IsAdministrator;
        }

        public string GetDescriptionHelper(List<DescriptionParameter> parameters, int template)
        {
            return m_ptzProxy.GetDescriptionHelper(parameters, template);
        }

        /// <summary>
        /// Moves edits made since the last call into the pending set and writes them back on a
        /// background task. Each pending entry is a copy made with the ProxyBufferCamera copy
        /// constructor, so later edits to the cached camera do not leak into a batch that is
        /// already queued.
        /// </summary>
        internal void ReleaseProxyUpdates()
        {
            if (m_editedCameras.Count > 0)
            {
                bool startTask = false;

                lock (m_pendingUpdatesLock)
                {
                    // A task is started only when the pending set was empty before this call. If a
                    // task has been started but has not yet drained the set, the new cameras are
                    // added to its batch rather than starting a second writer.
                    startTask = m_pendingUpdates.Count == 0;

                    lock (m_editedCameras)
                    {
                    foreach(var camera in m_editedCameras)
                    {
                        // Indexing by camera id means a camera edited again before the batch is
                        // taken keeps only its newest copy. For example, two calls that edit the
                        // same camera queue one update, not two.
                        m_pendingUpdates[camera.Key] = new ProxyBufferCamera(camera.Value);
                    }

                    m_editedCameras.Clear();                    
                    }
                }

                if (startTask)
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            List<ProxyBufferCamera> camerasToUpdate = null;

                            // The batch is taken and the set cleared under the same lock, so a
                            // camera queued after this point goes to the next task. That next task
                            // starts because the set is empty again.
                            lock (m_pendingUpdatesLock)
                            {
                                camerasToUpdate = m_pendingUpdates.Values.ToList();
                                m_pendingUpdates.Clear();
                            }

                            // Exceptions from the write-back are caught and dropped, and the batch
                            // has already been removed from the pending set, so a failed update is
                            // not retried from here.
                            if (camerasToUpdate.Count > 0)
                                m_ptzProxy.UpdateCameras(camerasToUpdate);
                        }
                        catch(Exception)
                        {
                        }
                    }).FireAndForget();
                }
            }
        }

        /// <summary>
        /// Returns the cached camera or loads and caches it from the proxy. It returns null when
        /// the proxy does not know the id, and misses are not cached, so each lookup of an unknown
        /// id asks the proxy again.
        /// </summary>
        private ProxyBufferCamera GetCamera(Guid cameraId)
        {
            lock (m_cameras)
            {
                var camera = m_cameras.FirstOrDefault(cam => cam.Id == cameraId);
                if (camera != null) return camera;
                camera = m_ptzProxy.GetCamera(cameraId);
                if (camera != null) m_cameras.Add(camera);

                return camera;
            }
        }

        /// <summary>
        /// Works the same way as GetCamera for users: a cache hit is returned as is, a miss is
        /// fetched under the lock, and a null result is not stored.
        /// </summary>
        private ProxyBufferUser GetUser(Guid userId)
        {
            lock (m_users)
            {
                var user = m_users.FirstOrDefault(u => u.Id == userId);
                if (user != null) return user;
                user = m_ptzProxy.GetUser(userId);
                if (user != null) m_users.Add(user);

                return user;
            }
        }
    }
}
