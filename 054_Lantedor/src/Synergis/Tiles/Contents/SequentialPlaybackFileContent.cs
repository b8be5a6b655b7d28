/*
 * Sequential playback content backed by an exported video file instead of an entity. The file is
 * supplied at construction, and its SpecificData feeds both the attached incident data and the
 * tile recording. For each tile playback, BuildVideoContent turns the playback's source and time
 * range into file-based video content. RetrieveCameraItem turns the same source into a camera item
 * named from the file. The title is the file's name.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Lantedor.Archiver.Common;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Workspace;
using Lantedor.Synergis.Reporting.Video.Contents;
using Lantedor.Synergis.Resources.Image;
using Lantedor.Synergis.Workspace.Video.Contents;
using Lantedor.Synergis.Windows.Data.IncidentPlugins;



namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Content for single video file tile
    /// </summary>
    public class SequentialPlaybackFileContent : SequentialPlaybackContent
    {
        #region Properties

        private IVideoFile m_videoFile;
        public IVideoFile VideoFile
        {
            get { return m_videoFile; }
            protected set { m_videoFile = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a content from a video file
        /// </summary>
        /// <param name="videoFile">Video file</param>
        /// <param name="parentContent">Parent's content</param>
        public SequentialPlaybackFileContent(IVideoFile videoFile, ITileContentGroup parentContent)
            : base(Guid.Empty, parentContent)
        {
            // The base is given Guid.Empty, so the file held here is what identifies the content.
            m_videoFile = videoFile;
            // The file's SpecificData is attached under the key tileRecordingData and also used to
            // build the tile recording, so both start from the same data.
            AttachedData = new List<IncidentDataEntry>()
            {
                new IncidentDataEntry("tileRecordingData", videoFile.SpecificData)
            };
            m_tileRecording = new TileRecording(videoFile.SpecificData);
        }


        #endregion

        #region Protected constructors

        protected SequentialPlaybackFileContent()
        { }

        #endregion

        #region Overrides
        /// <summary>
        /// Clone to another object
        /// </summary>
        /// <param name="clone">Object to clone this instance into</param>
        protected override void CloneCore(IContent clone)
        {
            // This class's members are copied before base.CloneCore runs, and the clone refers to
            // the same VideoFile object.
            SequentialPlaybackFileContent cloneContent = clone as SequentialPlaybackFileContent;

            if (cloneContent != null)
            {
                cloneContent.VideoFile = VideoFile;
                cloneContent.AttachedData = AttachedData;
                cloneContent.TileRecording = TileRecording;
            }

            base.CloneCore(clone);
        }

        protected override IVideoContent BuildVideoContent(TilePlayback tilePlayback)
        {
            // The video content covers the playback from StartTime to EndTime, taken from the same
            // file and source.
            return VideoFileContent.Build(m_videoFile, tilePlayback.Source, tilePlayback.SourceUri, new DateTimeRange(tilePlayback.StartTime, tilePlayback.EndTime));
        }

        protected override void DetermineTitle()
        {
            // The file name without folder or extension; for example, C:\Exports\clip01.mp4 gives
            // clip01.
            Title = System.IO.Path.GetFileNameWithoutExtension(m_videoFile.FilePath);
            FullPathTitle = Title;
        }

        protected override IEntityItem RetrieveCameraItem(TilePlayback tilePlayback)
        {
            // The playback source is converted to an encoder id, and the display name for that id
            // is looked up in the file.
            Guid cameraId = tilePlayback.Source.ToVideoEncoderId();
            return new VideoFileEntityItem(cameraId, m_videoFile.GetMediaSourceName(cameraId));
        }

        /// <summary>
        /// Minimal entity item for a source inside a file: Entity is never assigned and stays null,
        /// Type is always Camera, and the icon is the exported-video image.
        /// </summary>
        private class VideoFileEntityItem : IEntityItem
        {
            public IBOEntity Entity { get; private set; }

            public Guid Guid { get; private set; }

            public System.Windows.Media.ImageSource Icon
            {
                get { return ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.ExportedVideo); }
            }

            public string Name { get; private set; }

            public EntityType Type { get { return EntityType.Camera; } }

            public VideoFileEntityItem(Guid guid, string name)
            {
                Guid = guid;
                Name = name;
            }
        }

        #endregion
    }
}
