/*
 * Validates PTZ commands from users against camera and user existence, privileges, user priority
 * and the camera's lock state, then tracks per-camera deadlines in sorted lists keyed by UTC
 * ticks. ValidatePtzCommand runs under m_ptzManagementSynch. It handles explicit lock commands
 * through ModifyExplicitLockState and resolves conflicts with the current locker by priority or
 * admin status. Accepted commands go through ExecuteCommandManagement, which sets the Keepalive
 * lock, raises events and resets the idle, implicit-lock and zoom timers. A one-second,
 * non-repeating timer runs OnTimerTick under the same lock to act on expired deadlines and to drop
 * cameras left inactive too long, then re-arms itself. GetLockState rebuilds missing timers from
 * the buffered time-up values, and every event goes both to ProxyBuffer.SendRoutable and to
 * EventSent subscribers.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Timer = System.Timers.Timer;


namespace Lantedor.VideoSurveillance.PtzManagement
{
    /// <summary>
    /// Class used to manage PTZ devices
    /// </summary>
    public class PtzManagementAgent : IPtzManagementAgent, IDisposable
    {
        /// <summary>
        /// PTZ commands to take into account in the activity log.
        /// </summary>
        private static readonly HashSet<PtzCommandType> ActivityCommand = new HashSet<PtzCommandType>();

        /// <summary>
        /// Idle deadlines: the key is the UTC tick at which a camera counts as idle, and the value
        /// is its camera id. An expired entry raises PtzStopped and the idle action, and it also
        /// unlocks the camera when implicit locks are disabled. Commands that must not reset idle
        /// park the camera at long.MaxValue, which never expires.
        /// </summary>
        private readonly MultiKeySortedList<long, Guid> m_idleTimers = new MultiKeySortedList<long, Guid>();
        /// <summary>
        /// Implicit lock deadlines, used only when PtzImplicitLockTimeout is positive: each is the
        /// time of the last resetting command plus that timeout. An expired entry unlocks the
        /// camera unless it is explicitly Locked.
        /// </summary>
        private readonly MultiKeySortedList<long, Guid> m_implicitLocks = new MultiKeySortedList<long, Guid>();
        /// <summary>
        /// Explicit lock deadlines, set by SetExplicitLock or rebuilt by GetLockState; when one
        /// expires, the tick unlocks the camera if it is still Locked.
        /// </summary>
        private readonly MultiKeySortedList<long, Guid> m_lockTimers = new MultiKeySortedList<long, Guid>();
        /// <summary>
        /// UTC ticks of the last accepted command per camera. The tick's inactivity sweep reads it,
        /// and GetLockState uses it to rebuild implicit deadlines; UnlockCamera removes the
        /// camera's entry.
        /// </summary>
        private readonly Dictionary<Guid, long> m_lastCommands = new Dictionary<Guid, long>();
        
        /// <summary>
        /// Guards every timer list and m_lastCommands across the timer thread and callers of
        /// ValidatePtzCommand; GetLockState takes it again from inside locked code, which Monitor
        /// locks allow on the same thread.
        /// </summary>
        private readonly object m_ptzManagementSynch = new object();

        /// <summary>
        /// Zoom deadlines: ZoomOut sets now plus the camera idle delay, and ZoomIn parks the camera
        /// at long.MaxValue, so ZoomByUserStopped fires only once that delay has passed after a
        /// zoom-out.
        /// </summary>
        private readonly MultiKeySortedList<long, Guid> m_zoomTimers = new MultiKeySortedList<long, Guid>();

        // Number of user commands in PTZCommandType.
        private const int PtzCommandCount = 78;
        /// <summary>
        /// Non-repeating timer. OnTimerTick re-arms it in its finally block, so two ticks never run
        /// at once and each pass starts about one second after the last one ends.
        /// </summary>
        private readonly Timer m_timer;

        /// <summary>
        /// Fixed grace period of 30 seconds, added on top of the idle or implicit timeout before
        /// the inactivity sweep drops a camera.
        /// </summary>
        private static readonly long PtzLockTimeout;

        /// <summary>
        /// Read once from configuration; zero or less turns off m_implicitLocks and leaves release
        /// of implicit locks to the idle timers.
        /// </summary>
        private static readonly long PtzImplicitLockTimeout;

        //Use to broadcast events to the SDK.
        public EventHandler<PtzEventArgs> EventSent;
        /// <summary>
        /// Set once by Dispose; OnTimerTick checks it so a tick that fires after disposal does no
        /// work.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Stays null when no root logger is given, so every trace path checks it first; Dispose
        /// also sets it back to null.
        /// </summary>
        private ILogger m_logger;

        //Used to request the action to run when a camera becomes idle.
        public EventHandler<EventArgs<IPtzCommand>> PtzActionOnIdle;

        /// <summary>
        /// Static initialization of class
        /// </summary>
        static PtzManagementAgent()
        {
            // 30 seconds at 10,000,000 ticks per second gives 300,000,000 ticks.
            PtzLockTimeout = new TimeSpan(0, 0, 30).Ticks;
            // For example, a configured value of 60 seconds gives 600,000,000 ticks; a configured
            // 0 disables implicit locking.
            PtzImplicitLockTimeout = new TimeSpan(0, 0, PtzConfigurationSection.Default.ImplicitLockTimeoutSeconds).Ticks;

            // Use reflection to find all commands qualifying as activity
            foreach (var fieldInfo in typeof(PtzCommandType).GetFields())
            {
                // Only enum fields marked with PtzActivityAttribute are read, so the enum's
                // non-constant instance field is never passed to GetValue(null). Membership in
                // this set decides whether a command raises PtzActivated.
                if (fieldInfo.GetCustomAttributes(typeof(PtzActivityAttribute), false).Length > 0)
                {
                    // Static enum fields hold their boxed value, read with a null instance and
                    // unboxed to PtzCommandType.
                    ActivityCommand.Add((PtzCommandType)fieldInfo.GetValue(null));
                }
            }
        }

        /// <summary>
        /// Initialization of the PTZ Management Agent from DataStore proxy
        /// </summary>
        public PtzManagementAgent(IDatastoreProxy proxy, System.Action callbackDirectoryProxyUpdated, ILogger rootLogger) :
                this(new PtzDataProxy(proxy, callbackDirectoryProxyUpdated), rootLogger)
        {

        }

        /// <summary>
        /// Initialization of the PTZ Management Agent from a PTZ data proxy
        /// </summary>
        public PtzManagementAgent(IPtzDataProxy ptzSource, ILogger rootLogger)
        {
            // Without a root logger, m_logger stays null and the agent runs silently.
            if (rootLogger != null)
            {
                m_logger = GlobalLogManager.CreateInstanceLogger(this, rootLogger.Name);
            }


            // ProxyBuffer is created before the timer starts, because OnTimerTick reads it from
            // the first tick onward.
            ProxyBuffer = new ProxyBuffer(ptzSource, m_logger);

            m_timer = new Timer();
            m_timer.Elapsed += OnTimerTick;
            // With AutoReset off, the timer fires once per Start; the finally block of OnTimerTick
            // restarts it after each pass.
            m_timer.AutoReset = false;
            // Interval in milliseconds, so deadlines are checked about once per second and can
            // fire up to a second late.
            m_timer.Interval = 1000;
            m_timer.Start();
        }

        /// <summary>
        /// Return a copy of the idle timers timestamp and guid value
        /// </summary>
        /// <returns>MultiKeySortedList</returns>
        public MultiKeySortedList<long, Guid> IdleTimersCopy
        {
            get
            {
                // The copy is made under the same lock the tick uses, so the caller gets a
                // snapshot no tick can change halfway.
                lock (m_ptzManagementSynch)
                {
                    return m_idleTimers.Copy();
                }
            }
        }

        /// <summary>
        /// Return a copy of the lock timers timestamp and guid value
        /// </summary>
        /// <returns>MultiKeySortedList</returns>
        public MultiKeySortedList<long, Guid> LockTimersCopy
        {
            get
            {
                // Same snapshot pattern as IdleTimersCopy, for explicit lock deadlines.
                lock (m_ptzManagementSynch)
                {
                    return m_lockTimers.Copy();
                }
            }
        }

        /// <summary>
        /// Return the buffer associated with this PtzManagementAgent
        /// </summary>
        /// <returns>ProxyBuffer</returns>
        public ProxyBuffer ProxyBuffer { get; private set; }

        /// <summary>
        /// Return a copy of the zoom timers timestamp and guid value
        /// </summary>
        /// <returns>MultiKeySortedList</returns>
        public MultiKeySortedList<long, Guid> ZoomTimersCopy
        {
            get
            {
                // Same snapshot pattern as IdleTimersCopy, for zoom deadlines.
                lock (m_ptzManagementSynch)
                {
                    return m_zoomTimers.Copy();
                }
            }
        }

        /// <summary>
        /// Dispose the PTZ Object properly
        /// </summary>
        public void Dispose()
        {
            // Managed cleanup runs here; suppressing finalization then keeps the finalizer from
            // calling Dispose(false) again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Allows a PTZ object to be properly disposed
        /// </summary>
        /// <param name="disposing">Is this object in the middle of being disposed.</param> 
        protected virtual void Dispose(bool disposing)
        {
            // Later calls do nothing, so Dispose can be called more than once.
            if (!m_disposed)
            {
                // Managed members are touched only on the explicit Dispose path; the finalizer
                // path only marks the object disposed.
                if (disposing)
                {
                    if (m_timer != null)
                    {
                        // Need dispose timer explicitly
                        m_timer.Elapsed -= OnTimerTick;
                        // Disposing the timer after unhooking the handler stops further ticks from
                        // reaching this object.
                        m_timer.Dispose();
                    }

                    if (m_logger != null)
                    {
                        m_logger.Dispose();
                        m_logger = null;
                    }

                    if (ProxyBuffer != null)
                    {
                        ProxyBuffer.Dispose();
                        // ProxyBuffer is set to null, so any tick still in progress after this
                        // point would fail on it and be caught by the tick's exception handler.
                        ProxyBuffer = null;
                    }
                }
                // Set on both the Dispose and the finalizer path, which OnTimerTick checks at its
                // start.
                m_disposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called; it passes false, so no managed members are
        /// released here.
        /// </summary>
        ~PtzManagementAgent()
        {
            // To make sure dispose is called by the GC.
            Dispose(false);
        }
        /// <summary>
        /// Timer method
        /// </summary>
        private void OnTimerTick(object sender, ElapsedEventArgs args)
        {
            try
            {
                // An early return still goes through the finally block below, which calls Start on
                // the timer.
                if (m_disposed)
                    return;

                // One timestamp is used for every list in this pass, so all four timer lists and
                // the sweep agree on what has expired.
                long ticks = DateTime.UtcNow.Ticks;
                lock (m_ptzManagementSynch)
                {
                    // Zoom expiry raises ZoomByUserStopped with the user and application currently
                    // holding the camera lock, not the user who zoomed.
                    HandleExpiredTimers(ticks, m_zoomTimers, cam => RaisePtzZoomStopped(
                        cam,
                        ProxyBuffer.GetUserLockingCamera(cam),
                        ProxyBuffer.GetUserName(ProxyBuffer.GetUserLockingCamera(cam)),
                        ProxyBuffer.GetUserAppLockingCamera(cam)));

                    if (PtzImplicitLockTimeout > 0)
                    {
                        // Implicit lock expiry unlocks the camera and clears its buffered time-up,
                        // but only when the camera is not explicitly Locked, because an explicit
                        // lock outlives implicit inactivity.
                        HandleExpiredTimers(ticks, m_implicitLocks, cam =>
                        {
                            if (GetLockState(cam) != PtzLockState.Locked)
                            {
                                UnlockCamera(cam);
                                ProxyBuffer.SetCameraTimeUp(cam, DateTime.MinValue);
                            }
                        });
                    }

                    // Idle expiry always raises PtzStopped, which may also request the configured
                    // idle action. When implicit locks are enabled, release is left to
                    // m_implicitLocks and the callback returns here.
                    HandleExpiredTimers(ticks, m_idleTimers, cam =>
                    {
                        RaisePtzStopped(cam);

                        if (PtzImplicitLockTimeout > 0)
                            return;

                        if (GetLockState(cam) != PtzLockState.Locked)
                        {
                            UnlockCamera(cam);
                            ProxyBuffer.SetCameraTimeUp(cam, DateTime.MinValue);
                        }
                    });

                    // Lock expiry unlocks only when the camera is still Locked; a camera that was
                    // cleared or overridden in the meantime is left alone.
                    HandleExpiredTimers(ticks, m_lockTimers, cam =>
                    {
                        var oldState = GetLockState(cam);
                        if (oldState == PtzLockState.Locked)
                        {
                            TraceInformation(string.Format("Lock Timer Up. CameraId = {0}, UserId = {1}, UserAppId = {2}, OldLockState = {3}, NewLockState = {4}", cam, ProxyBuffer.GetUserLockingCamera(cam), ProxyBuffer.GetUserAppLockingCamera(cam), oldState, PtzLockState.Unlocked));
                            UnlockCamera(cam);
                            ProxyBuffer.SetCameraTimeUp(cam, DateTime.MinValue);
                        }
                    });

                    // Cameras to unlock are gathered first because UnlockCamera removes entries
                    // from m_lastCommands, which cannot change while it is being enumerated.
                    var exitTimers = new List<Guid>();
                    
                    foreach (var lastCommand in m_lastCommands)
                    {
                        // Time since the last accepted command on this camera, in ticks.
                        var inactiveAmount = ticks - lastCommand.Value;
                        // For example, with a 60-second implicit timeout, a camera is dropped
                        // after more than 90 seconds (60 + 30 grace) without an accepted command.
                        var timeout = PtzImplicitLockTimeout;
                        if (timeout <= 0)
                        {
                            // If we're not using the idle as the implicit lock timeout, then we use the camera idle delay
                            timeout = ProxyBuffer.GetCameraIdleDelay(lastCommand.Key).Ticks;
                        }

                        if (inactiveAmount > (PtzLockTimeout + timeout))
                        {
                            // Reads the raw buffered state rather than GetLockState, so no timers
                            // are rebuilt for a camera that is about to be dropped.
                            var oldLockState = ProxyBuffer.GetLockState(lastCommand.Key);

                            if (m_logger != null)
                            {
                                m_logger.TraceWarning("No PTZ activity for too long. Dropping implicit lock. CameraId = {0}, UserId = {1}, UserAppId = {2}, OldLockState = {3}, NewLockState = {4}", lastCommand.Key, ProxyBuffer.GetUserLockingCamera(lastCommand.Key), ProxyBuffer.GetUserAppLockingCamera(lastCommand.Key), oldLockState, PtzLockState.Unlocked);
                            }

                            // Explicitly Locked cameras are only logged; they stay in
                            // m_lastCommands and are checked again on every tick until their lock
                            // timer releases them.
                            if (oldLockState != PtzLockState.Locked)
                            {
                                if (PtzImplicitLockTimeout > 0)
                                {
                                    // Pending implicit, idle and zoom deadlines are removed, so no
                                    // PtzStopped or zoom-stop event fires later for a camera
                                    // dropped this way.
                                    m_implicitLocks.RemoveValue(lastCommand.Key);
                                }
                                m_idleTimers.RemoveValue(lastCommand.Key);
                                m_zoomTimers.RemoveValue(lastCommand.Key);
                                exitTimers.Add(lastCommand.Key);
                                ProxyBuffer.SetCameraTimeUp(lastCommand.Key, DateTime.MinValue);
                            }
                        }
                    }
                    foreach (var exitTimer in exitTimers)
                    {
                        UnlockCamera(exitTimer);
                    }

                    // Called once, after every lock state change in this pass, in the same way
                    // ValidatePtzCommand calls it after executing a command.
                    ProxyBuffer.ReleaseProxyUpdates();
                }
            }
            catch (Exception ex)
            {
                // Logging is wrapped in its own try block so a failing logger cannot skip the
                // finally block that re-arms the timer.
                try
                {
                    if (m_logger != null)
                    {
                        m_logger.TraceWarning(ex, "Exception in OnTimerTick");
                    }
                }
                catch
                {
                }
            }
            finally
            {
                // This is the only place the timer is re-armed after the constructor, so it must
                // run after every pass, including failed ones.
                m_timer.Start();
            }
        }

        /// <summary>
        /// Parses the timers and the corresponding guids and executes the action specified on the corresponding guid 
        /// </summary>
        /// <param name="currentTicks">Current UTC ticks</param>
        /// <param name="timers">timers and guids as a MultiKeySortedList</param>
        /// <param name="f">Action to perform on obtained guids</param> 
        private static void HandleExpiredTimers(long currentTicks, MultiKeySortedList<long, Guid> timers, Action<Guid> f)
        {
            // Counts the leading entries whose deadline has passed. The list is read in ascending
            // key order, so the first future key ends the scan. Each key can hold several cameras,
            // and the callback runs for every one of them. Example: with keys [100, 200, 300] and
            // currentTicks 250, the callback runs for the cameras at 100 and 200, j becomes 2, and
            // two removals at index 0 leave [300].
            var j = 0;

            foreach (var kv in timers)
            {
                if (kv.Key <= currentTicks)
                {
                    foreach (var cam in kv.Value)
                    {
                        f(cam);
                    }
                    j++;
                }
                else
                {
                    break;
                }
            }

            // Removal is deferred until the enumeration ends, and it always takes the front entry,
            // which is the earliest deadline, j times.
            while (j-- > 0)
            {
                timers.RemoveAt(0);
            }
        }

        /// <summary>
        /// Clears all internal timers.
        /// </summary>
        public void FlushAll()
        {
            // Clears the idle, lock and zoom timers and the last-command times under the tick's
            // lock, then flushes the proxy buffer's state.
            lock (m_ptzManagementSynch)
            {
                m_idleTimers.Clear();
                m_lockTimers.Clear();
                m_zoomTimers.Clear();
                m_lastCommands.Clear();
                ProxyBuffer.FlushAll();
            }
        }

        /// <summary>
        /// Method to actuate with state machine context
        /// </summary>
        /// <param name="ptzCommand">a PTZCommand</param>
        public PtzManagementCommandStatus ValidatePtzCommand(IPtzCommand ptzCommand)
        {
            // These guards throw before the try block, so invalid arguments reach the caller as
            // exceptions rather than as InternalError.
            Guard.ArgumentNotNull(ptzCommand, "ptzCommand");
            Guard.NotEmptyGuid(ptzCommand.UserId, "ptzCommand.UserId");
            Guard.NotEmptyGuid(ptzCommand.CameraId, "ptzCommand.CameraId");

            try
            {
                // Synchronize with OnTimerTick
                lock (m_ptzManagementSynch)
                {
                    // An unknown camera is reported as DataPending while the proxy is offline,
                    // because the data may still be arriving; once it is online, the camera is
                    // reported as CameraNotFound.
                    if (!ProxyBuffer.CameraExists(ptzCommand.CameraId))
                    {
                        if (!ProxyBuffer.IsProxyOnline())
                            return PtzManagementCommandStatus.DataPending;
                        return PtzManagementCommandStatus.CameraNotFound;
                    }

                    // Found internal user ???
                    if (IsSystemUser(ptzCommand.UserId))
                    {
                        // Yes: if camera is locked by explicit, then is explicit by system
                        if (ProxyBuffer.IsCameraLockedByAnotherUser(ptzCommand.CameraId, ptzCommand.UserId)
                            && GetLockState(ptzCommand.CameraId) == PtzLockState.Locked)
                        {
                            return PtzManagementCommandStatus.LockedByOtherUser;
                        }
                        return PtzManagementCommandStatus.Ok;
                    }
                    else
                    {
                        // No: validate user
                        if (!ProxyBuffer.UserExists(ptzCommand.UserId))
                        {
                            if (!ProxyBuffer.IsProxyOnline())
                                return PtzManagementCommandStatus.DataPending;
                            return PtzManagementCommandStatus.UserNotFound;
                        }

                        // command override explicit lock
                        if (CheckIfCommandIsOverrideLockAndUserIsTheOneExplicitlyLockingCamera(ptzCommand.UserId, ptzCommand.CameraId, ptzCommand.CommandType))
                        {
                            ProxyBuffer.UpdateCameraLockState(ptzCommand.CameraId, PtzLockState.Unlocked, Guid.Empty, Guid.Empty);
                            return PtzManagementCommandStatus.Ok;
                        }

                        // User has privilege?
                        if (!CheckIfUserHasPrivilegeForCommand(ptzCommand.UserId, ptzCommand.CameraId, ptzCommand.CommandType))
                        {
                            return PtzManagementCommandStatus.Unauthorized;
                        }

                        // lock (command = setLock & clearLock)
                        if (CheckCommandIsSetOrClearExplicitLock(ptzCommand.CommandType))
                        {
                            RaisePtzLocked(ptzCommand.CameraId, ptzCommand.UserId, ProxyBuffer.GetUserName(ptzCommand.UserId), ptzCommand.UserAppId);
                            return ModifyExplicitLockState(ptzCommand.CameraId, ptzCommand.UserId, ptzCommand.UserAppId, ptzCommand.CommandType);
                        }

                        // if camera is being locked or modified
                        if (ProxyBuffer.IsCameraLockedByAnotherUser(ptzCommand.CameraId, ptzCommand.UserId))
                        {
                            var userLockCameraId = ProxyBuffer.GetUserLockingCamera(ptzCommand.CameraId);

                            // prevent execution when UserId is not given and camera is explicit lock
                            if (userLockCameraId.Equals(Guid.Empty) || ptzCommand.UserId.Equals(Guid.Empty))
                            {
                                return PtzManagementCommandStatus.InternalError;
                            }

                            // A smaller priority number outranks a larger one. Example: a
                            // requester with priority 1 facing a locker with priority 3 passes the
                            // test, because 1 < 3.
                            var userLockCameraPriority = ProxyBuffer.GetUserPriority(userLockCameraId, ptzCommand.CameraId);
                            var userPriority = ProxyBuffer.GetUserPriority(ptzCommand.UserId, ptzCommand.CameraId);
                            var cameraLockState = GetLockState(ptzCommand.CameraId);

                            //Test if camera is locked by explicit
                            if ((userPriority < userLockCameraPriority) ||
                                (ProxyBuffer.IsAdmin(ptzCommand.UserId) && !ProxyBuffer.IsAdmin(userLockCameraId)))
                            {
                                // Even an outranking user cannot take over an explicit Locked lock
                                // with an ordinary command; the refusal is written to the activity
                                // trail when auditing is enabled.
                                if (cameraLockState == PtzLockState.Locked)
                                {
                                    if (ProxyBuffer.IsEnabledAuditLog(ActivityType.PtzCommand))
                                    {
                                        LogPTZFailedLockedCommandInActivityTrail(ptzCommand, userLockCameraId);
                                    }
                                    return PtzManagementCommandStatus.LockedByOtherUser;
                                }
                                else
                                {
                                    // An implicit lock is taken over. PtzActivated is raised here
                                    // for activity commands, and ExecuteCommandManagement then
                                    // moves ownership to the requester.
                                    if (QualifiesAsPtzActivity(ptzCommand.CommandType))
                                    {
                                        // Camera is implicit lock; Set implicit lock time to current time
                                        RaisePtzActivated(ptzCommand.CameraId, ptzCommand.UserId, ProxyBuffer.GetUserName(ptzCommand.UserId), ptzCommand.UserAppId);
                                    }
                                }
                            }
                            else
                            {
                                if (ProxyBuffer.IsEnabledAuditLog(ActivityType.PtzCommand))
                                {
                                    LogPTZFailedLockedCommandInActivityTrail(ptzCommand, userLockCameraId);
                                }
                                // The requester is refused: LockedByOtherUser for an explicit
                                // lock, or LowerPriorityThanOtherUser for a Keepalive or Timer
                                // lock.
                                return cameraLockState == PtzLockState.Locked ? PtzManagementCommandStatus.LockedByOtherUser : PtzManagementCommandStatus.LowerPriorityThanOtherUser;
                            }
                        }

                        // Accepted commands record the new owner and timers, and buffered proxy
                        // updates are released before the status is returned.
                        PtzManagementCommandStatus status = ExecuteCommandManagement(ptzCommand);
                        ProxyBuffer.ReleaseProxyUpdates();
                        return status;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the lock is traced and turned into InternalError; the lock
                // is released as the method leaves.
                TraceError(string.Format("ValidatePtzCommand problem:\r\n{0}", ex));
                return PtzManagementCommandStatus.InternalError;
            }
        }

        /// <summary>
        /// Check if the command issued is to set a type of Explicit Lock
        /// </summary>
        private static bool CheckCommandIsSetOrClearExplicitLock(PtzCommandType command)
        {
            if (command == PtzCommandType.SetExplicitLock ||
                command == PtzCommandType.ClearExplicitLock)
                return true;
            return false;
        }

        /// <summary>
        /// Check if the user is a system user
        /// </summary>
        private static bool IsSystemUser(IEquatable<Guid> userId)
        {
            // True only for the Guids.Service identity; the Guid argument is boxed to
            // IEquatable<Guid> for this comparison.
            return userId.Equals(Guids.Service);
        }

        #region Check privilege and camera lock

        /// <summary>
        /// Decides whether a user may set or clear an explicit lock. It returns Ok when the camera
        /// is unlocked, held by the same user, or held by someone the user outranks. Unlike the
        /// ordinary command path, an outranking user may override an explicit Locked lock here.
        /// </summary>
        private PtzManagementCommandStatus CheckCameraIsLockedByHigherUser(Guid cameraId, Guid userId)
        {
            var cameraLockState = GetLockState(cameraId);

            //Test if camera is not locked by anybody
            if (cameraLockState == PtzLockState.Unlocked)
            {
                return PtzManagementCommandStatus.Ok; // No other user.
            }

            var userLockCameraId = ProxyBuffer.GetUserLockingCamera(cameraId);
            if (userId == userLockCameraId)
            {
                return PtzManagementCommandStatus.Ok; // Camera being locked by himself
            }

            // A lock with no recorded owner cannot be ranked against, so it is reported as
            // InternalError.
            if (userLockCameraId == Guid.Empty)
            {
                // This should not happen.
                TraceInformation("Problem finding user locking the camera.");
                return PtzManagementCommandStatus.InternalError;
            }

            // Both users must be known so that their priorities can be compared on this camera.
            if (!ProxyBuffer.UserExists(userId) || !ProxyBuffer.UserExists(userLockCameraId))
            {
                return PtzManagementCommandStatus.UserNotFound;
            }

            var userPriority = ProxyBuffer.GetUserPriority(userId, cameraId);
            var userLockCameraPriority = ProxyBuffer.GetUserPriority(userLockCameraId, cameraId);

            // Verify who has the highest priority: current user or the user having the camera's lock.
            switch (cameraLockState)
            {
                case PtzLockState.Locked:
                    // Example: priority 2 against a locker with priority 5 gives Ok, while
                    // priority 5 against 2 gives LockedByOtherUser, unless the requester is an
                    // admin and the locker is not.
                    if ((userPriority < userLockCameraPriority) ||
                        (ProxyBuffer.IsAdmin(userId) && !ProxyBuffer.IsAdmin(userLockCameraId)))
                    {
                        return PtzManagementCommandStatus.Ok;
                    }
                    else
                    {
                        return PtzManagementCommandStatus.LockedByOtherUser;
                    }
                case PtzLockState.Keepalive:
                case PtzLockState.Timer:
                    // Implicit lock states use the same ranking, but a loss is reported as
                    // LowerPriorityThanOtherUser instead.
                    if ((userPriority < userLockCameraPriority) ||
                        (ProxyBuffer.IsAdmin(userId) && !ProxyBuffer.IsAdmin(userLockCameraId)))
                    {
                        return PtzManagementCommandStatus.Ok;
                    }
                    else
                    {
                        return PtzManagementCommandStatus.LowerPriorityThanOtherUser;
                    }
                // Any lock state other than the four handled here is reported as InternalError.
                default:
                    TraceInformation("In CheckCameraIsLockedByHigherUser: This should never happen.");
                    return PtzManagementCommandStatus.InternalError;
            }
        }

        private bool CheckIfUserHasPrivilegeForCommand(Guid userId, Guid cameraId, PtzCommandType command)
        {
            // A command type with no associated privilege returns null and is allowed; otherwise
            // the privilege must be granted to this user on this camera.
            Privilege? privilege = command.GetAssociatedPrivilege();
            return privilege == null 
                || ProxyBuffer.IsPrivilegeGranted(privilege.Value, userId, cameraId);
        }

        #endregion

        /// <summary>
        /// Check if the command is an override command and the user override is the one explicit locking the camera
        /// </summary>
        private bool CheckIfCommandIsOverrideLockAndUserIsTheOneExplicitlyLockingCamera(Guid userId, Guid cameraId, PtzCommandType command)
        {
            // True only for ClearExplicitLock sent by the user currently recorded as the camera's
            // locker.
            return command == PtzCommandType.ClearExplicitLock && ProxyBuffer.GetUserLockingCamera(cameraId) == userId;
        }

        /// <summary>
        /// Execute command management
        /// </summary>
        /// <param name="ptzCommand">a Command received by Omnicast</param>
        /// <returns>All errors that occurs because of commands</returns>
        private PtzManagementCommandStatus ExecuteCommandManagement(IPtzCommand ptzCommand)
        {
            // Reads the lock state through GetLockState, which may first expire a stale lock or
            // rebuild missing timers.
            var oldLockState = GetLockState(ptzCommand.CameraId);
            // An explicit Locked state is kept as it is; any other state becomes Keepalive owned
            // by the sender. Example: a Timer or Unlocked camera becomes Keepalive.
            PtzLockState newLockState = oldLockState == PtzLockState.Locked ? PtzLockState.Locked : PtzLockState.Keepalive;

            TraceInformation(string.Format("ExecuteCommandManagement. CameraId = {0}, OldLockState = {1}, NewLockState = {2}", ptzCommand.CameraId, oldLockState, newLockState));
            
            ProxyBuffer.UpdateCameraLockState(ptzCommand.CameraId, newLockState, ptzCommand.UserId, ptzCommand.UserAppId);

            // Until a command starts an idle timer for a camera, every activity command raises
            // PtzActivated. The timer started at the end of this method, even one parked at
            // long.MaxValue, stops further PtzActivated events until that timer expires or is
            // removed.
            if (!IsIdleDelayOn(ptzCommand.CameraId))
            {
                if (QualifiesAsPtzActivity(ptzCommand.CommandType))
                {
                    // Camera is implicit lock; Set implicit lock time to current time
                    RaisePtzActivated(ptzCommand.CameraId, ptzCommand.UserId, ProxyBuffer.GetUserName(ptzCommand.UserId), ptzCommand.UserAppId);
                }
            }

            // Audit entries are written only for the command types that CheckCommandForActivityLog
            // handles.
            if (ProxyBuffer.IsEnabledAuditLog(ActivityType.PtzCommand))
            {
                // Log insert the command in the activity trail.
                CheckCommandForActivityLog(ptzCommand);
            }

            // The zoom start event and its trace happen only when no zoom timer is pending. After
            // ZoomIn the timer is parked at long.MaxValue, so repeated zooms stay silent until a
            // ZoomOut deadline passes.
            if (ptzCommand.CommandType == PtzCommandType.ZoomIn || ptzCommand.CommandType == PtzCommandType.ZoomOut)
            {
                if (!IsZoomDelayOn(ptzCommand.CameraId))
                {
                    if (ptzCommand.CommandType == PtzCommandType.ZoomIn)
                    {
                        RaisePtzZoomEvent(ptzCommand.CameraId, ptzCommand.UserId, ProxyBuffer.GetUserName(ptzCommand.UserId), ptzCommand.UserAppId);
                    }

                    LogAuditTrail(ptzCommand);
                }

                // Runs for every zoom command, so a later ZoomIn parks again a deadline set by an
                // earlier ZoomOut.
                StartResetZoomTimer(ptzCommand.CameraId, ptzCommand.CommandType);
            }

            // Runs after the lock state update, because StartResetIdleTimer reads the lock state
            // to decide whether to write the time-up.
            StartResetIdleTimer(ptzCommand.CameraId, ptzCommand.CommandType);

            // Recorded for every accepted command, including those that do not reset idle, so the
            // inactivity sweep in OnTimerTick measures from here.
            m_lastCommands[ptzCommand.CameraId] = DateTime.UtcNow.Ticks;

            return PtzManagementCommandStatus.Ok;
        }

        /// <summary>
        /// Builds at most one activity trail entry for the listed command types and sends it only
        /// when one was built; other command types send nothing.
        /// </summary>
        private void CheckCommandForActivityLog(IPtzCommand ptzCommand)
        {
            var insertTrailActivityAction = new InsertActivityTrailsAction();
            var info = ProxyBuffer.GetApplicationInfo(ptzCommand.UserAppId);
            
            // Zoom1To1 and WakeAuxAction have no case in GetRelatedResourceTemplateId, so they get
            // the default template id of 0.
            switch (ptzCommand.CommandType)
            {
                // Camera command with 1 parameter
                case PtzCommandType.GuardTourStop:
                case PtzCommandType.Login:
                case PtzCommandType.SendUserMessage:
                case PtzCommandType.Home:
                case PtzCommandType.WakeAuxAction:
                    {
                        // The one-parameter description uses Parameter1 as its only substitution
                        // value.
                        var ptzCommandLog = new ActivityTrailInfo()
                        {
                            InitiatorEntityName = ProxyBuffer.GetUserName(ptzCommand.UserId),
                            InitiatorEntityId = ptzCommand.UserId,
                            InitiatorEntityType = EntityType.User,
                            InitiatorEntityVersion = string.Empty,
                            Activity = ActivityType.PtzCommand,

                            // Audit trail should not reflect the execution of this command.
                            Event = EventType.NoEvent,

                            Description =
                                ProxyBuffer.GetDescriptionHelper(new List<DescriptionParameter>() { new DescriptionParameter(true, ptzCommand.Parameter1) }, GetRelatedResourceTemplateId(
                                    ptzCommand.CommandType)),

                            ImpactedEntityId = ptzCommand.CameraId,
                            ImpactedEntityName = ProxyBuffer.GetCameraName(ptzCommand.CameraId),
                            ImpactedEntityType = EntityType.Camera,
                            ImpactedEntityVersion = string.Empty,

                            Machine = info.MachineName,
                            ApplicationType = info.Type,
                            ApplicationVersion = info.Version
                        };
                        insertTrailActivityAction.InsertList.Add(ptzCommandLog);
                        break;
                    }

                // Camera command with no parameters
                case PtzCommandType.GotoPreset:
                case PtzCommandType.ZoomPosition:
                case PtzCommandType.Zoom1To1:
                    {
                        // The no-parameter description passes an empty parameter list to
                        // GetDescriptionHelper.
                        var ptzCommandLog = new ActivityTrailInfo()
                        {
                            InitiatorEntityName = ProxyBuffer.GetUserName(ptzCommand.UserId),
                            InitiatorEntityId = ptzCommand.UserId,
                            InitiatorEntityType = EntityType.User,
                            InitiatorEntityVersion = string.Empty,
                            Activity = ActivityType.PtzCommand,

                            // Audit trail should not reflect the execution of this command.
                            Event = EventType.NoEvent,

                            Description =
                                ProxyBuffer.GetDescriptionHelper(new List<DescriptionParameter>(), GetRelatedResourceTemplateId(
                                    ptzCommand.CommandType)),

                            ImpactedEntityId = ptzCommand.CameraId,
                            ImpactedEntityName = ProxyBuffer.GetCameraName(ptzCommand.CameraId),
                            ImpactedEntityType = EntityType.Camera,
                            ImpactedEntityVersion = string.Empty,

                            Machine = info.MachineName,
                            ApplicationType = info.Type,
                            ApplicationVersion = info.Version
                        };
                        insertTrailActivityAction.InsertList.Add(ptzCommandLog);
                        break;
                    }

                // Camera command with 2 parameters
                case PtzCommandType.Back:
                    {
                        // The Back description substitutes Parameter1 and then Parameter2, in that
                        // order.
                        var ptzCommandLog = new ActivityTrailInfo()
                        {
                            InitiatorEntityName = ProxyBuffer.GetUserName(ptzCommand.UserId),
                            InitiatorEntityId = ptzCommand.UserId,
                            InitiatorEntityType = EntityType.User,
                            InitiatorEntityVersion = string.Empty,
                            Activity = ActivityType.PtzCommand,

                            // Audit trail should not reflect the execution of this command.
                            Event = EventType.NoEvent,

                            Description =
                                ProxyBuffer.GetDescriptionHelper(new List<DescriptionParameter> { new DescriptionParameter(true, ptzCommand.Parameter1), new DescriptionParameter(true, ptzCommand.Parameter2) }, GetRelatedResourceTemplateId(
                                    ptzCommand.CommandType)),

                            ImpactedEntityId = ptzCommand.CameraId,
                            ImpactedEntityName = ProxyBuffer.GetCameraName(ptzCommand.CameraId),
                            ImpactedEntityType = EntityType.Camera,
                            ImpactedEntityVersion = string.Empty,

                            Machine = info.MachineName,
                            ApplicationType = info.Type,
                            ApplicationVersion = info.Version
                        };
                        insertTrailActivityAction.InsertList.Add(ptzCommandLog);
                        break;
                    }
            }

            // Stays empty for unlisted command types, in which case nothing is sent.
            if (insertTrailActivityAction.InsertList.Count != 0)
            {
                ProxyBuffer.SendRoutable(insertTrailActivityAction);
            }
        }

        /// <summary>
        /// Records a command refused because another user holds the camera. The description's only
        /// parameter is the lock holder's name, looked up from lockedByUser.
        /// </summary>
        private void LogPTZFailedLockedCommandInActivityTrail(IPtzCommand ptzCommand, Guid lockedByUser)
        {
            var insertTrailActivityAction = new InsertActivityTrailsAction();
            var info = ProxyBuffer.GetApplicationInfo(ptzCommand.UserAppId);

            // Fields match CheckCommandForActivityLog, except that the description uses a fixed
            // template id.
            var ptzCommandLog = new ActivityTrailInfo()
            {
                InitiatorEntityName = ProxyBuffer.GetUserName(ptzCommand.UserId),
                InitiatorEntityId = ptzCommand.UserId,
                InitiatorEntityType = EntityType.User,
                InitiatorEntityVersion = string.Empty,
                Activity = ActivityType.PtzCommand,

                // Audit trail should not reflect the execution of this command.
                Event = EventType.NoEvent,

                Description =
                    ProxyBuffer.GetDescriptionHelper(new List<DescriptionParameter>() { new DescriptionParameter(true, ProxyBuffer.GetUserName(lockedByUser)) },
                        6787),

                ImpactedEntityId = ptzCommand.CameraId,
                ImpactedEntityName = ProxyBuffer.GetCameraName(ptzCommand.CameraId),
                ImpactedEntityType = EntityType.Camera,
                ImpactedEntityVersion = string.Empty,

                Machine = info.MachineName,
                ApplicationType = info.Type,
                ApplicationVersion = info.Version
            };
            insertTrailActivityAction.InsertList.Add(ptzCommandLog);

            if (insertTrailActivityAction.InsertList.Count != 0)
            {
                ProxyBuffer.SendRoutable(insertTrailActivityAction);
            }
        }

        /// <summary>
        /// Maps each logged command type to the template id passed to GetDescriptionHelper; any
        /// unlisted type gets 0.
        /// </summary>
        private int GetRelatedResourceTemplateId(PtzCommandType ptzCommandType)
        {
            switch (ptzCommandType)
            {
                case PtzCommandType.Login:         return 7292;
                case PtzCommandType.GuardTourStop: return 7291;
                case PtzCommandType.SendUserMessage: return 7293;
                case PtzCommandType.Home: return 7294;
                case PtzCommandType.ZoomPosition: return 3324;
                case PtzCommandType.GotoPreset: return 3325;
                case PtzCommandType.Back: return 7295;
            }
            return 0;
        }

        /// <summary>
        /// Returns the lock state of a camera, taking into account the idle time.
        /// </summary>
        private PtzLockState GetLockState(Guid cameraId)
        {
            // Takes the shared lock again, which is allowed when the caller already holds it, so
            // this method is safe both from locked code and from the tick.
            lock (m_ptzManagementSynch)
            {
                // Starts from the buffered state, which may be stale if the deadline passed while
                // no timer was tracking the camera.
                PtzLockState camState = ProxyBuffer.GetLockState(cameraId);

                var utcNow = DateTime.UtcNow;

                // Keepalive expiry is tracked in m_implicitLocks when implicit locks are enabled,
                // and in m_idleTimers otherwise.
                var timers = PtzImplicitLockTimeout > 0 ? m_implicitLocks : m_idleTimers;

                // A Keepalive camera with no tracked deadline gets its deadline rebuilt or is
                // expired right away.
                if (camState == PtzLockState.Keepalive && !timers.ContainsValue(cameraId))
                {

                    // In implicit mode the deadline is the last command time plus the timeout, or
                    // 0 if no command is known; otherwise it is the buffered time-up. Example:
                    // last command at tick T with a 60-second timeout gives T + 600,000,000.
                    var timeUpTicks = PtzImplicitLockTimeout > 0 ? (m_lastCommands.ContainsKey(cameraId) ? m_lastCommands[cameraId] + PtzImplicitLockTimeout : 0) : ProxyBuffer.GetCameraTimeUp(cameraId).Ticks;
                    // With no known deadline, the stored Keepalive state is returned unchanged and
                    // no timer is added.
                    if (timeUpTicks != 0)
                    {
                        // A deadline already in the past unlocks the camera and clears its owner
                        // here, without waiting for a tick.
                        if (timeUpTicks < utcNow.Ticks)
                        {
                            ProxyBuffer.UpdateCameraLockState(cameraId, PtzLockState.Unlocked, Guid.Empty, Guid.Empty);
                            return PtzLockState.Unlocked;
                        }

                        timers.Add(timeUpTicks, cameraId);
                        
                        //We need to look at idle timers in order to reset the lock
                        if (!m_idleTimers.ContainsValue(cameraId))
                        {
                            m_idleTimers.Add(ProxyBuffer.GetCameraTimeUp(cameraId).Ticks, cameraId);
                        }
                        
                    }
                }
                else if (camState == PtzLockState.Locked && !m_lockTimers.ContainsValue(cameraId))
                {
                    var timeup = ProxyBuffer.GetCameraTimeUp(cameraId);
                    var lockdelay = ProxyBuffer.GetCameraLockDelay(cameraId);

                    // The lock is treated as abandoned only once the time-up is more than one
                    // extra lock delay in the past. Example: with a 5-minute delay and time-up at
                    // T, it is unlocked here only after T plus 5 minutes.
                    if (timeup < (utcNow - lockdelay))
                    {
                        ProxyBuffer.UpdateCameraLockState(cameraId, PtzLockState.Unlocked, Guid.Empty, Guid.Empty);
                        m_lockTimers.RemoveValue(cameraId);
                        return PtzLockState.Unlocked;
                    }

                    // Expected timers for camera (one for lock, one for idle)
                    m_lockTimers.Add(timeup.Ticks, cameraId);
                }

                return camState;
            }
        }

        private bool IsIdleDelayOn(Guid cameraId)
        {
            // Any entry counts, including one parked at long.MaxValue.
            return m_idleTimers.ContainsValue(cameraId);
        }

        private bool IsPtzLockDelayOn(Guid cameraId)
        {
            // True while an explicit lock deadline is tracked for the camera.
            return m_lockTimers.ContainsValue(cameraId);
        }

        private bool IsZoomDelayOn(Guid cameraId)
        {
            // Any entry counts, including one parked at long.MaxValue after ZoomIn.
            return m_zoomTimers.ContainsValue(cameraId);
        }

        #region Audit trail

        /// <summary>
        /// Only writes a trace line; nothing is sent to the audit trail from here.
        /// </summary>
        private void LogAuditTrail(IPtzCommand command)
        {
            TraceInformation(string.Format("Logging audit trail: CameraId = {0}, UserId = {1}, PtzCommandType = {2}", command.CameraId, command.UserId, command.CommandType));
        }

        #endregion

        #region Privileges

        private static bool QualifiesAsPtzActivity(PtzCommandType commandType)
        {
            // Reads the set filled by the static constructor from PtzActivityAttribute.
            return ActivityCommand.Contains(commandType);
        }

        private PtzManagementCommandStatus ModifyExplicitLockState(Guid cameraId, Guid userId, Guid userAppId, PtzCommandType command)
        {
            // Only these three refusals stop the change; any other status, UserNotFound included,
            // lets the lock change go ahead.
            PtzManagementCommandStatus status = CheckCameraIsLockedByHigherUser(cameraId, userId);
            if (status == PtzManagementCommandStatus.LockedByOtherUser ||
                status == PtzManagementCommandStatus.LowerPriorityThanOtherUser ||
                status == PtzManagementCommandStatus.InternalError)
                return status;

            switch (command)
            {
                case PtzCommandType.SetExplicitLock:
                    TraceInformation(string.Format("Locking Camera. CameraId = {0}, UserId = {1}, UserAppId = {2}", cameraId, userId, userAppId));
                    // Locking records the owner and sets the time-up to now plus the camera's lock
                    // delay. ChangeKeyOfValue then moves the camera's lock deadline to that tick,
                    // so repeated locks extend it.
                    ProxyBuffer.UpdateCameraLockState(cameraId, PtzLockState.Locked, userId, userAppId);
                    var camLockDelay = ProxyBuffer.GetCameraLockDelay(cameraId);
                    var lockUpTime = DateTime.UtcNow + camLockDelay;
                    ProxyBuffer.SetCameraTimeUp(cameraId, lockUpTime);
                    m_lockTimers.ChangeKeyOfValue(lockUpTime.Ticks, cameraId);
                    break;
                case PtzCommandType.ClearExplicitLock:
                    TraceInformation(string.Format("UnLocking Camera. CameraId = {0}, UserId = {1}, UserAppId = {2}", cameraId, userId, userAppId));
                    // Clearing removes the owner and the lock deadline but leaves m_lastCommands
                    // and the other timers alone.
                    ProxyBuffer.UpdateCameraLockState(cameraId, PtzLockState.Unlocked, Guid.Empty, Guid.Empty);
                    m_lockTimers.RemoveValue(cameraId);
                    break;
            }

            // Both lock command types end with Ok once the ranking check has passed.
            return PtzManagementCommandStatus.Ok;
        }

        #endregion

        #region Events

        /// <summary>
        /// Sends the event through the proxy first, then to local subscribers, then traces it.
        /// </summary>
        private void RaiseEvent(Event ev)
        {
            ProxyBuffer.SendRoutable(ev);
            
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the check and the call cannot cause a null call.
            var handler = EventSent;
            if (handler != null)
            {
                handler(this, new PtzEventArgs(ev));
            }

            TraceInformation(ev.ToString());
        }

        private void RaisePtzActivated(Guid cameraId, Guid userId, string userName, Guid applicationId)
        {
            // SourceEntity is the camera, and the user and application are those of the command
            // that triggered the event.
            PtzActivatedEvent ptzActivityEvent = new PtzActivatedEvent
                {
                    SourceEntity = cameraId,
                    Timestamp = DateTime.UtcNow,
                    UserId = userId,
                    UserName = userName,
                    ApplicationId = applicationId
                };

            RaiseEvent(ptzActivityEvent);
        }

        private void RaisePtzLocked(Guid cameraId, Guid userId, string userName, Guid applicationId)
        {
            // Carries the requesting user even when ModifyExplicitLockState goes on to refuse the
            // change.
            PtzLockedEvent ptzLockedEvent = new PtzLockedEvent
            {
                SourceEntity = cameraId,
                UserId = userId,
                UserName = userName,
                Timestamp = DateTime.UtcNow,
                ApplicationId = applicationId
            };
            
            RaiseEvent(ptzLockedEvent);
        }

        private void RaisePtzStopped(Guid cameraId)
        {
            // Carries only the camera and time, with no user, because it comes from a timer rather
            // than a command.
            PtzStoppedEvent ptzStoppedEvent = new PtzStoppedEvent
            {
                SourceEntity = cameraId,
                Timestamp = DateTime.UtcNow
            };
            
            RaiseEvent(ptzStoppedEvent);
            
            // The idle action, its configured number and the encoder are all read from the
            // camera's buffered configuration.
            PtzIdleActionType action = ProxyBuffer.GetCameraIdleAction(cameraId);
            int idleActionNumber = ProxyBuffer.GetCameraIdleActionNumber(cameraId);
            Guid encoderId = ProxyBuffer.GetCameraEncoderId(cameraId);

            // Each supported idle action becomes a command addressed to the camera's encoder and
            // carrying the configured number; any other action type requests nothing.
            switch (action)
            {
                case PtzIdleActionType.GuardTour:
                    PtzActionOnIdle.Raise(this, new EventArgs<IPtzCommand>(new GoToPresetAction
                                                                                {
                                                                                    Recipient = encoderId, 
                                                                                    PresetId = idleActionNumber
                                                                                }));
                    break;
                case PtzIdleActionType.Pattern:
                    PtzActionOnIdle.Raise(this, new EventArgs<IPtzCommand>(new RunPatternAction
                                                                                {
                                                                                    Recipient = encoderId, 
                                                                                    PatternId = idleActionNumber
                                                                                }));
                    break;
            }
        }

        private void RaisePtzZoomEvent(Guid cameraId, Guid userId, string userName, Guid applicationId)
        {
            // Raised only on ZoomIn, when no zoom timer is pending for the camera.
            ZoomByUserEvent zoomEvent = new ZoomByUserEvent
                {
                    SourceEntity = cameraId,
                    UserId = userId,
                    UserName = userName,
                    Timestamp = DateTime.UtcNow,

                    ApplicationId = applicationId
                };
            
            RaiseEvent(zoomEvent);
        }

        private void RaisePtzZoomStopped(Guid cameraId, Guid userId, string userName, Guid applicationId)
        {
            // Raised from the tick with the current lock holder's identity.
            ZoomByUserStoppedEvent zoomStoppedEvent = new ZoomByUserStoppedEvent
                {
                    SourceEntity = cameraId,
                    UserId = userId,
                    UserName = userName,
                    Timestamp = DateTime.UtcNow,

                    ApplicationId = applicationId
                };
            
            RaiseEvent(zoomStoppedEvent);
        }

        #endregion

        /// <summary>
        /// Reset idle timer with the duration defined in PTZCamera.
        /// </summary>
        /// <param name="cameraId">Id of the camera</param>
        private void StartResetIdleTimer(Guid cameraId, PtzCommandType ptzCommand)
        {
            // ReSharper disable once JoinDeclarationAndInitializer
            long ticks;
            // Starts at long.MaxValue, so commands that do not reset idle also park the implicit
            // lock deadline.
            long implicitLockTicks = long.MaxValue;

            //No timer reset on info commands, wipe, stop, etc...
            if (ptzCommand != PtzCommandType.AskPosition
                && ptzCommand != PtzCommandType.ZoomIn
                && ptzCommand != PtzCommandType.GetAllPtzDeviceConfig
                && ptzCommand != PtzCommandType.Stop)
            {
                // Find camera idle delay from database
                var utcNow = DateTime.UtcNow;
                var delayCam = ProxyBuffer.GetCameraIdleDelay(cameraId);
                // Example: with a 20-second idle delay, a command at time T sets the idle deadline
                // to T plus 20 seconds.
                var endOfIdle = utcNow + delayCam;

                ticks = endOfIdle.Ticks;
                implicitLockTicks = DateTime.UtcNow.Ticks + PtzImplicitLockTimeout;

                // The time-up is not overwritten while the camera is explicitly Locked, because
                // that value holds the lock's own expiry.
                if (GetLockState(cameraId) != PtzLockState.Locked)
                {
                    ProxyBuffer.SetCameraTimeUp(cameraId, endOfIdle);
                }
            }
            else
            {
                ticks = long.MaxValue;
            }

            if (PtzImplicitLockTimeout > 0)
            {
                // ChangeKeyOfValue moves the camera's single entry to the new deadline rather than
                // adding a second one.
                m_implicitLocks.ChangeKeyOfValue(implicitLockTicks, cameraId);
            }
            // Always updated, so even a parked command leaves the camera present in m_idleTimers.
            m_idleTimers.ChangeKeyOfValue(ticks, cameraId);
        }

        /// <summary>
        /// Reset zoom timer with the duration defined in PTZCamera.
        /// </summary>
        /// <param name="cameraId">Id of the camera</param>
        private void StartResetZoomTimer(Guid cameraId, PtzCommandType ptzCommand)
        {
            // ZoomIn and any other caller park the zoom deadline, so no stop event fires for it.
            long ticks = long.MaxValue;

            if (ptzCommand == PtzCommandType.ZoomOut)
            {
                // Find camera zoom delay from database
                var delayCam = ProxyBuffer.GetCameraIdleDelay(cameraId);

                var endOfZoom = DateTime.UtcNow + delayCam;

                ticks = endOfZoom.Ticks;
            }

            m_zoomTimers.ChangeKeyOfValue(ticks, cameraId);
        }

        /// <summary>
        /// Set the lock state to unlocked and removes the last command for a camera
        /// </summary>
        /// <param name="cameraId">Id of the camera</param>
        private void UnlockCamera(Guid cameraId)
        {
            // Removing the last command time takes the camera out of the inactivity sweep until
            // its next accepted command.
            if (m_lastCommands.ContainsKey(cameraId))
            {
                m_lastCommands.Remove(cameraId);
            }
            //Set camera to NOT locked
            ProxyBuffer.UpdateCameraLockState(cameraId, PtzLockState.Unlocked, Guid.Empty, Guid.Empty);
        }

        /// <summary>
        /// Use to display trace. If the trace is active, the trace will be display on TraceBuffer
        /// </summary>
        private void TraceError(string message)
        {
            // Traces are dropped when no logger was created or after Dispose has released it.
            if (m_logger != null)
            {
                m_logger.TraceError(message);
            }
        }

        /// <summary>
        /// Use to display trace. If the trace is active, the trace will be display on TraceBuffer
        /// </summary>
        private void TraceInformation(string message)
        {
            // Same null check as TraceError.
            if (m_logger != null)
            {
                m_logger.TraceInformation(message);
            }
        }
    }
}
