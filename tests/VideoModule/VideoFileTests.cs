/*
 * Tests reading exported video through VideoFile, adding bookmarks to G64x archives with
 * ArchiveFile, and round-tripping and copying transfer group configuration. Each archive test
 * writes a fresh archive with the archiver tests' WriteArchive into its own temporary folder;
 * xUnit builds a new instance for every test, so the constructor creates that folder and Dispose
 * deletes it with everything in it. The transfer group item test stands a RealProxy in for the
 * changed IBOTransferGroup entity, answering each property call itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Lantedor;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer;
using Xunit;

namespace Tests.VideoModule
{
    // The vault, the video tile and the export read an exported file through VideoFile (054's VaultPresenter,
    // VideoContentBuilder, VideoExportSequence): a media archive (G64x) or one video file (G64).
    public class VideoFileTests : IDisposable
    {
        private static readonly Guid Camera = new Guid("33333333-0000-0000-0000-000000000001");
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// A new GUID per instance keeps parallel or repeated runs from sharing a folder.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "VideoFileTests_" + Guid.NewGuid().ToString("N"));

        public VideoFileTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void An_exported_archive_and_its_video_file_give_the_camera_kind_sources_and_times()
        {
            var archive = new VideoFile(Tests.Archiver.RestoreTests.WriteArchive(m_folder, G64xArchive.ArchiveType.Export, Camera));
            // Opens camera.g64, which the test expects WriteArchive to leave in the same folder.
            var file = new VideoFile(Path.Combine(m_folder, "camera.g64"));

            foreach (var video in new[] { archive, file })
            {
                Assert.True(video.IsValid());
                Assert.Equal(Camera, video.EntityId);
                Assert.Equal("Lobby", video.CameraName);
                Assert.Equal(Camera, video.UniqueSources.Single().Collection);
                // Both report the same span, nine seconds from the start.
                Assert.Equal(Start, video.StartTime);
                Assert.Equal(Start.AddSeconds(9), video.EndTime);
            }
            Assert.Equal(G64xArchive.ArchiveType.Export, archive.ArchiveType);
            Assert.Equal("Lobby", archive.GetMediaSourceName(Camera));
        }

        [Fact]
        public void Files_are_told_apart_by_extension_and_a_changed_or_unreadable_file_is_caught()
        {
            // The extension check ignores case: G64X counts as a media file, only g64 counts as a
            // video file, and mp4 or null is refused without throwing.
            Assert.True(VideoFile.IsValidMediaFile("clip.G64X"));
            Assert.False(VideoFile.IsValidVideoFile("clip.g64x"));
            Assert.True(VideoFile.IsValidVideoFile("clip.g64"));
            Assert.False(VideoFile.IsValidFilename("clip.mp4"));
            Assert.False(VideoFile.IsValidFilename(null));

            var path = Tests.Archiver.RestoreTests.WriteArchive(m_folder, G64xArchive.ArchiveType.Sequential, Camera);
            var video = new VideoFile(path);
            Assert.True(video.CheckFileIntegrity());
            // Appending four bytes changes the file, so the integrity check that passed now fails.
            File.AppendAllText(path, "more");
            Assert.False(video.CheckFileIntegrity());

            var junk = Path.Combine(m_folder, "junk.g64x");
            File.WriteAllText(junk, "not an archive");
            // Unreadable content makes IsValid false, while a missing file already throws in the
            // constructor.
            Assert.False(new VideoFile(junk).IsValid());
            Assert.Throws<FileNotFoundException>(() => new VideoFile(Path.Combine(m_folder, "none.g64")));
        }
    }

    // A bookmark added on a video file's tile (054's VideoFileContent) is written into the exported archive, beside the
    // collection's video, and read back from that source; the video stays as it was.
    public class VideoFileBookmarkTests : IDisposable
    {
        private static readonly Guid Camera = new Guid("33333333-0000-0000-0000-000000000002");
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc);
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "VideoFileBookmarkTests_" + Guid.NewGuid().ToString("N"));

        public VideoFileBookmarkTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void A_bookmark_is_read_back_from_its_collection_and_the_video_is_kept()
        {
            var path = Tests.Archiver.RestoreTests.WriteArchive(m_folder, G64xArchive.ArchiveType.Export, Camera);

            // The bookmark is placed five seconds into the camera's nine seconds of video.
            ArchiveFile.AddBookmarkToG64x(path, Camera, Start.AddSeconds(5), "Door forced");

            // The archive is disposed before VideoFile opens the same path.
            using (var archive = new G64xArchive(path))
            {
                var bookmark = archive.GetEventsFromSource(archive.Sources.Single()).Single(e => e.Type == ArchiverEventType.UserBookmark);
                Assert.Equal(Start.AddSeconds(5), bookmark.Timestamp);
                Assert.Equal("Door forced", bookmark.Note);
            }
            var video = new VideoFile(path);
            Assert.True(video.IsValid());
            Assert.Equal(Start, video.StartTime);
            Assert.Equal(Start.AddSeconds(9), video.EndTime);
        }

        [Fact]
        public void A_bookmark_of_another_collection_is_refused_and_the_archive_left_as_it_was()
        {
            var path = Tests.Archiver.RestoreTests.WriteArchive(m_folder, G64xArchive.ArchiveType.Export, Camera);
            // The bytes kept here show afterwards that a refused bookmark leaves the file
            // unchanged.
            var before = File.ReadAllBytes(path);

            // The random GUID matches no collection in the archive, so the bookmark is refused
            // with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => ArchiveFile.AddBookmarkToG64x(path, Guid.NewGuid(), Start, "Elsewhere"));

            Assert.Equal(before, File.ReadAllBytes(path));
        }
    }

    // A transfer group's configuration (054's transfer group dialogs and manual transfer write it into the
    // entity's Config, the archive transfer service reads it back).
    public class TransferGroupXmlTests
    {
        [Fact]
        public void The_configuration_read_back_keeps_its_criteria_schedule_and_destination_and_a_copy_is_apart()
        {
            var destination = Guid.NewGuid();
            var xml = new TransferGroupXml { Destination = destination, SimultaneousDownload = 12, MinutesToIgnore = 1440 };
            xml.Schedule.Enabled = true;
            xml.Schedule.Monday = true;
            xml.Criterias.Everything = false;
            xml.Criterias.Alarms = true;
            xml.Criterias.OffloadBefore = 30;
            xml.Criterias.AdditionalTimeRange.IsEnable = true;
            xml.Criterias.AdditionalTimeRange.LastPeriodInMinute = 60;
            xml.Criterias.AbsoluteRanges.Add(new DateTimeRange(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc)));

            // A full round trip through the XML text.
            var read = TransferGroupXml.Deserialize(xml.Serialize());

            Assert.Equal(destination, read.Destination);
            Assert.Equal(12, read.SimultaneousDownload);
            Assert.Equal(1440, read.MinutesToIgnore);
            // Fields that were not set, such as Sunday and Bookmarks, stay false.
            Assert.True(read.Schedule.Enabled && read.Schedule.Monday && !read.Schedule.Sunday);
            Assert.False(read.Criterias.Everything);
            Assert.True(read.Criterias.Alarms && !read.Criterias.Bookmarks);
            Assert.Equal(30, read.Criterias.OffloadBefore);
            Assert.Equal(60, read.Criterias.AdditionalTimeRange.LastPeriodInMinute);
            // The end time is compared after ToUniversalTime, so the check holds whatever
            // DateTimeKind the read-back value has.
            Assert.Equal(new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc), read.Criterias.AbsoluteRanges.Single().EndTime.ToUniversalTime());

            // Changing the copy's criteria and schedule leaves the original as it was, so those
            // nested objects are not shared.
            var copy = new TransferGroupXml(read);
            copy.Criterias.Alarms = false;
            copy.Schedule.Monday = false;
            Assert.True(read.Criterias.Alarms && read.Schedule.Monday);
        }

        // The archive transfer page updates a listed group from its entity when another workstation changes it.
        [Fact]
        public void A_listed_group_with_a_state_takes_the_sources_of_its_changed_entity()
        {
            var proxy = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml")).Connect(ApplicationType.SecurityDesk);
            // The state carries only a source id and a name; the sources come from the entity
            // passed to Update.
            var item = new TransferGroupItem(new TransferGroupState { ArchiveSourceId = Guid.NewGuid(), Name = "Nightly" }, proxy);

            item.Update((IBOTransferGroup)new ChangedGroup().GetTransparentProxy());

            Assert.Equal(ChangedGroup.Source, item.Sources.Single());
        }

        /// <summary>
        /// Serves as the changed entity: Name answers "Offsite", Sources answers a list holding one
        /// fixed GUID, and any other member gets its return type's default, zero for value types
        /// and null otherwise.
        /// </summary>
        private sealed class ChangedGroup : RealProxy
        {
            public static readonly Guid Source = Guid.NewGuid();

            public ChangedGroup() : base(typeof(IBOTransferGroup)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                object value = call.MethodName == "get_Name" ? "Offsite" : call.MethodName == "get_Sources" ? new List<Guid> { Source } : type.IsValueType ? Activator.CreateInstance(type) : null;
                // Returns the value with no out arguments, in the call's own context.
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
