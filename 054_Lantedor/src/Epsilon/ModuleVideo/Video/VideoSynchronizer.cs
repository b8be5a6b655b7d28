using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Media.Core;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.SharedComponents;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using UiApplicationConfigurationBase = Lantedor.Synergis.Configuration.ApplicationSettings.UiApplicationConfigurationBase;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public class MediaPlayerHelper
    {
        /// <summary>
        /// This method is used to workaround a bug with Microsoft framework 4.8
        /// https://developercommunity.microsoft.com/t/missing-assembly-when-creating-xmlserializer-from-/1339006
        /// </summary>
        public static void PreInitializeDependencies()
        {
            try // We don't care about the exception since our workaround is temporary
            {
                var types = new[]
                {
                    typeof(XmlCamera),
                    typeof(XmlOmnicast),
                    typeof(Sentinel.Common.XmlBusinessObjects.ExternalSystem.XmlExternalSystemConnectionInfo),
                    typeof(Lantedor.Synergis.Common.XmlBusinessObjects.Role.XmlRole),
                    typeof(StreamManagementXml),
                    typeof(Lantedor.Synergis.Common.XmlBusinessObjects.Server.XmlServer),
                    typeof(Lantedor.Synergis.Common.XmlBusinessObjects.Server.XmlRedirectorServer),
                    typeof(Lantedor.Synergis.Common.XmlBusinessObjects.Role.XmlRoleMembership),
                    typeof(StreamRedirectionXml),
                    typeof(Sentinel.Common.Config.PrivilegeDefinitions),
                    typeof(Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.PTZCapabilitiesXml),
                    typeof(AuditDefaultLogs)
                };

                // Each XmlSerializer is built only for what happens during its construction, and
                // the instance is thrown away. The catch below swallows any failure, so one type
                // failing ends the loop early and the remaining types are skipped without notice.
                foreach (var type in types)
                {
                    // Do not remove this line, we are prebuilding assemblies for .Net package, it seems (once again) to not be built correctly,
                    // it will throw exceptions during runtime when trying to reference XmlBusinessObjects (when underlying objects are XmlServer or XmlIdentifiedObject)
                    new System.Xml.Serialization.XmlSerializer(type);
                }
            }
            catch
            {
                // Intentionally suppressed, this is to work around a .Net problem in the package it seems.
            }
        }
    }

    /// <summary>
    /// A global video synchronizer responsible for synching all the videos on each monitor.
    /// </summary>
    [SharedComponent("{5B38E71F-F9A2-4987-A31F-E5B7F22E707E}", SharedComponentScope.Global)]
    public class VideoSynchronizer : ISharedComponent, IWorkspaceExtension, IDisposable
    {
        #region Fields
        private const string SynchronizerName = "Video synchronizer";
        /// <summary>
        /// Read once per process in the static constructor. It stays false when the current
        /// configuration is missing or is not a UiApplicationConfigurationBase.
        /// </summary>
        private static readonly bool UseMasterSynchronizer;
        /// <summary>
        /// Set only when UseMasterSynchronizer is true, and then shared by every instance in the
        /// process. It stays null otherwise.
        /// </summary>
        private static readonly MediaCore MasterCore;
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the <see cref="IsInUse"/> changes.
        /// </summary>
        public event EventHandler IsInUseChanged;

        /// <summary>
        /// Occurs when a video is added.
        /// </summary>
        public event EventHandler VideoAdded;

        /// <summary>
        /// Occurs when a video is removed.
        /// </summary>
        public event EventHandler VideoRemoved;

        /// <summary>
        /// Occurs when <see cref="IsTimelineSnapToCursor"/> changes.
        /// </summary>
        public event EventHandler TimelineSnapToCursorChanged;

        /// <summary>
        /// Occurs when the timeline moving state changes.
        /// </summary>
        public event EventHandler TimelineMovingChanged;

        /// <summary>
        /// Occurs when <see cref="NotifyTogglePlayPauseOverlay"/> is called.
        /// </summary>
        public event EventHandler TogglePlayPauseOverlay;
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this instance is available.
        /// </summary>
        /// <value><see langword="true"/> if this instance is available; otherwise, <see langword="false"/>.</value>
        public bool IsAvailable { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether this instance is created.
        /// </summary>
        /// <value><see langword="true"/> if this instance is created; otherwise, <see langword="false"/>.</value>
        public bool IsCreated { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is in use.
        /// </summary>
        /// <value><see langword="true"/> if this instance is in use; otherwise, <see langword="false"/>.</value>
        public bool IsInUse { get { return true; } }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string ISharedComponent.Name { get { return SynchronizerName; } }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Guid Type { get { return SharedComponents.VideoSynchronizer; } }

        /// <summary>
        /// Gets the unique id.
        /// </summary>
        /// <value>The unique id.</value>
        public Guid UniqueId { get { return new Guid("{5B38E71F-F9A2-4987-A31F-E5B7F22E707E}"); } }

        /// <summary>
        /// Gets the current video count.
        /// </summary>
        /// <value>The current video count.</value>
        public int CurrentVideoCount { get; private set; }

        /// <summary>
        /// This property indicates if the TL cursor has started app.
        /// </summary>
        public bool IsTimelineSnapToCursor
        {
            get
            {
                return this.m_isTimelineSnapToCursor;
            }
            // The change event fires on every assignment, even when the new value equals the old
            // one.
            set
            {
                this.m_isTimelineSnapToCursor = value;

                if (this.TimelineSnapToCursorChanged != null)
                {
                    this.TimelineSnapToCursorChanged(this, EventArgs.Empty);
                }
            }
        }

        private bool m_isTimelineSnapToCursor;

        /// <summary>
        /// This property indicates if the TL is currently moving.
        /// It's important because we deactivate mouse monitoring while moving.
        /// </summary>
        public bool IsTimelineMoving
        {
            get
            {
                return this.m_isTimelineMoving;
            }
            // Like IsTimelineSnapToCursor, this raises TimelineMovingChanged on every set, whether
            // or not the value changed.
            set
            {
                this.m_isTimelineMoving = value;

                if (this.TimelineMovingChanged != null)
                {
                    this.TimelineMovingChanged(this, EventArgs.Empty);
                }
            }
        }
        private bool m_isTimelineMoving;

        /// <summary>
        /// Returns the current media core.
        /// </summary>
        public MediaCore Core { get; private set; }
        #endregion

        #region Constructors

        static VideoSynchronizer()
        {
            // Runs once, before the first instance is built, so a change to the setting later in
            // the process has no effect on instances created afterward.
            var configurationBase = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (configurationBase != null)
            {
                UseMasterSynchronizer = configurationBase.Tiles.UseMasterVideoSynchronizer;
            }
            if (UseMasterSynchronizer)
            {
                MasterCore = MediaPlayerProxyCore.Create(SynchronizerName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoSynchronizer"/> class.
        /// </summary>
        public VideoSynchronizer() : this(SynchronizerName)
        {}

        /// <summary>
        /// Initializes a new instance of the VideoSynchronizer class.
        /// </summary>
        /// <param name="uniqueName">The unique instance name, we highly recommend using a GUID.</param>
        public VideoSynchronizer(string uniqueName)
        {
            IsCreated = true;

            // In master mode every instance gets the same MasterCore and uniqueName is ignored.
            // Otherwise each instance creates its own core under its name.
            if (UseMasterSynchronizer)
            {
                Core = MasterCore;
                return;
            }
            Core = MediaPlayerProxyCore.Create(uniqueName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoSynchronizer"/> class.
        /// </summary>
        /// <param name="monitor">The monitor.</param>
        public VideoSynchronizer(IMonitor monitor) : this(string.Format("{0} #{1}", SynchronizerName, monitor.UniqueId))
        { }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // In master mode Core is the shared MasterCore that all other instances still hold,
            // so only a core owned by this instance is disposed here.
            if (!UseMasterSynchronizer)
            {
                this.Core.Dispose();
            }
        }
        #endregion

        #region ISharedComponent Implementation
        /// <summary>
        /// Connects the specified parent.
        /// </summary>
        public void Connect(UIElement parent)
        {
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// Initializes theinstance.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Notify the synchronizer that a video was added to the client.
        /// </summary>
        public void NotifyVideoAdded()
        {
            // The count is not guarded, so every add must be matched by exactly one remove. An
            // unmatched remove drives the count below zero.
            CurrentVideoCount++;

            if (this.VideoAdded != null)
            {
                this.VideoAdded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notify the synchronizer that a video was removed from the client.
        /// </summary>
        public void NotifyVideoRemoved()
        {
            CurrentVideoCount--;

            if (this.VideoRemoved != null)
            {
                this.VideoRemoved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notify the synchronizer that the overlay should be replaced by a pause overlay.
        /// </summary>
        public void NotifyTogglePlayPauseOverlay()
        {
            if (this.TogglePlayPauseOverlay != null)
                this.TogglePlayPauseOverlay(this, EventArgs.Empty);
        }        

        /// <summary>
        /// Exposed as a debug and user command that asks the current core to report its status. In
        /// master mode this reports on the shared core.
        /// </summary>
        [DebugMethod(DisplayName = "Video synchronizer status")]
        [UserCommand("Media player commands")]
        internal void VideoSynchronizerCoreStatus()
        {
            Core.MediaCoreStatus();
        }
        #endregion
    }
}
