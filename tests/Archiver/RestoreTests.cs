/*
 * Checks the restore of G64x archives, from the agent's console command down to the importer's
 * result. WriteArchive writes a ten-frame g64 file of one camera and wraps it in a g64x archive of
 * the chosen type. Restore builds a restore group through reflection, makes the importer with
 * ArchiveImporterBuilder and runs ImportArchive to completion through Callflow, then reads the
 * context's result. xUnit builds a new instance for each test, so each test gets its own temp
 * folder, created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lantedor.Archiver.ArchiveTransfer.ArchiveImporter;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Entities;
using Lantedor.Concurrency;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Rtp;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;
using Restore = Lantedor.Archiver.Entities.Entities.Application.VideoRestoreAction.Restore;

namespace Tests.Archiver
{
    /// <summary>
    /// 051's restore of a G64x archive (RestoreArchiveImporter, as the transfers' importer builder
    /// makes it for a restore group), up to the database it then writes to (none here).
    /// </summary>
    public class RestoreTests : IDisposable
    {
        /// <summary>
        /// A fixed camera id, so the archive written and the restore asked for refer to the same
        /// camera.
        /// </summary>
        private static readonly Guid Camera = new Guid("22222222-0000-0000-0000-000000000001");
        /// <summary>
        /// Frames are stamped Start + 0 to Start + 9 seconds, so the archive's content ends at
        /// Start + 9 s.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// A new GUID per instance keeps each test's files apart in the shared temp directory.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "RestoreTests_" + Guid.NewGuid().ToString("N"));

        public RestoreTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the g64 and g64x files written into the folder.
            Directory.Delete(m_folder, true);
        }

        private string WriteArchive(G64xArchive.ArchiveType type)
        {
            return WriteArchive(m_folder, type, Camera);
        }

        /// <summary>A G64x archive of that type holding one archive file of the camera: a frame a second for ten seconds.</summary>
        internal static string WriteArchive(string folder, G64xArchive.ArchiveType type, Guid camera)
        {
            var file = Path.Combine(folder, "camera.g64");
            // The same camera id serves as both collection and encoder.
            var info = new G64FileInfo { CollectionGuid = camera, EncoderGuid = camera, CollectionName = "Lobby", EncoderName = "Lobby", MediaTypeGuid = Guid.NewGuid() };
            // The writer's using block ends before G64xArchive.Write reads the file, so the g64
            // file is complete and closed when it is archived.
            using (var pool = new MemoryBufferPool("RestoreTests"))
            using (var writer = ArchiveFile.CreateG64File(file, info))
            {
                // Each frame is a single RTP packet of 100 bytes, stamped Start + i seconds both
                // as the packet time and as FrameTime.
                for (int i = 0; i < 10; i++)
                    using (var frame = new G64FrameInfo(new[] { RtpPacket.Create(pool, 26, true, (ushort)i, 0, 0, new byte[100], 0, 100, Start.AddSeconds(i)) }) { FrameTime = Start.AddSeconds(i) })
                        writer.AddFrame(frame);
            }
            var archive = Path.Combine(folder, "backup.g64x");
            // The archive holds just the one file written above, under the camera's id and name.
            G64xArchive.Write(archive, type, camera, "Lobby", null, new[] { file });
            return archive;
        }

        private static ArchiveTransferResult Restore(string archive, DateTime from, out IArchiveTransferContext context)
        {
            // The stream id is the archive path.
            var stream = new TransferStreamConfig { TransferId = Guid.NewGuid(), StreamId = archive, RetentionPeriod = -1 };
            // RestoreGroupConfig is created by name through the builder's assembly. Its one
            // Restore entry asks for the archive from the given time up to DateTime.MaxValue, so
            // the lower bound alone selects what is restored.
            var group = (ITransferGroupConfig)Activator.CreateInstance(typeof(ArchiveImporterBuilder).Assembly.GetType("Lantedor.Archiver.ArchiveTransfer.Common.RestoreGroupConfig"),
                "Restore", Guid.NewGuid(), new List<TransferStreamConfig> { stream }, new List<Restore> { new Restore(archive, from, DateTime.MaxValue, -1) });
            var importer = new ArchiveImporterBuilder().Build(stream.TransferId, stream, group, null, new LeakyBucket(0));
            var ctx = context = new ArchiveTransferContext(stream, group, archive);
            // Callflow drives the Run iterator, and the transfer result is read from the context
            // once it has run.
            Callflow.Execute(Run(importer, ctx));
            return ctx.TransferResult;
        }

        private static IEnumerator<IContinuation> Run(IArchiveImporter importer, IArchiveTransferContext context)
        {
            // A single step yields the continuation that ImportArchive returns.
            yield return importer.ImportArchive(CancellationToken.None, context);
        }

        /// <summary>The agent's restore command, as the server host runs the archiver role of 051.xml: a backup becomes a restore group of the transfers.</summary>
        [Fact]
        public void A_backup_restored_by_the_agent_command_becomes_a_restore_group_of_the_transfers()
        {
            // The server id builds the agent's address below, and the lobby id names the camera in
            // the commands.
            const string server = "6c2a1f0e-3d45-4b6a-9e01-0a1b2c3d4e51", lobby = "af6e5d4c-7b89-4fae-9d45-4e5f6a7b8c51";
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Replies arrive through the host's Received event, and the blocking collection lets
            // the test wait for them with a timeout.
            var replies = new System.Collections.Concurrent.BlockingCollection<string>();
            // Restore groups cached by an earlier run would be loaded again at the agent's start.
            var cache = Path.Combine(baseDirectory, "ArchiverCache", "TransferGroups");
            if (Directory.Exists(cache))
                Directory.Delete(cache, true);
            // The host loads the archiver assembly with the 051.xml directory; its console output
            // is discarded.
            using (var host = new global::ServerHost.ServerHost(Path.Combine(baseDirectory, "LantedorArchiver.dll"), Path.Combine(baseDirectory, "directories", "051.xml"), TextWriter.Null))
            {
                // Only replies to the restore command are kept, and the first value carries the
                // reply text.
                host.Received += (name, values) => { if (name == "ArchiverRestoreBackupSetForSpecificCamera") replies.Add((string)values[0]); };
                var agent = (Lantedor.Archiver.ArchiverAgent)host.Portal.CreateServiceProxy<object>("gspot://" + server + "/ArchiverAgent_" + server + "/ArchiverAgent");
                // Polls for up to 100 × 100 ms, 10 s in all, until the agent has its transfer
                // manager, so the commands run only after it exists.
                for (int i = 0; i < 100 && agent.OmnicastArchiver?.ArchiveTransferManager == null; i++)
                    Thread.Sleep(100);
                string reply;

                // The command's arguments are the archive path, 7 and the camera id; here the path
                // names a file that was never written.
                host.Execute("ArchiverRestoreBackupSetForSpecificCamera " + Path.Combine(m_folder, "none.g64x") + " 7 " + lobby);
                // Waits up to 10 s for the reply.
                Assert.True(replies.TryTake(out reply, 10000));
                Assert.EndsWith("doesn't exist!", reply);

                // A backup archive of the lobby camera, written into the test folder.
                host.Execute("ArchiverRestoreBackupSetForSpecificCamera " + WriteArchive(m_folder, G64xArchive.ArchiveType.Backup, new Guid(lobby)) + " 7 " + lobby);
                Assert.True(replies.TryTake(out reply, 10000));
                Assert.StartsWith("Restore command sent", reply);
                var groups = "";
                // The group appears some time after the reply, so the status text is polled for up
                // to 10 s until it is no longer empty.
                for (int i = 0; i < 100 && groups == ""; i++, Thread.Sleep(100))
                    groups = agent.ArchiveTransferManager.ShowCurrentTransferStatus();
                Assert.Contains("ArchiveTransferGroupController", groups);
            }
            // This run's restore group is cached there, so the folder is removed to keep later
            // runs from loading it at start.
            Directory.Delete(cache, true);
        }

        [Fact]
        public void An_archive_that_is_no_backup_nor_export_is_refused()
        {
            IArchiveTransferContext context;
            // A sequential archive is neither a backup nor an export, so the importer refuses it
            // with InvalidInputFile.
            var result = Restore(WriteArchive(G64xArchive.ArchiveType.Sequential), DateTime.MinValue, out context);
            Assert.Equal(TransferResultCode.InvalidInputFile, result.Code);
        }

        [Fact]
        public void An_archive_wholly_before_the_range_asked_ends_with_nothing_restored()
        {
            IArchiveTransferContext context;
            // Restoring from Start + 10 s lies past the last frame at Start + 9 s. The transfer
            // still reports Success, but it creates no file.
            var result = Restore(WriteArchive(G64xArchive.ArchiveType.Backup), Start.AddSeconds(10), out context);
            Assert.Equal(TransferResultCode.Success, result.Code);
            Assert.Equal(string.Empty, context.LastCreatedFiles);
        }
    }
}
