// More of the generated piece of VideoContent that the checkout lost (see VideoContent.Properties.cs): the fields and
// properties VideoContent's own files read and set and that no file declares, written from those uses, and the members
// of the video and audio content contracts that 054's viewers, widgets and sequential playback call on it.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Synergis.Tiles.Contents
{
    public partial class VideoContent
    {
        public static readonly DependencyProperty PlaybackSourceProperty =
            DependencyProperty.Register(nameof(PlaybackSource), typeof(IArchiveSource), typeof(VideoContent), new PropertyMetadata(null, OnPropertyPlaybackSourceChanged));

        /// <summary>The extension a snapshot is saved with when the vault's options ask for JPEG (or have no format).</summary>
        private const string DefaultExtension = ".jpg";

        /// <summary>
        /// The id under which a remote context sends the video time to apply (ApplyRemoteValueOverride). The product's id
        /// is not in the checkout: this one is the stand-in's own, and nothing in the checkout sends it yet.
        /// </summary>
        private static readonly Guid VideoTimePropertyId = new Guid("581c45b1-7936-44c1-ba89-b825e37f29f1");

        /// <summary>The empty view window (no digital zoom).</summary>
        private static readonly Rect ZeroRect = new Rect(0, 0, 0, 0);

        /// <summary>The archive source the saved content named (ArchiveSourceGuid), built into PlaybackSource on Initialize.</summary>
        private Guid m_archiveSourceId;

        /// <summary>Whether the content listened when talking started (listening resumes when talking stops).</summary>
        private bool m_wasListening;

        /// <summary>True only while VideoTime is set from a frame of another generation than the previous frame's.</summary>
        private bool m_generationChanged;

        private Generation m_previousGeneration;

        /// <summary>True while the view window follows a change of the stream's size rather than the user.</summary>
        private bool m_isDuringStreamDimensionChanged;

        private Lantedor.Workspace.Interfaces.IBackgroundProcessNotificationService m_notificationService;

        /// <summary>The workspace the content was initialized in, with its Directory connection and the user's privileges.</summary>
        public new Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace => base.Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

        /// <summary>Raised when a command ran on the content, for the contents linked to it (remoting).</summary>
        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        protected void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            CommandExecuted?.Invoke(sender, e);
        }

        public IArchiveSource PlaybackSource
        {
            get { return (IArchiveSource)GetValue(PlaybackSourceProperty); }
            set { SetValue(PlaybackSourceProperty, value); }
        }

        /// <summary>The sequential playback the content is a clip of, or null.</summary>
        public SequentialPlaybackContent SequentialPlaybackContent { get; set; }

        ITileContent IVideoContent.SequentialPlaybackContent
        {
            get { return SequentialPlaybackContent; }
            set { SequentialPlaybackContent = (SequentialPlaybackContent)value; }
        }

        /// <summary>How long the content shows in a sequence before the next one.</summary>
        public TimeSpan DwellTime { get; set; }

        /// <summary>The time playback was at when it last left playback, to come back to it.</summary>
        private DateTime LastPlaybackTime { get; set; }

        /// <summary>Whether the user may see the stream's status (set with the content's privileges).</summary>
        public bool CanShowStreamStatus { get; set; }

        private bool IsConnected => Workspace != null && Workspace.IsConnected;

        /// <summary>The recorded sequences known for the content (the ones the viewer last reported).</summary>
        private List<IDateTimeRange> m_sequenceList => PlaybackSequenceList;

        /// <summary>The width of a snapshot taken with no size: the stream's own width.</summary>
        private int MaxThumbnailWidth => (int)(StreamDimension.IsEmpty ? RenderingDimension.Width : StreamDimension.Width);

        /// <summary>True when the content's camera is a plug-in's camera.</summary>
        public bool IsPluginCamera
        {
            get
            {
                var camera = Proxy?.EntityManager?.GetEntity<IBOCamera>(Camera);
                return camera != null && camera.IsPluginCamera;
            }
        }

        /// <summary>True when the user may start and stop recording on the content's camera by hand (the privilege its record commands ask).</summary>
        public bool CanRecordManually => Workspace != null && Workspace.Privileges.HasPrivilege(Camera, Privilege.RecordManually);

        /// <summary>The blocked ranges of the camera the user may not see, as the viewer has them (none while no viewer shows the content).</summary>
        public List<CameraBlockingRange> BlockCameraRanges => VideoViewer != null ? VideoViewer.BlockCameraRanges : new List<CameraBlockingRange>();

        /// <summary>The player of the viewer showing the content, whose quality the quality calibration lowers; null while no viewer shows it.</summary>
        public Lantedor.Sentinel.Common.Interfaces.Video.IQualityDegradable Degradable => VideoViewer != null ? VideoViewer.DegradablePlayer : null;
    }
}
