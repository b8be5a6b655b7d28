using System;
using System.Collections.Generic;
using System.IO;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.ModuleVideo.Commands;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.VideoSurveillance.Module.Configurations.Simple;
using Xunit;

namespace Tests.VideoModule
{
    // 054's rules whose code runs under Mono. The module's classes mostly derive from WPF types Mono cannot load (its
    // assembly's GetTypes, which the host's ModuleLoader runs, fails here): those jobs are followed through the code.

    // The module's start: the host gates each class it registers by its [FeatureAvailability]. With the video features
    // switched on (as a configured system has them), the playback commands still read the system's licence, which
    // licenses nothing here.
    [Collection("FeatureAvailabilityManager")]
    public class VideoModuleStartTests
    {
        [Fact]
        public void Playback_commands_stay_out_while_the_system_licence_does_not_allow_video()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var manager = FeatureAvailabilityManager.Instance;
            manager.Initialize(workspace);
            manager.InitializeFeatures();
            manager.ChangeAvailability(FeaturesGuid.OMNICAST, true);
            manager.ChangeAvailability(FeaturesGuid.OMNICAST_LICENSE, true);

            Assert.False(manager.IsAvailable(typeof(PlayPauseCommand)));
        }
    }

    // PTZ from the widget and the joystick: every command is queued to the throttler. A motion update waiting behind
    // others is replaced by a newer one of the same kind; stops and other commands are never dropped, and a motion
    // update is not moved ahead of a stop queued after it. (The content is left null: a video content is a WPF object.)
    public class PtzThrottlingTests
    {
        [Fact]
        public void Waiting_motion_updates_are_superseded_while_stops_and_order_are_kept()
        {
            TimeSpan interval = PtzCommandsThrottler.Interval;
            PtzCommandsThrottler.Interval = TimeSpan.FromHours(1);
            try
            {
                PtzCommandsThrottler.Clear(null);
                Action<VideoPTZCommand> queue = command => PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(null, command, 10, 20));
                queue(VideoPTZCommand.StopPanTilt);
                int waiting = PtzCommandsThrottler.PendingCount; // 0 when it went at once, else 1

                queue(VideoPTZCommand.PanTilt);
                queue(VideoPTZCommand.PanTilt);
                Assert.Equal(waiting + 1, PtzCommandsThrottler.PendingCount);

                queue(VideoPTZCommand.StopPanTilt);
                queue(VideoPTZCommand.StopPanTilt);
                queue(VideoPTZCommand.PanTilt);
                queue(VideoPTZCommand.Zoom);
                queue(VideoPTZCommand.Zoom);
                Assert.Equal(waiting + 5, PtzCommandsThrottler.PendingCount);

                PtzCommandsThrottler.Clear(null);
                Assert.Equal(0, PtzCommandsThrottler.PendingCount);
            }
            finally
            {
                PtzCommandsThrottler.Interval = interval;
            }
        }
    }

    // The simple cameras page's discovery statuses: a unit already in the Directory counts as added and finished, not
    // failed; one waiting to be added by hand is neither failed nor finished.
    public class DiscoveredUnitStatusTests
    {
        [Fact]
        public void Already_added_and_manual_units_are_not_in_error()
        {
            Assert.False(DiscoveredUnitItemStatus.AlreadyAdded.IsInError());
            Assert.True(DiscoveredUnitItemStatus.AlreadyAdded.IsFinished());
            Assert.False(DiscoveredUnitItemStatus.Manual.IsInError());
            Assert.False(DiscoveredUnitItemStatus.Manual.IsFinished());
        }
    }

    // The vault names what it pastes onto an existing file (FileHelper.TryToMoveFile, "keep both") and the folders it
    // creates with the next free "(n)": a clash counts only with the same extension, and the last index is raised. The
    // moves, rename and delete themselves ask the user in WPF dialogs (Mono cannot compile them): followed through the code.
    public class VaultNamingTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "VaultNamingTests_" + Guid.NewGuid().ToString("N"));

        public VaultNamingTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void A_clashing_name_takes_the_next_free_index_of_its_own_kind()
        {
            foreach (var name in new[] { "clip.g64", "clip(1).g64", "clip(2).mp4", "a(1)(3).g64" })
                File.WriteAllText(Path.Combine(m_folder, name), name);
            Directory.CreateDirectory(Path.Combine(m_folder, "Snapshots"));

            Assert.Equal("clip(2).g64", FileHelper.GenerateIndexedFileName("clip.g64", m_folder, new List<string>()));
            Assert.Equal("clip(2).g64", FileHelper.GenerateIndexedFileName("clip(1).g64", m_folder, new List<string>()));
            Assert.Equal("clip.mp4", FileHelper.GenerateIndexedFileName("clip.mp4", m_folder, new List<string>()));
            Assert.Equal("a(1)(4).g64", FileHelper.GenerateIndexedFileName("a(1)(3).g64", m_folder, new List<string>()));
            Assert.Equal("Snapshots(1)", FileHelper.GenerateIndexedFolderName("Snapshots", m_folder, new List<string>()));
            Assert.Equal("Snapshots(2)", FileHelper.GenerateIndexedFolderName("Snapshots", m_folder, new List<string> { "Snapshots(1)" }));
        }
    }
}
