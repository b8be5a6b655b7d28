using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Media.Export;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Xunit;

namespace Tests.VideoModule
{
    // The export of a tile's camera: 054's VideoExportService writes the sequences it is given through its export queue
    // (VideoExportQueue), to the media engine's exporter, over the Directory stand-in's camera and its clip. The service
    // itself and its sequences (VideoExportSequence) name WPF types Mono cannot load: the sequence here is a plain one
    // with the members the queue reads and writes.
    public class VideoExportTests : IDisposable
    {
        private static readonly Guid Camera = new Guid("b7e0c7d4-2a61-4f0e-9c55-0d7a1c2e3f41");
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "VideoExportTests_" + Guid.NewGuid().ToString("N"));

        public VideoExportTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private sealed class Sequence : IVideoExportSequence, IVideoContentSequence
        {
            public string Duration { get; set; }
            public string ExportFileName { get; set; }
            public string FilePath { get; set; }
            public bool HasError => false;
            public bool IsStarted => false;
            public double Progress { get; set; }
            public VideoExportState State { get; set; }
            public string Status { get; set; }
            public List<IVideoExportSequence> SubSequences { get; set; }
            public VideoConversionState VideoConversionState { get; set; }
            public VideoEncryptionStatus VideoEncryptionStatus { get; set; }
            public VideoExportState VideoExportState { get; set; }
            public int TileId { get; set; }
            public Guid CameraGuid { get; set; }
            public DateTime BeginTime { get; set; }
            public DateTime EndTime { get; set; }
            public Guid ArchiveSourceGuid { get; set; }
        }

        /// <summary>The queue over a Directory whose camera's clip holds three pictures, noting the state each export ends in.
        /// Its events may be posted one by one to the runner's context, which runs them in any order: a test waits for
        /// the event whose result it asserts.</summary>
        private VideoExportQueue Queue(BlockingCollection<string> ended, ManualResetEventSlim done)
        {
            var clip = Path.Combine(m_folder, "lobby.mjpeg");
            File.WriteAllBytes(clip, Enumerable.Range(1, 3).SelectMany(i => new byte[] { 0xFF, 0xD8, (byte)i, 0xFF, 0xD9 }).ToArray());
            var file = Path.Combine(m_folder, "client.xml");
            File.WriteAllText(file, $"<Directory><Camera Id=\"{Camera}\" Name=\"Lobby\" Stream=\"{clip}\" />"
                + "<User Id=\"6d3f2a10-8c4e-4b7a-9e21-5f0a3b6c7d82\" Name=\"operator\" Password=\"operator\" /></Directory>");
            var proxy = DirectoryServer.Load(file).Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var queue = new VideoExportQueue(proxy);
            queue.ExportCompleted += (sender, e) => ended.Add(queue.Sequences.Last().State.ToString());
            queue.ExportProcessCompleted += (sender, e) => done.Set();
            return queue;
        }

        [Fact]
        public void A_camera_range_is_written_to_its_file_through_the_media_engine_exporter()
        {
            var ended = new BlockingCollection<string>();
            var started = new BlockingCollection<string>();
            using (var done = new ManualResetEventSlim())
            {
                var queue = Queue(ended, done);
                queue.ExportStarted += (sender, e) => started.Add(e.FilePath);
                var sequence = new Sequence { CameraGuid = Camera, BeginTime = Start, EndTime = Start.AddSeconds(2) };

                // Asked from a thread with no synchronization context, the updates are made as the export goes; when Wait
                // runs the task inline, they are posted to the runner's context (as to a dialog's thread).
                Task.Run(() => queue.Export(new IVideoExportSequence[] { sequence }, Path.Combine(m_folder, "vault"))).Wait();

                var path = Path.Combine(m_folder, "vault", "Lobby 2026-01-02 10.00.00.g64");
                Assert.True(started.TryTake(out var file, TimeSpan.FromSeconds(30)));
                Assert.Equal(path, file);
                Assert.True(ended.TryTake(out var state, TimeSpan.FromSeconds(30)));
                Assert.Equal("Completed", state);
                Assert.Equal(100, sequence.Progress);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.False(queue.IsExportInProgress);
                var frames = G64File.Read(path);
                Assert.Equal(20, frames.Count);
                Assert.Equal(Start, frames[0].Key);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 0xFF, 0xD9 }, frames[0].Value);
            }
        }

        [Fact]
        public void A_camera_the_Directory_does_not_know_fails_and_leaves_no_file()
        {
            var ended = new BlockingCollection<string>();
            using (var done = new ManualResetEventSlim())
            {
                var queue = Queue(ended, done);
                var sequence = new Sequence { CameraGuid = Guid.NewGuid(), BeginTime = Start, EndTime = Start.AddSeconds(2), ExportFileName = "gone" };

                Task.Run(() => queue.Export(new IVideoExportSequence[] { sequence }, m_folder)).Wait();

                Assert.True(ended.TryTake(out var state, TimeSpan.FromSeconds(30)));
                Assert.Equal("Failed", state);
                Assert.False(File.Exists(Path.Combine(m_folder, "gone.g64")));
            }
        }
    }

    // The jog wheel's numbered speeds (054's JogWheel hands them to the tile's playback speed through PlaybackHelper):
    // each plays at the speed its name states, a slow-motion step __1_N x at one N-th; the speeds no name states stay
    // refused.
    public class PlaybackSpeedTests
    {
        [Fact]
        public void Numbered_speeds_are_the_speeds_their_names_state_and_unnumbered_ones_stay_refused()
        {
            Assert.Equal(0.12, PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.__0_12x));
            Assert.Equal(1.5, PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.__1_50x));
            Assert.Equal(1, PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.__1x));
            Assert.Equal(32, PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.__32_00x));
            Assert.Equal(1.0 / 4, PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.__1_4x));
            Assert.Equal(1.0 / 48, PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.__1_48x));
            Assert.Throws<ArgumentOutOfRangeException>(() => PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.TrickPlay));
            Assert.Throws<ArgumentOutOfRangeException>(() => PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.SlowMotion));
        }
    }
}
