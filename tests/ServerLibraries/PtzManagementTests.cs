/*
 * Checks how PtzManagementAgent.ValidatePtzCommand decides between users on one camera. It reads
 * back the returned status, the lock state kept in the agent's ProxyBuffer, the routables and
 * events it sends, and the cameras it writes back. DirectoryStandIn answers the agent's
 * IPtzDataProxy calls from one camera, a table of users and a set of users refused every
 * privilege, and records whatever the agent sends or updates. A lower PtzPriority number wins: 10
 * holds against 50. The timer tests shorten the camera's delays to one second and poll with
 * WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.PtzManagement;
using Xunit;

namespace Tests.ServerLibraries
{
    /// <summary>
    /// 055's PTZ arbitration, through PtzManagementAgent and its ProxyBuffer, over a Directory
    /// stand-in holding one camera and the users the test adds.
    /// </summary>
    public class PtzManagementTests
    {
        [Fact]
        public void A_command_is_allowed_and_the_camera_held_by_its_sender()
        {
            var directory = new DirectoryStandIn();
            var alice = directory.AddUser(priority: 10);
            using (var agent = new PtzManagementAgent(directory, null))
            {
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(alice, PtzCommandType.GotoPreset)));
                // A camera GetCamera does not know gives CameraNotFound, and a user GetUser does
                // not know gives UserNotFound.
                Assert.Equal(PtzManagementCommandStatus.CameraNotFound, agent.ValidatePtzCommand(new Command(Guid.NewGuid(), alice, PtzCommandType.GotoPreset)));
                Assert.Equal(PtzManagementCommandStatus.UserNotFound, agent.ValidatePtzCommand(directory.Command(Guid.NewGuid(), PtzCommandType.GotoPreset)));
                // After an Ok the sender holds the camera, so any other user id counts as another
                // user's hold; the state is Keepalive, an implicit hold rather than Locked.
                Assert.True(agent.ProxyBuffer.IsCameraLockedByAnotherUser(directory.CameraId, Guid.NewGuid()));
                Assert.Equal(PtzLockState.Keepalive, agent.ProxyBuffer.GetLockState(directory.CameraId));
            }
        }

        [Fact]
        public void Another_users_explicit_lock_or_stronger_hold_refuses_a_command()
        {
            var directory = new DirectoryStandIn();
            var strong = directory.AddUser(priority: 10);
            var weak = directory.AddUser(priority: 50);
            var denied = directory.AddUser(priority: 1, granted: false);
            using (var agent = new PtzManagementAgent(directory, null))
            {
                // An implicit hold by a stronger user: the weaker one is refused for priority.
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(strong, PtzCommandType.ZoomPosition)));
                Assert.Equal(PtzManagementCommandStatus.LowerPriorityThanOtherUser, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.ZoomPosition)));
                // This user has priority 1, stronger than both others, yet gets Unauthorized, so
                // the privilege refusal is not outranked by priority.
                Assert.Equal(PtzManagementCommandStatus.Unauthorized, agent.ValidatePtzCommand(directory.Command(denied, PtzCommandType.ZoomPosition)));

                // An explicit lock refuses even a stronger user's move, until that user takes the lock.
                Assert.Equal(PtzManagementCommandStatus.LowerPriorityThanOtherUser, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.SetExplicitLock)));
                // The stronger user, who already holds the camera, can take the explicit lock.
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(strong, PtzCommandType.SetExplicitLock)));
                Assert.Equal(PtzLockState.Locked, agent.ProxyBuffer.GetLockState(directory.CameraId));
                Assert.Equal(PtzManagementCommandStatus.LockedByOtherUser, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.GotoPreset)));
                // The lock owner can still move the camera.
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(strong, PtzCommandType.GotoPreset)));
                // Taking the lock sends a PtzLockedEvent through SendRoutable.
                Assert.Contains(directory.Sent, r => r is PtzLockedEvent);
            }
        }

        [Fact]
        public void An_explicit_lock_and_a_zoom_hold_run_out_on_the_timer()
        {
            // Both delays are one second, so the lock and the zoom hold run out well within
            // WaitFor's ten seconds.
            var directory = new DirectoryStandIn(lockDelay: TimeSpan.FromSeconds(1), idleDelay: TimeSpan.FromSeconds(1));
            var strong = directory.AddUser(priority: 10);
            var weak = directory.AddUser(priority: 50);
            using (var agent = new PtzManagementAgent(directory, null))
            {
                var events = new List<Event>();
                // EventSent can fire from the agent's timers, so the list is locked on every
                // access.
                agent.EventSent += (s, e) => { lock (events) events.Add(e.Event); };

                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(strong, PtzCommandType.SetExplicitLock)));
                Assert.Equal(PtzManagementCommandStatus.LockedByOtherUser, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.ZoomIn)));
                // No command releases the lock here, so only the lock delay can bring the state
                // back to Unlocked.
                Assert.True(WaitFor(() => agent.ProxyBuffer.GetLockState(directory.CameraId) == PtzLockState.Unlocked));

                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.ZoomIn)));
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.ZoomOut)));
                // A zoom in followed by a zoom out from the same user raises one ZoomByUserEvent,
                // not two.
                lock (events)
                    Assert.Single(events.OfType<ZoomByUserEvent>());
                // The stop event comes after the idle delay passes with no further zoom.
                Assert.True(WaitFor(() => { lock (events) return events.OfType<ZoomByUserStoppedEvent>().Any(); }));
                // The lock state changes were written back to the Directory.
                Assert.True(WaitFor(() => { lock (directory.Updated) return directory.Updated.Any(c => c.LockState == PtzLockState.Unlocked); }));
            }
        }

        [Fact]
        public void The_first_command_after_an_explicit_lock_runs_out_holds_the_camera()
        {
            var directory = new DirectoryStandIn(lockDelay: TimeSpan.FromSeconds(1));
            var strong = directory.AddUser(priority: 10);
            var weak = directory.AddUser(priority: 50);
            using (var agent = new PtzManagementAgent(directory, null))
            {
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(strong, PtzCommandType.SetExplicitLock)));
                Assert.True(WaitFor(() => agent.ProxyBuffer.GetLockState(directory.CameraId) == PtzLockState.Unlocked));

                // After the lock has run out, the stronger user's next command takes an implicit
                // hold again, so the weaker user is refused for priority rather than let through.
                Assert.Equal(PtzManagementCommandStatus.Ok, agent.ValidatePtzCommand(directory.Command(strong, PtzCommandType.GotoPreset)));
                Assert.Equal(PtzManagementCommandStatus.LowerPriorityThanOtherUser, agent.ValidatePtzCommand(directory.Command(weak, PtzCommandType.GotoPreset)));
            }
        }

        [Fact]
        public void A_privilege_asked_for_a_user_the_directory_does_not_know_is_denied()
        {
            var directory = new DirectoryStandIn();
            using (var agent = new PtzManagementAgent(directory, null))
            {
                // m_denied is empty here, so GetIsPrivilegeGranted would answer true for any
                // arguments; the false therefore comes from the ProxyBuffer itself.
                Assert.False(agent.ProxyBuffer.IsPrivilegeGranted(Privilege.UsePtzPresets, Guid.NewGuid(), directory.CameraId));
            }
        }

        /// <summary>
        /// Polls every 100 ms for up to 10 s and checks once more after the deadline, so a
        /// condition that becomes true during the last sleep still passes.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(10);
            while (DateTime.UtcNow < deadline)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        private class Command : IPtzCommand
        {
            public Command(Guid camera, Guid user, PtzCommandType type)
            {
                CameraId = camera;
                UserId = user;
                // A new UserAppId for each command, so no two commands share one.
                UserAppId = Guid.NewGuid();
                CommandType = type;
            }

            public Guid CameraId { get; private set; }
            public Guid UserId { get; private set; }
            public Guid UserAppId { get; private set; }
            public PtzCommandType CommandType { get; private set; }
            /// <summary>
            /// The parameters are fixed at 1, 0 and null for every command type.
            /// </summary>
            public int Parameter1 { get { return 1; } }
            public int Parameter2 { get { return 0; } }
            public string Parameter3 { get { return null; } }
        }

        /// <summary>The Directory as IPtzDataProxy sees it: one PTZ camera and some users.</summary>
        private class DirectoryStandIn : IPtzDataProxy
        {
            private readonly ProxyBufferCamera m_camera;
            private readonly Dictionary<Guid, ProxyBufferUser> m_users = new Dictionary<Guid, ProxyBufferUser>();
            /// <summary>
            /// Ids for which GetIsPrivilegeGranted answers false, whatever the privilege or entity.
            /// </summary>
            private readonly HashSet<Guid> m_denied = new HashSet<Guid>();

            public DirectoryStandIn(TimeSpan? lockDelay = null, TimeSpan? idleDelay = null)
            {
                // The camera starts Unlocked; its lock and idle delays keep ProxyBufferCamera's
                // defaults unless values are passed.
                m_camera = new ProxyBufferCamera { Id = Guid.NewGuid(), Name = "PTZ camera", LockState = PtzLockState.Unlocked, EncoderId = Guid.NewGuid() };
                if (lockDelay.HasValue) m_camera.LockDelay = lockDelay.Value;
                if (idleDelay.HasValue) m_camera.IdleDelay = idleDelay.Value;
            }

            public Guid CameraId { get { return m_camera.Id; } }
            /// <summary>
            /// Filled by the agent's calls, which can come from timers, and read by the tests under
            /// a lock on the same list.
            /// </summary>
            public List<Routable> Sent { get; } = new List<Routable>();
            public List<ProxyBufferCamera> Updated { get; } = new List<ProxyBufferCamera>();

            public Guid AddUser(byte priority, bool granted = true)
            {
                // The name is built from the priority, so two users with the same priority share a
                // name but never an id.
                var user = new ProxyBufferUser { Id = Guid.NewGuid(), PtzPriority = priority, Name = "user" + priority };
                m_users.Add(user.Id, user);
                if (!granted) m_denied.Add(user.Id);
                return user.Id;
            }

            public IPtzCommand Command(Guid user, PtzCommandType type)
            {
                return new Command(CameraId, user, type);
            }

            /// <summary>
            /// These events have empty accessors, so subscriptions are dropped and no event is ever
            /// raised; the agent never sees a connection loss or an entity change.
            /// </summary>
            public event EventHandler ConnectionLost { add { } remove { } }
            public event EventHandler ConnectionEstablished { add { } remove { } }
            public event CameraChangedEventHandler CameraChanged { add { } remove { } }
            public event UserChangedEventHandler UserChanged { add { } remove { } }
            public event EncoderChangedEventHandler EncoderChanged { add { } remove { } }
            public event EntityDeletedEventHandler CameraRemoved { add { } remove { } }
            public event EntityDeletedEventHandler UserRemoved { add { } remove { } }
            public event EntityDeletedEventHandler EncoderRemoved { add { } remove { } }
            public event EventHandler AllUserChanged { add { } remove { } }

            /// <summary>
            /// Returns a new ProxyBufferCamera built from m_camera on each call, not m_camera
            /// itself; any other id gives null.
            /// </summary>
            public ProxyBufferCamera GetCamera(Guid cameraGuid) { return cameraGuid == m_camera.Id ? new ProxyBufferCamera(m_camera) : null; }
            public ProxyBufferVideoEncoderDevice GetVideoEncoderDevice(Guid id) { return null; }
            /// <summary>
            /// Unknown ids give null, which the agent reports as UserNotFound.
            /// </summary>
            public ProxyBufferUser GetUser(Guid userGuid) { ProxyBufferUser user; return m_users.TryGetValue(userGuid, out user) ? user : null; }
            public ProxyBufferApplicationInfo GetApplicationInfo(Guid applicationId) { return new ProxyBufferApplicationInfo(ApplicationType.Undefined, "", ""); }
            /// <summary>
            /// Decides by privilegedEntityId alone; the privilege and the entity are ignored.
            /// </summary>
            public bool GetIsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId) { return !m_denied.Contains(privilegedEntityId); }
            public bool IsEnabledAuditLog(ActivityType ptzCommands) { return true; }
            public void SendRoutable(Routable e) { lock (Sent) Sent.Add(e); }
            /// <summary>
            /// Returns only the template number as text; the parameters are ignored.
            /// </summary>
            public string GetDescriptionHelper(List<DescriptionParameter> parameters, int template) { return template.ToString(); }
            /// <summary>
            /// Only records the cameras passed in; m_camera is left as it was.
            /// </summary>
            public void UpdateCameras(IEnumerable<ProxyBufferCamera> cameras) { lock (Updated) Updated.AddRange(cameras); }
            public void Dispose() { }
        }
    }
}
