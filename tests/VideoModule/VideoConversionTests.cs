using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Lantedor.Epsilon.ModuleVideo.Conversion;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Media.Conversion.Asf;
using Lantedor.Media.Export;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.Services;
using Xunit;

namespace Tests.VideoModule
{
    // The conversion of a file of the vault: 054's VideoConversionService converts the files its settings dialog gave a
    // destination and options through its conversion queue (VideoConversionQueue), to the media engine's converter. The
    // service itself names WPF dialogs Mono cannot load; the conversions are the module's own VideoFileConversion.
    public class VideoConversionTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "VideoConversionTests_" + Guid.NewGuid().ToString("N"));

        public VideoConversionTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>A file as the exporter writes it to the vault: a picture every tenth of a second for two seconds.</summary>
        private string Exported(string name)
        {
            var path = Path.Combine(m_folder, name + ".g64");
            G64File.Write(path, Enumerable.Range(0, 20).Select(i => new KeyValuePair<DateTime, byte[]>(Start.AddMilliseconds(100 * i), new byte[] { 0xFF, 0xD8, (byte)i, 0xFF, 0xD9 })));
            return path;
        }

        /// <summary>Asked from a thread with no synchronization context (the updates are made as the conversions go), until all have ended.</summary>
        private static void Convert(VideoConversionQueue queue, params VideoFileConversion[] conversions)
        {
            using (var done = new ManualResetEventSlim())
            {
                queue.ConversionsCompleted += (sender, e) => done.Set();
                // A thread of its own: a task may run inline on the test's thread, whose context posts the updates out of order.
                var asking = new Thread(() => queue.Convert(conversions));
                asking.Start();
                asking.Join();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
        }

        [Fact]
        public void A_file_exported_to_the_vault_is_converted_to_mp4_through_the_media_engine_converter()
        {
            var queue = new VideoConversionQueue();
            var started = new List<string>();
            queue.ConversionStarted += (sender, e) => started.Add(e.FilePath);
            var source = Exported("Lobby");
            var conversion = new VideoFileConversion(source, true) { Destination = Path.Combine(m_folder, "converted"), ConversionOptions = new VideoConversionOptions() };

            Convert(queue, conversion);

            var mp4 = Path.Combine(m_folder, "converted", "Lobby.mp4");
            Assert.Equal(new[] { source }, started);
            Assert.Equal(VideoConversionState.ExportDone, conversion.State);
            Assert.Equal(100, conversion.Progress);
            Assert.Equal(mp4, conversion.FilePath);
            Assert.Same(conversion, Assert.Single(queue.FileConversions));
            Assert.False(queue.IsConverting);
            var header = new byte[8];
            using (var file = File.OpenRead(mp4))
                file.Read(header, 0, 8);
            Assert.Equal("ftyp", Encoding.ASCII.GetString(header, 4, 4));
        }

        [Fact]
        public void The_range_of_a_tile_is_converted_to_g64x_with_only_its_pictures()
        {
            var conversion = new VideoFileConversion(Exported("Lobby"))
            {
                IsG64XConversion = true,
                Destination = m_folder,
                StartTime = Start.AddSeconds(0.5),
                EndTime = Start.AddSeconds(1),
            };

            Convert(new VideoConversionQueue(), conversion);

            Assert.Equal(VideoConversionState.ExportDone, conversion.State);
            var frames = G64File.Read(Path.Combine(m_folder, "Lobby.g64x"));
            Assert.Equal(Enumerable.Range(5, 5).Select(i => Start.AddMilliseconds(100 * i)), frames.Select(f => f.Key));
        }

        [Fact]
        public void An_asf_conversion_fails_without_the_windows_media_writer_and_the_next_file_is_still_converted()
        {
            var asf = new VideoFileConversion(Exported("Lobby"))
            {
                Destination = m_folder,
                ConversionOptions = new VideoConversionOptions { Profile = AsfProfile.DefaultProfile.Profile, DisplayDateTime = true },
            };
            var g64x = new VideoFileConversion(Exported("Hall")) { IsG64XConversion = true, Destination = m_folder };

            Convert(new VideoConversionQueue(), asf, g64x);

            Assert.Equal(VideoConversionState.ConvertingError, asf.State);
            Assert.NotEmpty(asf.ErrorMessage);
            Assert.Equal(string.Empty, asf.FilePath);
            Assert.False(File.Exists(Path.Combine(m_folder, "Lobby.asf")));
            Assert.Equal(VideoConversionState.ExportDone, g64x.State);
            Assert.True(File.Exists(Path.Combine(m_folder, "Hall.g64x")));
        }

        [Fact]
        public void The_running_and_a_waiting_conversion_are_cancelled_then_cleared()
        {
            var queue = new VideoConversionQueue();
            var running = new VideoFileConversion(Exported("Lobby")) { IsG64XConversion = true, Destination = m_folder };
            var waiting = new VideoFileConversion(Exported("Hall")) { IsG64XConversion = true, Destination = m_folder };
            // Cancelled as the first starts: with no synchronization context, on the converting thread before its
            // converter runs.
            queue.ConversionStarted += (sender, e) => queue.CancelConversions(new IVideoFileConversion[] { running, waiting });

            Convert(queue, running, waiting);

            Assert.Equal(VideoConversionState.Cancelled, running.State);
            Assert.Equal(VideoConversionState.Cancelled, waiting.State);
            Assert.False(File.Exists(Path.Combine(m_folder, "Lobby.g64x")));
            Assert.False(File.Exists(Path.Combine(m_folder, "Hall.g64x")));
            queue.ClearConversions(new IVideoFileConversion[] { running, waiting });
            Assert.Empty(queue.FileConversions);
        }
    }
}
