using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientHost;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Tests.VideoModule
{
    // 054's recording toggle (VideoContent.ToggleRecording, a WPF object followed through the code) asks the camera the
    // workspace's proxy gives it to record for the tile (StartRecording(TimeSpan.Zero, UIManual, target)) from None, and to
    // stop from Started; its tile viewer reads RecordingState again when its proxy says the camera's RecordingState
    // changed. Its live snapshots need the camera running (VideoContent.RefreshActions reads IsRunning, from Running).
    public class RecordingStateTests
    {
        private static readonly Guid Lobby = new Guid("b7e0c7d4-2a61-4f0e-9c55-0d7a1c2e3f41");

        private static ClientWorkspace Start(DirectoryServer directory)
        {
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("admin", "admin"));
            return workspace;
        }

        [Fact]
        public void A_toggle_sends_the_request_as_an_action_the_cameras_state_follows_and_a_second_toggle_stops_it()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var workspace = Start(directory);
            var sent = new List<Action>();
            directory.RoutableSent += (s, e) => sent.Add((Action)e.Routable);
            var told = new BlockingCollection<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityUpdate>();
            workspace.Proxy.EntityManager.EntityInvalidated += (s, e) => { foreach (var update in e.Updates) told.Add(update); };
            var camera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(Lobby);
            Assert.Equal(RecordingState.None, camera.RecordingState);

            Assert.True(camera.StartRecording(TimeSpan.Zero, RecordingInitiator.UIManual, Guid.Empty));
            Assert.Equal(ActionType.StartRecording, sent.Single().ActionType);
            Assert.Equal(Lobby, sent.Single().Recipient);
            Assert.True(told.TryTake(out var update, 5000));
            Assert.Equal(Lobby, update.EntityGuid);
            Assert.True(update.IsFlagSet(ValidFlags.RecordingState));
            Assert.Equal(RecordingState.Started, camera.RecordingState);
            // The viewer's recording menu (VideoContent.BuildAuxiliaryRecordingMenuItemsFromContent): a role owning the camera, by name and state.
            var owner = camera.OwnersRecordingStates.Single();
            Assert.Equal("Archiver", workspace.Proxy.EntityManager.GetEntity<IBOEntity>(owner.Key).Name);
            Assert.Equal(RecordingState.Started, owner.Value);

            camera.StopRecording(Guid.Empty);
            Assert.Equal(ActionType.StopRecording, sent.Last().ActionType);
            Assert.True(told.TryTake(out update, 5000));
            Assert.Equal(RecordingState.None, camera.RecordingState);
        }

        [Fact]
        public void A_camera_runs_while_its_unit_runs()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var camera = Start(directory).Proxy.EntityManager.GetEntity<IBOCamera>(Lobby);

            Assert.True(camera.Running);
            Assert.True(camera.IsPtz);
        }
    }
}
