/*
 * Turns many kinds of input into video tile content groups. These include video files, dragged
 * shell files, dropped file paths, still-frame triples, field collections naming a camera,
 * sequence, video file, cash register or access point, and sub-contents for incidents and playback
 * activities. File-path input goes through a static least-recently-used cache of VideoFile objects
 * that all instances share, guarded by a lock. Every file route ends in the IVideoFile overload.
 * That overload chooses sequential playback, a multi-tile export package or a plain video file
 * content based on file kind and archive type. Any input no branch handles falls back to the base
 * builder.
 */
namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Platform.Interfaces.Security;
    using Lantedor.Platform.Interfaces.Video;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Cache;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Incident;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Reporting.Video.Contents;
    using Lantedor.Synergis.Routables.Common.Helpers;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Tiles.Contents.Extensions;
    using Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;
    using Lantedor.Synergis.Windows.Data.Dialogs;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Video.IO;
    using Lantedor.VideoSurveillance.Interfaces.Video;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    
    /// <summary>
    /// Contains information to create all video contents.
    /// </summary>
    public sealed class VideoContentBuilder : ContentBuilderExtensionBase
    {
        #region Fields
        /// <summary>
        /// The path-keyed cache and its order list must always hold the same set of paths. The list
        /// runs from least recently used at the head to most recently used at the tail. Both are
        /// only touched while holding the lock on s_videoFileContentCache.
        /// </summary>
        private static readonly Dictionary<string, VideoFile> s_videoFileContentCache = new Dictionary<string, VideoFile>();
        private static readonly LinkedList<string> s_videoFileContentCacheOrder = new LinkedList<string>();
        /// <summary>
        /// Once an insert makes the dictionary hold 11 entries, the head path is evicted, which
        /// brings the count back to 10.
        /// </summary>
        private const int VideofileCacheMaxSize = 10;
        #endregion
        
        #region Properties
        /// <summary>
        /// Gets the content types supported by this builder.
        /// </summary>
        public override ContentTypes ContentTypes
        {
            get
            {
                return ContentTypes.Video;
            }
        }

        /// <summary>
        /// Gets the priority of the builder.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 90;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a content group based on the input data.
        /// </summary>
        /// <param name="input">Data from which to create the group.</param>
        /// <returns>A TileContentGroup filled with content.</returns>
        public override ITileContentGroup Build(object input)
        {
            // Inputs are tested in order: an IVideoFile first, then a dragged shell file, then a
            // data object carrying a string path.
            var videoFile = input as IVideoFile;
            var draggedFile = input as ShellDraggedFile;
            var dataObject = input as IDataObject;

            if (videoFile != null)
            {
                return BuildContentFromVideoFile(videoFile);
            }

            if (draggedFile != null)
            {
                return BuildContentFromVideoFile(draggedFile.File);
            }

            // An invalid or unreadable path makes the file builder return null. Control then falls
            // through to base.Build instead of returning null.
            if (dataObject != null && dataObject.GetDataPresent(typeof (String)))
            {
                var filePath = dataObject.GetData(typeof (String)) as String;
                var result = BuildContentFromVideoFile(filePath);
                if (result != null)
                {
                    return result;
                }
            }

            return base.Build(input);
        }

        /// <summary>
        /// Builds the content from the various data received.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        /// The content built.
        /// </returns>
        protected override ITileContentGroup Build(IEnumerable data)
        {
            // The data is materialized into a list once, so it can be counted and indexed without
            // enumerating it again.
            IList<object> objectArray = data as IList<object> ?? data.Cast<object>().ToList();

            // Only an exact triple in this order (camera, still-frame info, timestamp) becomes a
            // still frame. Any other shape goes to the base builder.
            if (objectArray.Count() == 3 && objectArray[0] is IBOCamera && objectArray[1] is IAlarmStillFrameInfo && objectArray[2] is DateTime)
            {
                var camera = (IBOCamera)objectArray[0];
                var eventSnapshotInfo = (IAlarmStillFrameInfo)objectArray[1];
                var selectedTime = (DateTime)objectArray[2];
                return TileContentGroup.Build(Workspace, new StillFrameContent(camera, eventSnapshotInfo, selectedTime));
            }

            return base.Build(objectArray);
        }

        /// <summary>
        /// Gets the type of the object.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <returns>A link to the the associated value.</returns>
        public override Type GetObjectType(String objectTypeName)
        {
            // Only the exact name "VideoContent" is resolved here. The match is case-sensitive,
            // and other names go to the base.
            if (objectTypeName == "VideoContent")
            {
                return typeof (VideoContent);
            }

            return base.GetObjectType(objectTypeName);
        }

        /// <summary>
        /// Attempts to build the sub content from the field passed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="current">The current.</param>
        /// <returns>
        /// Collection of sub content built by the current builder.
        /// </returns>
        public override IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            // current stays null unless an entity sub-builder runs and sets CurrentTileContent.
            current = null;

            var subContents = new List<ITileContent>();
            // An empty source skips the entity lookup only. The incident and playback-activity
            // checks below still run on the fields.
            if (source != Guid.Empty)
            {
                SubContentsBuilderBase subContentBuilder = null;

                // Fist we have to choose the SubContentsBuilderBase that we are going to use.
                IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(source);

                if (boEntity != null)
                {
                    EntityType entityType = boEntity.Type;

                    // Entity types other than these three leave the sub-builder null, so that
                    // entity adds no contents.
                    switch (entityType)
                    {
                        // Cameras, sequences and access points are the only entities supported.
                        case EntityType.Camera:
                        case EntityType.Sequence:
                        case EntityType.AccessPoint:
                            subContentBuilder = new SubContents.CameraSubContentBuilder();
                            break;
                    }
                }

                // If there's any valid SubContentBuilder, we initialize it.
                if (subContentBuilder != null)
                {
                    // The sub-builder needs the workspace before Build, because its privilege
                    // checks read Workspace.Privileges.
                    subContentBuilder.Initialize(Workspace);
                    // Build appends into subContents through the ref list and may also rewrite the
                    // CameraGuid entry in fields.
                    subContentBuilder.Build(boEntity, fields, ref subContents);
                    current = subContentBuilder.CurrentTileContent;
                }
            }

            if (fields.Contains(FieldKeys.IncidentGuid))
            {
                // Check to see if the selected entity is an incident - and don't add selection if it's not
                var incidentGuid = fields.GetValueOrDefault<Guid>(FieldKeys.IncidentGuid);
                IIncident incident = Proxy.IncidentManager.GetIncident(incidentGuid);
                if (incident != null)
                {
                    // Check if triggered from incident
                    var tileRecordingFormat = incident.GetAttachedData("tileRecording");
                    // The attached recording data must hold exactly one item. None or several
                    // means no sequential playback is added.
                    if (tileRecordingFormat != null && tileRecordingFormat.Count == 1)
                    {
                        var tileRecording = new Lantedor.Synergis.Windows.Data.IncidentPlugins.TileRecording(tileRecordingFormat[0].Data);
                        // A recording with no edits adds nothing.
                        if (tileRecording.Edit.Count > 0)
                        {
                            subContents.Add(new SequentialPlaybackContent(incidentGuid, parent));
                        }
                    }
                }
            }

            // Playback activity content is added only when the field exists and equals Playback. A
            // malformed description gives null, and null is not added.
            if (fields.Contains(FieldKeys.ActivityType) && fields.GetValueOrDefault<ActivityType>(FieldKeys.ActivityType) == ActivityType.Playback)
            {
                var content = BuildPlaybackActivityContent(fields);
                if (content != null)
                {
                    subContents.Add(content);
                }
            }

            return subContents;
        }
        #endregion
        
        #region ContentBuilderExtensionBase Implementation

        /// <summary>
        /// Builds the content from the guids and entity types.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        /// The content built.
        /// </returns>
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            // Keys are tried in a fixed priority: camera, sequence, video file, cash register,
            // then access point. Only the first valid key is used. If none matches, or its entity
            // cannot be found, the result is null.
            ITileContentGroup result = null;

            if (IsValidGuidField(data, FieldKeys.CameraGuid))
            {
                var cameraGuid = data.GetValueOrDefault<Guid>(FieldKeys.CameraGuid);
                // Camera data is prefetched before the lookup, so the entity and its privileges
                // are requested with the listed fields.
                PrefetchCamerasForVideoContent(new List<Guid> { cameraGuid });
                if (Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid) == null)
                    return null;

                var hasVideoPrivilege = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowVideo);
                var hasVideoPlaybackPrivilege = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowPlaybackVideo);

                // Either privilege is enough. Only a camera without both yields null.
                if (!hasVideoPrivilege && !hasVideoPlaybackPrivilege)
                    return null;

                var videoContent = new VideoContent(data);
                result = TileContentGroup.Build(Workspace, videoContent);
            }
            else if (IsValidGuidField(data, FieldKeys.SequenceGuid))
            {
                var sequenceGuid = data.GetValueOrDefault<Guid>(FieldKeys.SequenceGuid);
                result = SequenceContent.Build(Workspace, sequenceGuid);
            }
            else if (data.Contains(FieldKeys.VideoFile)) // Video file wrapper
            {
                // A present but null video file leaves result null.
                var videoFile = data.GetValueOrDefault<VideoFile>(FieldKeys.VideoFile);
                if (videoFile != null)
                {
                    result = BuildContentFromVideoFile(videoFile);
                }
            }
            else if (IsValidGuidField(data, FieldKeys.CashRegisterGuid))
            {
                result = CashRegisterContent.Build(Workspace, data);
            }
            else if (IsValidGuidField(data, FieldKeys.AccessPointGuid))
            {
                var accessPointGuid = data.GetValueOrDefault<Guid>(FieldKeys.AccessPointGuid);
                var entity = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);

                if (entity != null)
                {
                    // The prefetch is skipped when there are no cameras. An access point with no
                    // cameras still yields a group built from an empty list.
                    if (entity.Cameras.Any())
                    {
                        PrefetchCamerasForVideoContent(entity.Cameras);
                    }

                    var subContents = new List<ITileContent>();
                    foreach (Guid cameraGuid in entity.Cameras)
                    {
                        var videoContent = new VideoContent(cameraGuid);
                        videoContent.Initialize(Workspace);
                        subContents.Add(videoContent);
                    }

                    result = TileContentGroup.Build(Workspace, subContents);
                }
            }

            return result;
        }

        private void PrefetchCamerasForVideoContent(IList<Guid> cameras)
        {
            // Requests the listed camera attributes in bulk for all given guids, sorted by guid.
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(Proxy, cameras.AsEnumerable(), EntityType.Camera,
                ValidFlags.Description |
                ValidFlags.Picture |
                ValidFlags.ModelType |
                ValidFlags.Status |
                ValidFlags.CustomFields |
                ValidFlags.Analytics |
                ValidFlags.Timestamp |
                ValidFlags.ZOrder |
                ValidFlags.Locking |
                ValidFlags.Restrictions |
                ValidFlags.Owner |
                ValidFlags.Partitions |
                ValidFlags.Priority |
                ValidFlags.Acf |
                ValidFlags.History,
                SortingOption.SortByGuid);
        }

        /// <summary>
        /// Builds the content from a video file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        /// Returns an ITileContentGroup.
        /// </returns>
        private ITileContentGroup BuildContentFromVideoFile(String filePath)
        {
            ITileContentGroup result = null;
            // A path must pass at least one of the two validity checks before the cache is
            // consulted. Otherwise null is returned without touching the cache.
            if (VideoFile.IsValidVideoFile(filePath) || VideoFile.IsValidMediaFile(filePath))
            {
                // A single lock guards both static collections, because every builder instance
                // shares them.
                lock (s_videoFileContentCache)
                {
                    VideoFile videoFile;
                    // There are three cases. A miss creates and caches a new file. A cached file
                    // that fails the integrity check is replaced. A healthy hit is moved to the
                    // tail as most recently used.
                    if (!s_videoFileContentCache.TryGetValue(filePath, out videoFile))
                    {
                        videoFile = AddVideoFileToCache(filePath);
                    }
                    else if (!videoFile.CheckFileIntegrity())
                    {
                        s_videoFileContentCache.Remove(filePath);
                        s_videoFileContentCacheOrder.Remove(filePath);
                        videoFile = AddVideoFileToCache(filePath);
                    }
                    else if (s_videoFileContentCacheOrder.Last.Value != filePath)
                    {
                        //Update the LRU order
                        s_videoFileContentCacheOrder.Remove(filePath);
                        s_videoFileContentCacheOrder.AddLast(filePath);
                    }

                    // A file that is cached but invalid stays in the cache and yields null. It
                    // keeps taking a slot until it is evicted or replaced.
                    if (videoFile.IsValid())
                    {
                        // Indirectly adds the video to the Video tile.
                        result = BuildContentFromVideoFile(videoFile);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The caller must already hold the cache lock. Example: with 10 paths cached, adding an
        /// 11th appends it at the tail, the count becomes 11, and the head path is removed from
        /// both collections.
        /// </summary>
        private static VideoFile AddVideoFileToCache(String filePath)
        {
            var result = new VideoFile(filePath, false);
            s_videoFileContentCache[filePath] = result;
            s_videoFileContentCacheOrder.AddLast(filePath);

            if (s_videoFileContentCache.Count > VideofileCacheMaxSize)
            {
                s_videoFileContentCache.Remove(s_videoFileContentCacheOrder.First());
                s_videoFileContentCacheOrder.RemoveFirst();
            }

            return result;
        }

        /// <summary>
        /// Builds the content from a video file.
        /// </summary>
        /// <param name="videoFile">The video file.</param>
        /// <returns>
        /// Returns an ITileContentGroup.
        /// </returns>
        private ITileContentGroup BuildContentFromVideoFile(IVideoFile videoFile)
        {
            // The media-file test is tried first. A media file whose archive type is neither
            // sequential, export nor backup yields null, even if it would also pass the video-file
            // test.
            ITileContentGroup result = null;
            if (VideoFile.IsValidMediaFile(videoFile.FilePath))
            {
                if (videoFile.ArchiveType == G64xArchive.ArchiveType.Sequential)
                {
                    result = BuildSequentialPlaybackContent(videoFile);
                }
                else if (videoFile.ArchiveType == G64xArchive.ArchiveType.Export || videoFile.ArchiveType == G64xArchive.ArchiveType.Backup)
                {
                    result = BuildMultiTileExportPackageContent(videoFile);
                }
            }
            else if (VideoFile.IsValidVideoFile(videoFile.FilePath))
            {
                var videoFileContent = VideoFileContent.Build(videoFile);
                result = TileContentGroup.Build(Workspace, videoFileContent);
            }

            return result;
        }

        /// <summary>
        /// Builds the sequential playback content.
        /// </summary>
        /// <param name="videoFile">The video file.</param>
        /// <returns>
        /// Returns an ITileContentGroup.
        /// </returns>
        private ITileContentGroup BuildSequentialPlaybackContent(IVideoFile videoFile)
        {
            // Creates a group for the sequence
            var content = new IncidentContent();

            // Create the sequence that will be added to the content.
            // This layering of tile-group is needed for the lower layer of the tile to change the video
            // associated depending on the playback type.
            var groupContent = new SequentialPlaybackFileContent(videoFile, content);

            // The incident content is initialized before the sequential file content is merged
            // into it. That file content was given the incident content as its parent.
            content.Initialize(Workspace);
            content.Merge(groupContent);

            return content;
        }

        /// <summary>
        /// Builds the multi-tile export package content.
        /// </summary>
        /// <param name="videoFile">The video file.</param>
        /// <returns>
        /// Returns an ITileContentGroup.
        /// </returns>
        private ITileContentGroup BuildMultiTileExportPackageContent(IVideoFile videoFile)
        {
            ITileContentGroup result = null;
            // Only an export archive with package data is split into per-tile sequences. A backup
            // archive, or an export without data, takes the single-content branch below.
            if (!String.IsNullOrEmpty(videoFile.SpecificData) && videoFile.ArchiveType == G64xArchive.ArchiveType.Export)
            {
                try
                {
                    var group = new VideoExportPackageContent();
                    group.Initialize(Workspace);
                    var specData = XmlMultiTileExportPackage.Deserialize(videoFile.SpecificData);

                    foreach (var sequence in specData.Sequences)
                    {
                        // Each sequence is padded by 10 seconds on each side and starts playing at
                        // its own start. Example: 12:00:00–12:01:00 gives begin 11:59:50, end
                        // 12:01:10 and video time 12:00:00.
                        var content = VideoFileContent.Build(videoFile, sequence.Source, sequence.SourceUri, new DateTimeRange(sequence.StartTime, sequence.EndTime));
                        content.BeginTime = sequence.StartTime - TimeSpan.FromSeconds(10);
                        content.EndTime = sequence.EndTime + TimeSpan.FromSeconds(10);
                        content.VideoTime = sequence.StartTime;
                        // TileId from the package places each sequence in its original tile
                        // position.
                        group.Add(content, sequence.TileId);
                    }

                    result = group;
                }
                catch (Exception ex)
                {
                    // A deserialization or build failure is shown to the user, and the method
                    // returns null instead of a partly filled group.
                    Lantedor.Windows.Controls.EmoMessageBox.ShowException(ex);
                }
            }
            else
            {
                result = new TileContentGroup();
                var content = VideoFileContent.Build(videoFile, videoFile.EntityId, String.Empty);
                result.Initialize(Workspace);
                result.Merge(content);
            }

            return result;
        }

        /// <summary>
        /// Builds the playback content from a video activity.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <returns>
        /// Returns an IVideoContent.
        /// </returns>
        private IVideoContent BuildPlaybackActivityContent(FieldsCollection fields)
        {
            IVideoContent tileContent = null;

            // The camera comes from ImpactedEntityId, and the time range comes from the serialized
            // description.
            var cameraGuid = fields.GetValueOrDefault<Guid>(FieldKeys.ImpactedEntityId);
            var description = fields.GetValueOrDefault<String>(FieldKeys.SerializedDescription);

            var entity = Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
            if (entity != null && !String.IsNullOrEmpty(description))
            {
                var helper = DescriptionHelper.Deserialize(description);
                const String dateFormat = "MM/dd/yyyy HH:mm:ss.fff";
                // The description must hold exactly two DateTime parameters. Other shapes give
                // null.
                if (helper != null &&
                    helper.Parameters != null &&
                    helper.Parameters.Count == 2 &&
                    helper.Parameters[0].ParameterTypeName == typeof(DateTime).Name &&
                    helper.Parameters[1].ParameterTypeName == typeof(DateTime).Name)
                {
                    // ParseExact uses the invariant culture with millisecond precision. A value in
                    // any other format throws FormatException, which this method does not catch.
                    var start = DateTime.ParseExact(helper.Parameters[0].ParameterValue, dateFormat, (IFormatProvider)CultureInfo.InvariantCulture);
                    var end = DateTime.ParseExact(helper.Parameters[1].ParameterValue, dateFormat, (IFormatProvider)CultureInfo.InvariantCulture);                    

                    tileContent = new VideoContent(entity);
                    tileContent.VideoMode = VideoMode.Selective;
                    // The playback window is padded by 25 seconds on each side and loops, while
                    // the selection marks the raw range. Example: 10:00:00–10:00:30 gives a window
                    // from 09:59:35 to 10:00:55, and playback starts at 09:59:35.
                    tileContent.BeginTime = start - new TimeSpan(0, 0, 25);
                    tileContent.EndTime = end + new TimeSpan(0, 0, 25);
                    tileContent.VideoTime = tileContent.BeginTime;
                    tileContent.IsLooping = true;
                    tileContent.SelectionStart = start;
                    tileContent.SelectionEnd = end;
                }
            }

            return tileContent;
        }
        #endregion
    }
}
