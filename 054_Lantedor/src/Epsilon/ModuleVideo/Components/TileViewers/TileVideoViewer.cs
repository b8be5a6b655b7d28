/*
 * Plays one camera or video-file tile content inside a tile by connecting the tile's IVideoContent
 * model to the embedded player m_videoViewer. Changes made on the content reach the player through
 * the OnVideoContent_* handlers. Player events flow back into the content through the
 * OnVideoViewer* handlers and the UpdateContent* methods, which set m_internalContentUpdate while
 * writing so the content's own change events are not sent back to the player. OnCurrentDataChanged
 * is the entry point whenever the tile's data changes, and it can defer starting video until the
 * tile has a usable size. The class also pre-buffers the next contents of a sequence
 * (PrepareContents), builds the tile's context menus, and reacts to entity-manager events.
 * Initialize must run after construction, because the proxy subscriptions, the command menu items
 * and the keyboard-shortcut text are set up there.
 */
using Lantedor.Codec;
using Lantedor.Diagnostics.Logging;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Media;
using Lantedor.Media.Core;
using Lantedor.Media.Events;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.Interfaces.Tiles;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.Resources;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.XmlBusinessObjects.User;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Platform.Common.Configuration;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FieldInfo = System.Reflection.FieldInfo;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
	public partial class TileVideoViewer : TilePluginBase, IExternalTileViewerView, ITileViewerView, IVideoMouseTrack
    {
        /// <summary>
        /// Menu item for one encoder command that the camera supports. The click handler attached
        /// in BuildEncoderCommandsMenu reads CommandIdentifier and launches that command on the
        /// current camera.
        /// </summary>
        private class EncoderCommandMenuItem : MenuItem
        {
            public uint CommandIdentifier { get; private set; }

            /// <summary>
            /// Registers an implicit style for this exact type, based on the shared
            /// "PianoGlassMenuItem" style. WPF implicit styles match only the exact type, so a
            /// subclass would not otherwise get the menu look. Any exception, such as a missing
            /// application or a key that is already registered, is swallowed and the item keeps the
            /// default style.
            /// </summary>
            static EncoderCommandMenuItem()
            {
                try
                {
                    if (Application.Current.Resources["PianoGlassMenuItem"] is Style style)
                    {
                        Style style2 = new Style(typeof(EncoderCommandMenuItem), style);
                        Application.Current.Resources.Add(typeof(EncoderCommandMenuItem), style2);
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// A null command info leaves the item with no identifier and no header.
            /// </summary>
            public EncoderCommandMenuItem(IEncoderCommandInfo eci)
            {
                if (eci != null)
                {
                    CommandIdentifier = eci.CommandIdentifier;
                    string text = null;
                    try
                    {
                        // Resource classes are searched in this order. The first class that
                        // declares a field named after the command's resource identifier provides
                        // the localized text.
                        var typeArray = new[]
                        {
                            typeof(Lantedor.Sentinel.Resources.RE.L.S),
                            typeof(Lantedor.VideoSurveillance.Resources.RE.L.S)
                        };

                        foreach (var type in typeArray)
                        {
                            // Reflection finds a public static field with that name; its integer
                            // value is the resource id passed to TLanguage.GetString. A null
                            // result moves the search on to the next class.
                            FieldInfo field = type.GetField(eci.CommandNameResourceIdentifier);
                            if (field != null)
                            {
                                text = TLanguage.GetString((int)field.GetValue(null));
                                break;
                            }
                        }
                    }
                    catch
                    {
                        // This should never fail, but it may crash if the resource identifier does
                        // not exist. In this case, we want to replace '_' by '__' because the header
                        // supports them as prefixes.
                    }

                    // Used when no resource text was found or the lookup threw. Underscores are
                    // doubled because WPF reads a single underscore in a header as an access-key
                    // marker. For example, "Focus_Near" would otherwise show as "FocusNear" with
                    // an underlined N.
                    if (string.IsNullOrEmpty(text))
                    {
                        text = eci.CommandNameResourceIdentifier.Replace("_", "__");
                    }

                    Header = text;
                }
            }
        }

        /// <summary>
        /// Menu item for one StreamUsage value, created once per enum value by
        /// EnsureStreamUsageMenuItems. It keeps the localized name so that Update can rebuild the
        /// header each time.
        /// </summary>
        private class StreamUsageMenuItem : MenuItem
        {
            private readonly string m_usageName;

            public StreamUsage StreamUsage { get; private set; }

	        static StreamUsageMenuItem()
            {
                try
                {
                    if (Application.Current.Resources["PianoGlassMenuItem"] is Style style)
                    {
                        Style style2 = new Style(typeof(StreamUsageMenuItem), style);
                        Application.Current.Resources.Add(typeof(StreamUsageMenuItem), style2);
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// If the enum value has no EnumerationAttribute, m_usageName stays null and the header
            /// stays empty.
            /// </summary>
            public StreamUsageMenuItem(StreamUsage usage)
            {
                StreamUsage = usage;
                EnumerationAttribute enumerationAttribute = Lantedor.Synergis.Common.Enumerations.Extension.GetEnumerationAttribute(usage);
                if (enumerationAttribute != null)
                {
                    m_usageName = TLanguage.GetString(enumerationAttribute.ResourceId);
                    Header = m_usageName;
                }
            }

            /// <summary>
            /// Checks the item only when it matches the content's current usage. The default usage
            /// gets a localized suffix in parentheses. The header is rebuilt from m_usageName on
            /// every call, so the suffix never builds up across repeated updates.
            /// </summary>
            internal void Update(StreamUsage currentUsage, StreamUsage defaultUsage)
            {
                IsChecked = StreamUsage == currentUsage;
                string text = m_usageName;
                if (StreamUsage == defaultUsage)
                {
                    text = text + " (" + TLanguage.GetString(5737) + ")";
                }

                Header = text;
            }
        }

        /// <summary>
        /// Menu item for one archiver that records the camera. Its icon comes from the recording
        /// state's enumeration attribute. OnMenuItemAuxiliaryRecordingClick sends the archiver guid
        /// and state to the ToggleRecording command.
        /// </summary>
        public class AuxiliaryRecordingMenuItem : MenuItem
        {
            public RecordingState ArchiverRecordingState { get; private set; }

            public string ArchiverName { get; private set; }

            public Guid ArchiverGuid { get; private set; }

            static AuxiliaryRecordingMenuItem()
            {
                try
                {
                    if (Application.Current.Resources["PianoGlassMenuItem"] is Style style)
                    {
                        Style style2 = new Style(typeof(AuxiliaryRecordingMenuItem), style);
                        Application.Current.Resources.Add(typeof(AuxiliaryRecordingMenuItem), style2);
                    }
                }
                catch
                {
                }
            }

            public AuxiliaryRecordingMenuItem(string archiverName, RecordingState recordingState, Guid archiverGuid)
            {
                ArchiverRecordingState = recordingState;
                ArchiverName = archiverName;
                ArchiverGuid = archiverGuid;
                Header = ArchiverName;
                // The attribute of the recording state supplies the small icon. Without an
                // attribute, the item gets an empty Image.
                EnumerationAttribute enumerationAttribute = Extension.GetEnumerationAttribute(ArchiverRecordingState);
                Image image = new Image();
                if (enumerationAttribute != null)
                {
	                image.Source = ImageProvider.GetImageSource(enumerationAttribute.SmallImage);
                }

                // Continuous and scheduled recordings are controlled by the archiver's schedule,
                // so the item is disabled for those two states.
                IsEnabled = recordingStateToEnabled(ArchiverRecordingState);
                Icon = image;
            }

            /// <summary>
            /// Returns false only for Continuous and Schedule. NotRecording, Manual, NoLicense, any
            /// other state and a non-RecordingState argument all return true.
            /// </summary>
            private bool recordingStateToEnabled(object value)
            {
                if (value is RecordingState recordingState)
                {
                    switch (recordingState)
                    {
                        case RecordingState.Continuous:
                        case RecordingState.Schedule:
                            return false;

                        case RecordingState.NotRecording:
                        case RecordingState.Manual:
                        case RecordingState.NoLicense:
                            return true;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Set by BuildStreamUsageMenuItems; true only in live mode, for a non-plugin camera, with
        /// the OverrideVideoQuality privilege.
        /// </summary>
        public static readonly DependencyProperty AllowStreamUsageProperty = DependencyProperty.Register("AllowStreamUsage", typeof(bool), typeof(TileVideoViewer), new PropertyMetadata(false));

		/// <summary>
		/// The default is read from the feature-availability check once, when the static field is
		/// initialized. Later changes in availability do not change this default.
		/// </summary>
		public static readonly DependencyProperty IsAudioVisibleProperty = DependencyProperty.Register("IsAudioVisible", typeof(bool), typeof(TileVideoViewer), new UIPropertyMetadata(FeatureAvailabilityManager.Instance.IsAvailable("271DCE2F-C99D-46ac-9B98-B9BA99EEE13D")));

		/// <summary>
		/// Bound one-way in InitializeBindings to the canvas's IsApplyingLayout. Every change runs
		/// OnIsApplyingLayoutChanged on the instance.
		/// </summary>
		public static readonly DependencyProperty IsApplyingLayoutProperty = DependencyProperty.Register("IsApplyingLayout", typeof(bool), typeof(TileVideoViewer), new PropertyMetadata(false, OnPropertyIsApplyingLayoutChanged));

        /// <summary>
        /// Bound one-way to the video service in Initialize, when that service is a VideoService.
        /// </summary>
        public static readonly DependencyProperty IsGrantingVideoPermissionAvailableProperty = DependencyProperty.Register("IsGrantingVideoPermissionAvailable", typeof(bool), typeof(TileVideoViewer), new PropertyMetadata(false));

		/// <summary>
		/// Mirrors m_content after each OnCurrentDataChanged. VideoViewerContext.VideoContent is
		/// bound to it for the context-menu controls.
		/// </summary>
		public static readonly DependencyProperty VideoContentProperty = DependencyProperty.Register("VideoContent", typeof(IVideoContent), typeof(TileVideoViewer), null);

        /// <summary>
        /// Data context given to the context-menu controls in InsertContextMenuItem; created in the
        /// constructor before the bindings are set.
        /// </summary>
        public static readonly DependencyProperty VideoViewerContextProperty = DependencyProperty.Register("VideoViewerContext", typeof(TileVideoViewerContext), typeof(TileVideoViewer), new UIPropertyMetadata(null));

        /// <summary>
        /// Raised again with this tile as sender whenever the inner player's window handle changes.
        /// </summary>
        public event EventHandler HwndChanged;

        public event EventHandler MouseEntered;

        public event EventHandler MouseLeft;

        public bool AllowStreamUsage
        {
            get
            {
                return (bool)GetValue(AllowStreamUsageProperty);
            }
            set
            {
                SetValue(AllowStreamUsageProperty, value);
            }
        }

        public IContentInfoViewer ContentInfoViewer => null;

        /// <summary>
        /// The same list that InsertContextMenuItem fills; Dispose clears it.
        /// </summary>
        public IList<Control> ContextMenuItems => m_menuItems;

        public bool CreateWindowHost => false;

        /// <summary>
        /// The window handle of the inner player, not of this control.
        /// </summary>
        public IntPtr Hwnd => m_videoViewer.Hwnd;

        public bool IsApplyingLayout
        {
            get
            {
                return (bool)GetValue(IsApplyingLayoutProperty);
            }
            protected set
            {
                SetValue(IsApplyingLayoutProperty, value);
            }
        }

        public bool IsAudioVisible
        {
            get
            {
                return (bool)GetValue(IsAudioVisibleProperty);
            }
            set
            {
                SetValue(IsAudioVisibleProperty, value);
            }
        }

        /// <summary>
        /// External (out-of-process) rendering needs both the static player configuration to render
        /// out of process and ForceInProcess to be false.
        /// </summary>
        public bool IsExternalViewEnabled => MediaPlayerStaticConfiguration.Default.RendersOutOfProcess && !ForceInProcess;

        public bool IsGrantingVideoPermissionAvailable
        {
            get
            {
                return (bool)GetValue(IsGrantingVideoPermissionAvailableProperty);
            }
            set
            {
                SetValue(IsGrantingVideoPermissionAvailableProperty, value);
            }
        }

		/// <summary>
		/// True when in-process rendering was requested explicitly or when the tile-plugin
		/// configuration disables the external process.
		/// </summary>
		public bool ForceInProcess
		{
			get
			{
				return m_forceInProcess || !TilePluginConfiguration.Current.IsExternalProcessEnabled;
			}

			set
			{
				// Acts only when the backing field actually changes. The player then receives the
				// combined getter value, so clearing the flag still keeps rendering in process
				// while the configuration disables the external process.
				if (value != m_forceInProcess)
				{
					m_logger.TraceDebug("Force in process changed from {0} to {1}", m_forceInProcess, value);
					m_forceInProcess = value;
					m_videoViewer.RendersOutOfProcess = !ForceInProcess;
				}
			}
		}

		/// <summary>
		/// Detaches the overlay control from the player on first access and caches it. Later reads
		/// return the cached element without disconnecting again.
		/// </summary>
		public UIElement Overlay
		{
			get
			{
				if (m_videoViewerOverlayControl == null)
				{
					m_videoViewerOverlayControl = m_videoViewer.DisconnectAndGetOverlayControl();
				}

                return m_videoViewerOverlayControl;
			}
		}

		public TileViewPlacement Placement => TileViewPlacement.BehindWindowChrome;

		public bool ResizeRedraw => false;

		public Guid Type => Lantedor.Synergis.Common.Interfaces.Components.Components.TileViewBuilder;

		public Guid UniqueId => new("{B7923837-A0E9-4A16-9A87-5E923A2DE9B2}");

		public bool UsesPerPixelOpacity => false;

		public IVideoContent VideoContent
        {
            get => (IVideoContent)GetValue(VideoContentProperty);
            private set
            {
                m_logger.TraceDebug("Setting video content {0}", value);
                SetValue(VideoContentProperty, value);
            }
        }

        public IVideoViewer VideoViewer => m_videoViewer;

        public TileVideoViewerContext VideoViewerContext
        {
            get
            {
                return (TileVideoViewerContext)GetValue(VideoViewerContextProperty);
            }
            set
            {
                m_logger.TraceDebug("Setting video viewer context {0}", value);
                SetValue(VideoViewerContextProperty, value);
            }
        }

        Visibility ITileViewerView.Visibility
        {
            get
            {
                return Visibility;
            }
            set
            {
                Visibility = value;
            }
        }

        /// <summary>
        /// False when there is no content; otherwise it takes the content's CanRecordManually.
        /// </summary>
        private bool CanRecord
        {
            get
            {
                bool result = false;
                if (m_content != null)
                {
                    result = m_content.CanRecordManually;
                }

                return result;
            }
        }

        /// <summary>
        /// The order matters. m_videoViewer exists only after InitializeComponent.
        /// VideoViewerContext must exist before InitializeButtons assigns it as the menu's
        /// DataContext and before InitializeBindings binds onto it. Player events are subscribed
        /// last, once everything they touch exists.
        /// </summary>
        public TileVideoViewer()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            InitializeComponent();
            // The initial render mode comes from the tile-plugin configuration; the ForceInProcess
            // setter can override it later.
            m_videoViewer.RendersOutOfProcess = TilePluginConfiguration.Current.IsExternalProcessEnabled;
            m_videoViewer.EnableStreamUsageWarning = true;
            MouseEnter += OnVideoPlayerMouseEnter;
            MouseLeave += OnVideoPlayerMouseLeave;
            VideoViewerContext = new TileVideoViewerContext();
            m_overlayStreamState = new Dictionary<Guid, bool>();
            InitializeButtons();
            InitializeBindings();
            SubscribeVideoViewer();
        }

        /// <summary>
        /// Managed teardown runs once, guarded by m_disposed. The proxy unsubscription, the
        /// shortcut callback removal, the mouse-handler removal and base.Dispose run on every call,
        /// including repeated ones.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_logger.TraceDebug("Disposing {0}{1}", disposing ? "disposing " : "", m_disposed ? "disposed" : "");
            if (!m_disposed)
            {
                if (disposing)
                {
                    (Workspace.Services.Get<IVideoService>() as VideoService)?.UnregisterViewer(this);

                    // The content is detached before the player is stopped, so content changes
                    // made later no longer drive this player.
                    UnsubscribeContent(VideoContent);
                    VideoContent = null;
                    m_content = null;

                    // Player events are detached before Stop and Dispose, so anything the player
                    // raises while stopping no longer reaches this tile.
                    UnsubscribeVideoViewer();
                    // Tells the quality calibration service, if one is registered, that this
                    // player is no longer available.
                    Workspace.Services.Get<IQualityCalibrationService>()?.NotifyComponentAvailabilityChange(m_videoViewer.DegradablePlayer, false);
                    m_videoViewer.Stop();
                    m_videoViewer.Dispose();

                    // Clear menu items
                    if (m_menuItems != null)
                    {
                        m_menuItems.Clear();
                    }

                    if (m_streamUsageItems != null)
                    {
                        m_streamUsageItems.Clear();
                        m_streamUsageItems = null;
                    }

                    // Detaches the submenu-opened handler that refreshes the block/unblock
                    // commands.
                    if (m_menuCategory != null)
                    {
                        m_menuCategory.SubmenuOpened -= OnContextMenuOpened;
                        m_menuCategory = null;
                    }

                    if (m_cmsContextMenu != null)
                    {
                        m_cmsContextMenu.Items.Clear();
                        m_cmsContextMenu = null;
                    }

                    // Detaches the selection handler that stops user-started PTZ.
                    if (m_tileState != null)
                    {
                        m_tileState.IsSelectedChanged -= OnTileStateIsSelectedChanged;
                        m_tileState = null;
                    }

                    m_overlayStreamState?.Clear();
                    m_overlayStreamState = null;
                }

                m_disposed = true;
            }

            UnsubscribeProxy();
            if (Workspace.Options["KeyboardShortcuts"] != null)
            {
                Workspace.Options["KeyboardShortcuts"].UnregisterPropertyChangedCallback("KeyboardShortcuts", OnPropertyKeyboardShortcutsChanged);
            }

            MouseEnter -= OnVideoPlayerMouseEnter;
            MouseLeave -= OnVideoPlayerMouseLeave;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Static change callback of IsApplyingLayoutProperty; forwards the change to the instance.
        /// </summary>
        private static void OnPropertyIsApplyingLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TileVideoViewer tileVideoViewer)
            {
                tileVideoViewer.OnIsApplyingLayoutChanged();
            }
        }

        /// <summary>
        /// Copies the content's listening flag to the player's audio reception. Contents without
        /// audio are ignored.
        /// </summary>
        protected void OnAudioContent_IsListeningChanged(object sender, EventArgs e)
        {
	        var audioContent = m_content as IAudioContent;
	        m_logger.TraceDebug("Audio content is listening changed, audio content is {0}", audioContent == null ? "null" : "not null");
            if (audioContent != null)
            {
                m_videoViewer.IsAudioReceptionEnabled = audioContent.IsListening;
            }
        }

        /// <summary>
        /// Copies the content's talking flag to the player's audio transmission.
        /// </summary>
        protected void OnAudioContent_IsTalkingChanged(object sender, EventArgs e)
        {
	        var audioContent = m_content as IAudioContent;
	        m_logger.TraceDebug("Audio content is talking changed, audio content is {0}", audioContent == null ? "null" : "not null");
            if (audioContent != null)
            {
                m_videoViewer.IsAudioTransmissionEnabled = audioContent.IsTalking;
            }
        }

        /// <summary>
        /// Main switch point whenever the tile's data changes. It saves and clears the old view
        /// window, detaches the old content, adopts the new content if IsSupported accepts it, then
        /// starts the file or camera video when the user has privilege. For a camera it may defer
        /// the start: it waits for SizeChanged when the tile size is unknown, or sets
        /// m_retryWithTileState so that Update calls this method again once a tile state exists.
        /// Menus, audio availability and the compact-mode icon are refreshed at the end on every
        /// path.
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            base.OnCurrentDataChanged();
            IVideoContent videoContent = CurrentData as IVideoContent;
            m_logger.TraceDebug("Current data changed to {0}", videoContent);

            // Overlay and playback-source menus are hidden only when the camera changes or there
            // is no content. Staying on the same camera keeps them as they are.
            if (videoContent == null || m_content == null || videoContent.Camera != m_content.Camera)
            {
                m_miOverlays.Visibility = Visibility.Collapsed;
                m_miPlaybackVideoSource.Visibility = Visibility.Collapsed;
            }

            if (m_content != null)
            {
                // Saving the outgoing content's view window lets it be restored later through
                // RestoreViewWindow when that content returns.
                m_content.StoreViewWindow();
            }

            m_logger.TraceDebug("Current data changed >> Clearing content");
            m_videoViewer.ClearViewWindow();

            UnsubscribeContent(m_content);
            m_content = null;

            // IsSupported rejects null content, snapshot content, cameras that are not in the
            // entity cache, and files with invalid names.
            if (IsSupported(CurrentData))
            {
                m_logger.TraceDebug("Current data changed >> Content is supported");
                m_content = CurrentData as IVideoContent;

                // Synchronization is computed before the handlers are attached, so
                // SynchronizeVideoChanged does not fire into this tile. UpdateSynchronization
                // pushes the result to the player directly instead.
                UpdateSynchronization();
                SubscribeContent(m_content);
            }
            else
            {
                m_logger.TraceDebug("Current data changed >> Content is not supported");
            }

            // Assigned even when null, so the bound VideoViewerContext also loses the old content.
            VideoContent = m_content;

            // Pan, tilt or zoom started by the user on the previous content is stopped before
            // switching.
            StopStartedPtz();

            // VerifyPrivilege has a side effect: when access is denied, it also shows the
            // no-privilege message in the player.
            if (m_content != null && VerifyPrivilege())
            {
                m_logger.TraceDebug("Current data changed >> Updating video viewer");
                // Gives the content a reference to the player it is shown in.
                m_content.VideoViewer = m_videoViewer;

				if (m_content is IVideoFileContent)
				{
					m_logger.TraceDebug("Current data changed >> Applying video file");
					ApplyVideoFile();
				}
				else
				{
					// Loaded with all properties. A null camera makes ApplyVideoMode stop the
					// video instead of playing.
					m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera, EntityType.Camera, ValidFlags.AllEntityProperties);

					// The tile size must be finite and non-zero before video starts. For example,
					// a size of 0x0 or one that is Infinity wide defers the start.
					if (m_tileState != null && m_tileState.Size.Width != 0 && m_tileState.Size.Height != 0
						&& !double.IsInfinity(m_tileState.Size.Width) && !double.IsInfinity(m_tileState.Size.Height))
                    {
                        m_logger.TraceDebug("Current data changed >> Tile is loaded, applying camera content");
                        m_retryWithTileState = false;
                        ApplyVideoMode(true);
                    }
                    else
                    {
                        if (m_tileState != null)
                        {
                            m_logger.TraceDebug("Current data changed >> Tile needed resize, registering to apply camera content on size changed");
                            // OnTileStateSizeChanged applies the video mode once and then removes
                            // itself.
                            m_tileState.SizeChanged += OnTileStateSizeChanged;
                            m_retryWithTileState = false;
                        }
                        else
                        {
                            m_logger.TraceDebug("Current data changed >> Tile does not exist, setting tile requires retry to True.");
                            // No tile state exists yet; Update runs this method again after it
                            // receives one.
                            m_retryWithTileState = true;
                        }
                    }
                }
            }
            else
            {
                m_logger.TraceDebug("Current data changed >> No content to play, clearing state ({0})", m_content == null ? "content is null" : "no privilege");
                // Stops the video and forgets the camera, so the camera-based menus built below
                // come out empty.
                StopVideo();
                m_boCamera = null;
            }

            // These menus are rebuilt on every data change, whether or not video started.
            BuildStreamUsageMenuItems();
            BuildEncoderCommandsMenu();
            UpdateAudioInputOutputAvailability();
            BuildAuxiliaryRecordingMenuItems();

            IVideoContent current = CurrentData as IVideoContent;
            // Uses CurrentData rather than m_content, so content that can display video keeps the
            // menu visible even when it was not adopted.
            m_menuCategory.Visibility = current != null && current.CanDisplayVideo ?
				Visibility.Visible
				: Visibility.Collapsed;

			if (m_content != null && m_boCamera != null)
			{
				// Advanced archiving is recomputed only when both a content and a camera are
				// present.
				m_content.CanAccessAdvancedArchiving = CheckAdvancedRecordingPossible(m_boCamera);
			}

			// Talk and listen items are hidden when the feature is unavailable. Nothing in this
			// class makes them visible again.
			if (!FeatureAvailabilityManager.Instance.IsAvailable("271DCE2F-C99D-46ac-9B98-B9BA99EEE13D"))
			{
				m_menuToggleTalk.Visibility = Visibility.Collapsed;
				m_menuToggleListen.Visibility = Visibility.Collapsed;
			}

			// Compact mode gives the category menu a 16-pixel icon drawn from a geometry with the
			// theme's foreground brush.
			if (FeatureAvailabilityManager.IsSecurityCenterCompact)
			{
				var im = new Image { Height = 16, Width = 16, SnapsToDevicePixels = true, UseLayoutRounding = true, Stretch = Stretch.Uniform };
				im.Source = ShapeProvider.GetImageSource(ShapeProvider.GetGeometry(Shape.LayoutSwitcher), 16, Application.Current.TryFindResource("ForegroundBrush") as SolidColorBrush);
				m_menuCategory.Icon = im;
			}
        }

        /// <summary>
        /// Size notifications are suppressed while a layout is applied (see
        /// OnTileRenderSizeChanged). When that ends, the out-of-process renderer receives the
        /// current size and synchronization is recomputed.
        /// </summary>
        protected void OnIsApplyingLayoutChanged()
        {
	        if (!IsApplyingLayout && TileContext != null && IsExternalViewEnabled)
	        {
		        m_videoViewer.TriggerVideoViewerSizeChanged(TileContext.RenderSize);
	        }

	        m_logger.TraceDebug("Is applying layout changed, {0}{1}", IsApplyingLayout ? "is applying layout " : "is not applying layout ", m_content == null ? "content is null" : m_content.SynchronizeVideo ? "content is synchronized" : "content is NOT synchronized");

	        if (!IsApplyingLayout)
	        {
		        UpdateViewerSynchronizeVideo();
	        }
        }

        /// <summary>
        /// The loop is removed only when the content turned looping off from outside. When
        /// UpdateContentLooping writes the player's state, m_internalContentUpdate is set, which
        /// stops the change from being sent back to the player.
        /// </summary>
        protected void OnVideoContent_IsLoopingChanged(object sender, EventArgs e)
        {
            if (m_content != null && !m_content.IsLooping && !m_internalContentUpdate)
            {
                m_logger.TraceDebug("Is looping changed, removing loop");
                m_videoViewer.RemoveLoop();
            }
            else
            {
                m_logger.TraceDebug("Is looping changed");
            }
        }

        /// <summary>
        /// Speed changes made by this class itself, through UpdateContentPlaybackSpeed or
        /// InitializeContent, are not sent back to the player.
        /// </summary>
        protected void OnVideoContent_PlaybackSpeedChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Playback speed changed.");
            if (!m_internalContentUpdate)
            {
                UpdateVideoViewerPlaybackSpeed();
            }
        }

        /// <summary>
        /// Any PTZ command other than centering stops workspace cycling. The command is sent to the
        /// player, and flags record started pan/tilt and zoom so that StopStartedPtz can undo them
        /// when the content or the tile selection changes.
        /// </summary>
        protected void OnVideoContent_PTZCommand(object sender, PTZCommandEventArgs e)
        {
            if (e.PTZCommand != VideoPTZCommand.DigitalPTZCenter)
            {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopCycling);
            }

            m_videoViewer.ControlPTZ(e.PTZCommand, e.Arg1, e.Arg2);
            switch (e.PTZCommand)
            {
                case VideoPTZCommand.DigitalPTZMove:
                    m_isPanTiltStarted = true;
                    break;

                case VideoPTZCommand.DigitalPTZCenter:
                    m_isPanTiltStarted = false;
                    break;

                case VideoPTZCommand.StartZoom:
                    m_isZoomStarted = true;
                    break;

                case VideoPTZCommand.StopZoom:
                    m_isZoomStarted = false;
                    break;
            }
        }

        /// <summary>
        /// The content's selection becomes the player's loop range. Internal updates are skipped.
        /// </summary>
        protected void OnVideoContent_SelectionChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video content selection changed.");
            if (m_content != null && !m_internalContentUpdate)
            {
                DateTime selectionStart = m_content.SelectionStart;
	            DateTime selectionEnd = m_content.SelectionEnd;
	            m_videoViewer.SetLoopRange(selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// In live mode a stream-usage change needs a full restart: a stop followed by an
        /// initializing apply. The menu is rebuilt in every case so its check marks follow the new
        /// usage.
        /// </summary>
        protected void OnVideoContent_StreamUsageChanged(object sender, EventArgs e)
        {
            if (m_content != null && m_content.VideoMode == VideoMode.Live)
            {
                m_logger.TraceDebug("Video content stream usage changed, restarting video");
                StopVideo();
                ApplyVideoMode(true);
            }
            else
            {
                m_logger.TraceDebug("Video content stream usage changed, {0}", m_content == null ? "content was null" : "video was not live");
            }

            BuildStreamUsageMenuItems();
        }

        /// <summary>
        /// Recomputes the player's synchronize flag from the content and layout state.
        /// </summary>
        protected void OnVideoContent_SynchronizeVideoChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video content synchronize video changed");
            UpdateViewerSynchronizeVideo();
        }

        /// <summary>
        /// Sends only a usable range: both ends set and begin before end. Ranges written back by
        /// UpdateContentTimelineRange are skipped through m_internalContentUpdate.
        /// </summary>
        protected void OnVideoContent_TimelineRangeChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video content timeline range changed");
            if (m_content != null && !m_internalContentUpdate && m_content.BeginTime != default && m_content.EndTime != default && m_content.BeginTime < m_content.EndTime)
            {
                SetTimelineRange(m_content.BeginTime, m_content.EndTime);
            }
        }

        /// <summary>
        /// Audio is updated first because talking is allowed only in live mode. The mode is then
        /// applied without reinitializing, unless this class itself made the change.
        /// </summary>
        protected void OnVideoContent_VideoModeChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video content video mode changed");
            UpdateAudioInputOutputEnable();
            UpdateAudioInputOutputAvailability();

            if (!m_internalContentUpdate)
            {
                ApplyVideoMode(false);
            }

            BuildStreamUsageMenuItems();
        }

        /// <summary>
        /// Passes along whether the view-window change came from user input.
        /// </summary>
        protected void OnVideoContent_ViewWindowChanged(object sender, ViewWindowChangedEventArgs e)
        {
            SetViewWindowFromContent(e.IsCausedByUserInput);
        }

        /// <summary>
        /// Turns the content's relative view window into an AbsoluteViewWindow for the player. It
        /// skips this when the window is empty and digital zoom is not at 1 or more, or when the
        /// content has no positive rendering dimension. In those cases the player's window is
        /// cleared (digital zoom kept) unless the content holds a stored window. For example, a 0x0
        /// window with no PTZ coordinates clears the window; a rendering dimension of 0 stops even
        /// when zoom is 2.
        /// </summary>
        private void SetViewWindowFromContent(bool isCausedbyUserInput)
        {
	        m_logger.TraceDebug("Video content view window changed {0}", isCausedbyUserInput ? "caused by user" : "");
	        if (m_content != null)
	        {
		        Rect viewWindow = m_content.ViewWindow;
		        DigitalPtzCoordinates digitalPtzCoordinates = m_content.DigitalPtzCoordinates != null ? new DigitalPtzCoordinates(m_content.DigitalPtzCoordinates) : null;
		        bool isViewWindowEmpty = viewWindow.Height == 0.0 || viewWindow.Width == 0.0;
		        bool hasNoRenderingDimension = m_content.RenderingDimension.IsEmpty || m_content.RenderingDimension.Width <= 0.0 || m_content.RenderingDimension.Height <= 0.0;
		        bool hasNoDigitalZoom = digitalPtzCoordinates == null || digitalPtzCoordinates.Zoom < 1.0;
		        // Overlays are re-evaluated on every view-window change because digital zoom and
		        // the lens affect whether they are shown.
		        UpdateOverlayContent();
		        // The non-short-circuit & and | act on bools that are already computed, so the
		        // result equals && and ||.
		        if ((isViewWindowEmpty & hasNoDigitalZoom) | hasNoRenderingDimension)
		        {
			        if (!m_content.HasStoredViewWindow)
			        {
				        m_videoViewer.ClearViewWindow(leavingDigitalZoom: false);
			        }

			        return;
		        }

		        try
		        {
			        // When the player rejects the window and digital zoom is not active, the
			        // content stores its window so RestoreViewWindow can apply it later.
			        // Exceptions are logged as warnings and not rethrown.
			        if (!m_videoViewer.SetViewWindow(new AbsoluteViewWindow(viewWindow, (int)m_content.RenderingDimension.Width, (int)m_content.RenderingDimension.Height, m_content.ViewingMode, digitalPtzCoordinates, isCausedbyUserInput)) && !m_content.IsDigitalZoomActive)
			        {
				        m_content.StoreViewWindow();
			        }
		        }
		        catch (Exception ex)
		        {
			        m_logger.Warning?.Trace($"Failed to set ViewWindow: {ex.Message}");
		        }
	        }
        }

        /// <summary>
        /// For each overlay stream of the current file or camera that already has a state in
        /// m_overlayStreamState, subscribes when the stream is checked and either digital zoom is
        /// off or there is no lens; otherwise it unsubscribes. For example, a checked stream with
        /// active zoom and a non-null lens is unsubscribed. Streams without a recorded state are
        /// left untouched.
        /// </summary>
        private void UpdateOverlayContent()
		{
			IEnumerable<Tuple<Guid, Guid>> streamIds = null;

            if (m_content is IVideoFileContent videoFileContent)
            {
                // File streams are keyed by encoder and camera streams by stream id, which matches
                // the keys used by BuildOverlayMenuFile and BuildOverlayMenuCamera.
                streamIds = videoFileContent.VideoFile?.UniqueSources?
                    .Where(x => StreamingType.IsOverlayStream(x.MediaType))
                    .Select(x => new Tuple<Guid, Guid>(x.Encoder, x.MediaType));
            }
            else
            {
                streamIds = m_boCamera?.MetadataStreams?.Where(s => StreamingType.IsOverlayStream(s.MediaType))
                                                        .Select(s => new Tuple<Guid, Guid>(s.StreamId, s.MediaType));
            }

            if (streamIds != null)
            {
                foreach (var stream in streamIds)
                {
                    if (m_overlayStreamState.TryGetValue(stream.Item1, out bool isOverlayChecked))
                    {
						if (isOverlayChecked && m_content.IsDigitalZoomActive == false
	                        || (isOverlayChecked && m_content.VideoLens == null))
                        {
                            m_videoViewer.SubscribeOverlay(stream.Item1, stream.Item2);
                        }
                        else
                        {
                            m_videoViewer.UnsubscribeOverlay(stream.Item1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handlers below pass player notifications on to the content and do nothing while
        /// there is no content.
        /// </summary>
        protected void OnVideoViewerBlockCameraUpdated(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer block camera updated");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.NotifyBlockCameraUpdated();
        }

        protected void OnVideoViewerDewarpableZoneChanged(object sender, EventArgs<EllipseGeometry> e)
        {
            m_logger.TraceDebug("Video viewer dewarpable zone updated");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.NotifyDewarpableZoneChanged(e.Data);
        }

        protected void OnVideoViewerDewarpedZoneChanged(object sender, EventArgs<PathGeometry> e)
        {
            m_logger.TraceDebug("Video viewer dewarped zone updated");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.NotifyDewarpedZoneChanged(e.Data);
        }

        protected void OnVideoViewerDewarpedPositionChanged(object sender, DigitalPtzCoordinatesChangedEventArgs e)
        {
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.NotifyDewarpedPositionChanged(e);
        }

        /// <summary>
        /// Frame times are ignored while initializing, so a partly started stream does not move the
        /// content's video time.
        /// </summary>
        protected void OnFrameReceived(object sender, FrameReceivedEventArgs e)
        {
            if (m_content != null && !m_initializing)
            {
                m_content.SetVideoTime(e.FrameTime, e.Generation);
            }
        }

        /// <summary>
        /// A default (unset) time is not copied. The content's stored view window is restored after
        /// every time update, including ones with a default time.
        /// </summary>
        protected void OnVideoViewerCurrentTimeUpdated(object sender, EventArgs<DateTime> e)
        {
            if (m_content == null || m_initializing)
            {
                return;
            }

            if (e.Data != default)
            {
                m_content.CurrentTime = e.Data;
            }

            m_content.RestoreViewWindow();
        }

        /// <summary>
        /// Initialization has finished. Everything derived from the player and the camera is
        /// refreshed, and digital-zoom command availability is re-evaluated for this content.
        /// </summary>
        protected void OnVideoViewerInitializeVideoCompleted(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer initialize video completed");
            m_initializing = false;
            UpdateAudioInputOutputAvailability();
            UpdateAudioInputOutputEnable();
            UpdateRunningState();
            UpdateRecordingState();
            UpdatePtzLockState();
            UpdateSynchronization();
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleDigitalZoom, m_content);
        }

        /// <summary>
        /// The file variant refreshes only audio and synchronization, since running, recording and
        /// PTZ lock states come from a camera entity.
        /// </summary>
        protected void OnVideoViewerInitializeVideoFileCompleted(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer initialize video file completed");
            m_initializing = false;
            UpdateAudioInputOutputAvailability();
            UpdateSynchronization();
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleDigitalZoom, m_content);
        }

        protected void OnVideoViewerLensDiscovered(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer lens discovered");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.NotifyLensDiscovered();
        }

        /// <summary>
        /// Toggles that happen during initialization are ignored; the mode is copied once the
        /// player reports it.
        /// </summary>
        protected void OnVideoViewerLivePlaybackModeToggled(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer live/playback mode toggled");
            if (!m_initializing)
            {
                UpdateContentVideoMode();
            }
        }

        protected void OnVideoViewerLoopingChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer looping changed");
            UpdateContentLooping();
        }

        /// <summary>
        /// A pre-buffered stream has started rendering. Base bookkeeping runs first through
        /// PrepareContentsDone. The first preparing content that matches the rendering
        /// configuration leaves m_preparingContents. It is added to the prepared lists only on
        /// success, and is simply dropped on failure.
        /// </summary>
        protected void OnInternalPreparedVideoIsRendering(object sender, InitializedComponentReadyEventArgs e)
        {
            if (m_logger.IsDebugEnabled)
            {
                // Builds one "{n}" placeholder per preparing content, so the detailed trace
                // message lists each of them.
                var joinedText = string.Join(Environment.NewLine, m_preparingContents.Select((content, index) => $"{{{index}}}"));
                m_logger.TraceDebug(new TraceEntry("Prepared video is rendering...").SetDetailedMessage(joinedText, m_preparingContents.Cast<object>().ToArray()));
            }

            PrepareContentsDone();

            // Only add the first camera window view that corresponds to the prepared content
            var currentConfig = e.Configuration.ContextSpecificAs<IMediaPlayerConfiguration>();
            IVideoContent newPreparedContent = null;
            foreach (IVideoContent preparingContent in m_preparingContents)
            {
                var preparingFileContent = preparingContent as IVideoFileContent;
                // A camera content matches by camera guid. A file content matches when its file
                // URL equals the configuration's file filter; PrepareContents set that URL from
                // the prepared data.
                if ((preparingFileContent == null && preparingContent.Camera == currentConfig.EntityGuid) ||
	                (preparingFileContent != null && preparingFileContent.VideoFile != null && preparingFileContent.VideoFile.FileUrl == (currentConfig.FileFilter).ToString()))
                {
                    newPreparedContent = preparingContent;
                    break;
                }
            }

            if (newPreparedContent != null)
            {
                m_preparingContents.Remove(newPreparedContent);
                if (e.Success)
                {
                    m_preparedContents.Add(newPreparedContent);
                    // The tile data's PreparedContents list is kept in step with the local one
                    // when tile data exists.
                    if (Data != null)
                    {
                        Data.PreparedContents.Add(newPreparedContent);
                    }
                }
            }
        }

        protected void OnVideoViewerPlaybackBufferReady(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer playback buffer ready");
            if (m_content != null)
            {
                m_content.NotifyPlaybackBufferReady();
            }
        }

        protected void OnVideoViewerPlaybackSequenceListRetrieved(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer playback sequence list retrieved");
            UpdateContentSequenceList();
        }

        /// <summary>
        /// Rebuilds the playback-source menu whenever the player reports a new set of sources. A
        /// leading "Any" item is followed by one item per owner, and the item matching the current
        /// selection is checked.
        /// </summary>
        protected void OnVideoViewerPlaybackSourceAvailabilityChanged(object sender, PlaybackSourceChangeEventArgs e)
        {
            m_logger.TraceDebug("Video viewer playback source availability changed");

            // Do nothing if the menu is being manipulated
            if (m_miPlaybackVideoSource.IsSubmenuOpen)
            {
                return;
            }

            // Reset action menu list
            m_playbackSources.Clear();
            m_miPlaybackVideoSource.Items.Clear();

            // If the camera is null, don't populate the menu
            // If the camera has no playback sources (default has one, the camera), populate the
            // menu with the "Any" choice followed by the playback sources
            if (m_boCamera != null && e.PlaybackSources.Count > 0)
            {
                IList<MenuItem> items = new List<MenuItem>();

				AddPlaybackSourceMenuItem(null, items);

                foreach (PlaybackSourceSelection row in e.PlaybackSources)
                {
                    AddPlaybackSourceMenuItem(row, items);
                }

                // Add the items to the Action menu
                foreach (MenuItem item in items)
                {
                    m_miPlaybackVideoSource.Items.Add(item);

                    // Select the current item
	                var currentItem = item.Tag as ArchiveSource;
	                // Checks the item whose ArchiveSource equals the current selection.
	                if (m_selectedPlaybackSource.Equals(currentItem))
                    {
                        item.IsChecked = true;
                    }
                }

                // Once we have been populated, show the menu we aren't empty
                m_miPlaybackVideoSource.Visibility = FeatureAvailabilityManager.Instance.IsAvailable("DA59FB01-D840-4505-9290-4984B137821C") && (m_miPlaybackVideoSource.Items.Count > 2 || !(m_selectedPlaybackSource is AnyArchiveSource))
                        ? Visibility.Visible
                        : Visibility.Collapsed;
            }
        }

        private void OnVideoViewerSpecificRangeEndReached(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer specific range end reached");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.NotifySpecificRangeEndReached();
        }

        /// <summary>
        /// Maps a playback source to the entity that owns it in the menu. A camera source maps to
        /// the camera, an archiver to the camera's master role, a database to itself, and a
        /// secondary archiver to its agent's role. Unknown types, or a secondary archiver whose
        /// agent is not found, give Guid.Empty. The only caller runs with a non-null camera, which
        /// the Camera and Archiver cases rely on.
        /// </summary>
        private Guid GetPlaybackSourceOwner(PlaybackSourceSelection source)
        {
            // Priority order for owner assignation: Camera over Archiver over Database over Role
            switch (source.SourceType)
            {
                case PlaybackSourceType.Camera:
                    return m_boCamera.EntityGuid;

                case PlaybackSourceType.Archiver:
                    Debug.Assert(m_boCamera != null, "m_boCamera != null");
                    return m_boCamera.Owners.MasterRole;

                case PlaybackSourceType.Database:
                    return source.SourceGuid;

                case PlaybackSourceType.SecondaryArchiver:
                    // Discover which is the owner role of the Secondary Archiver
                    Collection<Guid> guids = new Collection<Guid> { source.SourceGuid };
                    // Prefetches the agent, so the lookup below can read its role id.
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, guids, EntityType.Agent, ValidFlags.AccessManager);
	                if (Proxy.EntityManager.GetEntity<IBOAgent>(source.SourceGuid) is { } boAgent)
                    {
                        return boAgent.RoleId;
                    }

                    break;
            }

            return Guid.Empty;
        }

        protected void OnVideoViewerPlaySpeedChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer play speed changed");
            UpdateContentPlaybackSpeed();
        }

        private void OnVideoViewerAvailableOverlayStreamChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer available overlay stream changed");
            BuildOverlayMenu();
        }

        /// <summary>
        /// Clears raised while PrepareContents is running are ignored, so the lists it is filling
        /// are not wiped.
        /// </summary>
        private void OnVideoViewerPreparedVideosCleared(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer prepared videos cleared, {0}", m_isPreparingVideos ? "is preparing video" : "is NOT preparing video");

            if (!m_isPreparingVideos)
            {
                m_preparingContents.Clear();
                m_preparedContents.Clear();
                if (Data != null)
                {
                    Data.PreparedContents.Clear();
                }
            }
        }

        /// <summary>
        /// After copying the player state to the content, a stop or end of stream during a
        /// sequential playback that has not reached its end clears the player's messages.
        /// </summary>
        protected void OnVideoViewerStateChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer state changed");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            UpdateContentVideoState();

            PlayerStateChangedEventArgs playerStateChangedEventArgs = e as PlayerStateChangedEventArgs;
            if (playerStateChangedEventArgs != null && Data != null)
            {
                if (playerStateChangedEventArgs.State == PlayerState.Stopped || playerStateChangedEventArgs.State == PlayerState.EndOfStream)
                {
                    ISequentialPlaybackContent sequentialPlaybackContent = Data.Current as ISequentialPlaybackContent;
                    if (sequentialPlaybackContent != null && !sequentialPlaybackContent.EndReached)
                    {
                        m_videoViewer.ClearMessages();
                    }
                }
            }
        }

        protected void OnVideoViewerTimelineRangeChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer timeline range changed");
            UpdateContentTimelineRange();
        }

        /// <summary>
        /// Copies three dimensions from the player. RenderingDimension is then used by
        /// SetViewWindowFromContent to size absolute view windows.
        /// </summary>
        private void OnVideoViewerVideoDimensionRefreshed(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer video dimension refreshed");
            if (m_videoViewer == null || m_content == null)
            {
                return;
            }

            m_content.RenderingDimension = m_videoViewer.RenderingDimension;
            m_content.TransformedDimension = m_videoViewer.TransformedDimension;
            m_content.StreamDimension = m_videoViewer.StreamDimension;
        }

        /// <summary>
        /// Toggles manual recording: NotRecording and NoLicense start it, Manual stops it, and
        /// scheduled or continuous recording is left alone.
        /// </summary>
        private void OnButtonRecordClick(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Record button clicked");
            if (m_content == null)
            {
                return;
            }

            switch (m_content.Recording)
            {
                case RecordingState.NotRecording:
                case RecordingState.NoLicense:
                    StartRecording();
                    break;

                case RecordingState.Manual:
                    StopRecording();
                    break;

                default:
                    // Nothing
                    break;
            }
        }

        /// <summary>
        /// Block and unblock availability is re-evaluated for the current content each time the
        /// category submenu opens.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "Required by BA")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")]
        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            m_logger.TraceDebug("Context menu opened");
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.BlockVideo, m_content);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.UnblockVideo, m_content);
        }

        /// <summary>
        /// IsVideoSynchronized reads the monitor from DataContext, so a new DataContext can change
        /// the synchronization result.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")]
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_logger.TraceDebug("Data context changed");
            UpdateSynchronization();
        }

        /// <summary>
        /// When the tile's camera appears in the entity manager, the camera is reloaded. If the
        /// player has not started, the mode is also applied without reinitializing. Processing
        /// stops at the first match. Added stream entities are fetched for their loading side
        /// effect, and the result is not used.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")]
        private void OnEntityAdded(object sender, EntityAddedEventArgs e)
        {
            if (m_content != null)
            {
                foreach (EventInsertData insertData in e.Updates)
                {
                    if (insertData.EntityGuid == m_content.Camera)
                    {
                        if (!m_videoViewer.IsStarted)
                        {
                            m_logger.TraceDebug("Entity added >> Entity is the same camera \"{0}\", video viewer is not started", insertData.EntityName);
                            m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera, EntityType.Camera, ValidFlags.AllEntityProperties);
                            ApplyVideoMode(false);
                        }
                        else
                        {
                            m_logger.TraceDebug("Entity added >> Entity is the same camera \"{0}\", video viewer is started", insertData.EntityName);
                            m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera, EntityType.Camera, ValidFlags.AllEntityProperties);
                        }

                        return;
                    }
                    else if (insertData.EntityType == EntityType.Stream)
                    {
                        m_logger.TraceDebug("Entity added >> Entity \"{0}\" is an archived stream", insertData.EntityName);
                        Workspace.Proxy.EntityManager.GetEntity<IBOArchivedStream>(insertData.EntityGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Each removed stream entry rebuilds the auxiliary recording menu, once per entry.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")]
        private void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Only archived stream removing should trigger this event
            foreach (EventInsertData insertData in e.Updates)
            {
                if (insertData.EntityType == EntityType.Stream)
                {
                    BuildAuxiliaryRecordingMenuItems();
                }
            }
        }

        /// <summary>
        /// Reacts to entity invalidations only while a camera is loaded. For this camera, each
        /// valid flag refreshes its own part, and several flags in one update each take effect.
        /// Recording-state changes on streams and access-manager changes on archivers rebuild the
        /// auxiliary menu and recompute advanced archiving. Backchannel port counts on servers also
        /// rebuild the auxiliary menu. These last checks apply to any entity, not only this camera.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")]
        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (m_boCamera != null)
            {
                foreach (EventUpdateData updateData in e.Updates)
                {
	                if (updateData.EntityGuid == m_boCamera.EntityGuid)
	                {
		                m_logger.TraceDebug("Entity invalidated >> boCamera invalidated with flags {0}", updateData.ValidFlag);
		                if ((updateData.ValidFlag & ValidFlags.SupportedEncoderCommands) == ValidFlags.SupportedEncoderCommands)
		                {
			                BuildEncoderCommandsMenu();
		                }

		                if ((updateData.ValidFlag & ValidFlags.RecordingState) == ValidFlags.RecordingState)
		                {
			                UpdateRecordingState();
			                UpdatePtzLockState();
		                }

		                if ((updateData.ValidFlag & ValidFlags.Running) == ValidFlags.Running)
		                {
			                UpdateRunningState();
		                }
	                }

	                if (updateData.EntityType == EntityType.Stream && (updateData.ValidFlag & ValidFlags.RecordingState) == ValidFlags.RecordingState
	                    || updateData.EntityType == EntityType.Archiver && (updateData.ValidFlag & ValidFlags.AccessManager) == ValidFlags.AccessManager)
	                {
		                BuildAuxiliaryRecordingMenuItems();
		                if (m_content != null)
		                {
			                m_content.CanAccessAdvancedArchiving = CheckAdvancedRecordingPossible(m_boCamera);
		                }
	                }

	                if (updateData.EntityType == EntityType.Server && updateData.IsFlagSet(ValidFlags.BackchannelPortTotalCount))
	                {
		                BuildAuxiliaryRecordingMenuItems();
	                }
                }
            }
        }

        /// <summary>
        /// Needs the RecordManually privilege on the content's camera. It then returns true only
        /// when at least one owner in OwnersRecordingStates is not an Agent. For example, two
        /// owners that are both agents give false, an agent plus one other gives true, and no
        /// owners give 0 == 0, which is false.
        /// </summary>
        private bool CheckAdvancedRecordingPossible(IBOCamera camera)
        {
            if (!Workspace.Privileges.HasPrivilege(m_content.Camera, Privilege.RecordManually))
            {
                return false;
            }

            int numberOfCameraRecorders = 0;
            foreach (var item in camera.OwnersRecordingStates)
            {
                if (Proxy.EntityManager.GetEntity<IBOEntity>(item.Key).Type == EntityType.Agent)
                {
                    numberOfCameraRecorders++;
                }
            }

            return !(numberOfCameraRecorders == camera.OwnersRecordingStates.Count);
        }

        private void OnMenuItemStreamUsageClick(object sender, RoutedEventArgs e)
        {
            m_logger.TraceDebug("Menu item stream usage clicked");
	        // Only stream-usage items trigger this; the content's StreamUsageChanged event then
	        // restarts live video.
	        if (sender is StreamUsageMenuItem { StreamUsage: var streamUsage } && m_content != null)
            {
                m_content.StreamUsage = streamUsage;
            }
        }

        /// <summary>
        /// Size changes are sent to the player only outside layout application.
        /// OnIsApplyingLayoutChanged sends the final size afterwards.
        /// </summary>
        private void OnTileRenderSizeChanged(object sender, EventArgs e)
        {
            if (TileContext != null && !IsApplyingLayout)
            {
                m_logger.TraceDebug($"Tile render size changed to {TileContext.RenderSize}");
                m_videoViewer.TriggerVideoViewerSizeChanged(TileContext.RenderSize);
            }
            else
            {
                m_logger.TraceDebug("Tile render size changed, but no context");
            }
        }

        /// <summary>
        /// When logging off is not cancelled, file content is re-applied and camera video is
        /// stopped.
        /// </summary>
        private void OnProxyLoggingOff(object sender, LoggingOffEventArgs e)
        {
            m_logger.TraceDebug("Proxy logged off");
            if (!e.Cancel)
            {
                if (m_content is IVideoFileContent)
                {
                    ApplyVideoFile();
                }
                else
                {
                    StopVideo();
                }
            }
        }

        /// <summary>
        /// A change in selection stops any pan, tilt or zoom the user started.
        /// </summary>
        private void OnTileStateIsSelectedChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Tile state is selected changed");
            StopStartedPtz();
        }

        /// <summary>
        /// One-shot handler registered by OnCurrentDataChanged while the tile had no size. It
        /// applies the video with initialization and then unregisters itself.
        /// </summary>
        private void OnTileStateSizeChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Tile state size changed");
            ApplyVideoMode(true);

            if (m_tileState != null)
            {
                m_tileState.SizeChanged -= OnTileStateSizeChanged;
            }
        }

        /// <summary>
        /// Raises MouseEntered again for the hosting code; MouseLeft below works the same way.
        /// </summary>
        private void OnVideoPlayerMouseEnter(object sender, EventArgs e)
        {
            if (MouseEntered != null)
            {
                MouseEntered(sender, e);
            }
        }

        private void OnVideoPlayerMouseLeave(object sender, EventArgs e)
        {
            if (MouseLeft != null)
            {
                MouseLeft(sender, e);
            }
        }

        private void OnVideoViewerHwndChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("Video viewer hwnd changed");
            HwndChanged.Raise(this, e);
        }

        /// <summary>
        /// Sends the archiver guid and its current recording state as a pair to the ToggleRecording
        /// command, in application scope.
        /// </summary>
        private void OnMenuItemAuxiliaryRecordingClick(object sender, RoutedEventArgs e)
        {
	        var auxiliaryRecordingMenuItem = sender as AuxiliaryRecordingMenuItem;
	        var arg = new KeyValuePair<Guid, RecordingState>(auxiliaryRecordingMenuItem.ArchiverGuid, auxiliaryRecordingMenuItem.ArchiverRecordingState);
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, arg, CommandScope.Application);
        }

        /// <summary>
        /// Renders the tile for export. It draws the content's snapshot stretched over the target
        /// size, or the control itself through a VisualBrush clipped to the same rectangle when
        /// there is no snapshot. Nothing is drawn when the player has no size or there is no
        /// content.
        /// </summary>
        public override void DrawToImage(DrawingContext dc, Size size)
        {
	        if (!m_videoViewer.GetPlayerSize().IsEmpty && m_content != null)
	        {
		        BitmapSource snapshot = m_content.GetSnapshot(size);
		        if (snapshot != null)
		        {
			        dc.DrawImage(snapshot, new Rect(size));
		        }
		        else
		        {
			        var rectangle = new Rect(new Point(), size);
			        var visualBrush = new VisualBrush(this)
			        {
				        ViewboxUnits = BrushMappingMode.Absolute,
				        Viewbox = rectangle,
				        ViewportUnits = BrushMappingMode.Absolute,
				        Viewport = rectangle
			        };
			        dc.DrawRectangle(visualBrush, null, rectangle);
		        }
	        }
        }

        /// <summary>
        /// Must run after construction. The base is initialized first so Workspace is available,
        /// then the player and the command-bound menu items. Next come registration with the video
        /// service, the proxy subscriptions and the keyboard-shortcut text, read from the registry
        /// options and kept current through a property callback.
        /// </summary>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_logger.TraceDebug("Initialize");
            base.Initialize(workspace);
            m_videoViewer.Initialize(workspace);
            m_menuBookmark.Initialize(workspace, WorkspaceCommands.AddBookmark);
            m_menuSaveSnapshot.Initialize(workspace, WorkspaceCommands.SaveSnapshot);
            m_menuDigitalZoom.Initialize(workspace, WorkspaceCommands.ToggleDigitalZoom);
            m_menuVisualTracking.Initialize(workspace, WorkspaceCommands.ToggleTailing);
            m_menuToggleTalk.Initialize(workspace, WorkspaceCommands.ToggleTalk);
            m_menuToggleListen.Initialize(workspace, WorkspaceCommands.ToggleListen);
            m_menuExport.Initialize(workspace, WorkspaceCommands.ExportVideo);
            m_menuConvert.Initialize(workspace, WorkspaceCommands.ConvertVideo);
            m_menuProtectVideo.Initialize(workspace, WorkspaceCommands.ProtectVideoFile);
            m_menuBlockVideo.Initialize(workspace, WorkspaceCommands.BlockVideo);
            m_menuUnblockVideo.Initialize(workspace, WorkspaceCommands.UnblockVideo);
            m_menuGrantPermission.Initialize(workspace, WorkspaceCommands.GrantVideoPermission);

            if (Workspace.Services.Get<IVideoService>() is VideoService videoService)
            {
                videoService.RegisterViewer(this);
                // The value is seeded first and then kept in sync one way by the binding set next.
                IsGrantingVideoPermissionAvailable = videoService.IsGrantingVideoPermissionAvailable;
                Binding binding = new Binding
                {
                    Source = videoService,
                    Path = new PropertyPath("IsGrantingVideoPermissionAvailable"),
                    Mode = BindingMode.OneWay
                };
                BindingOperations.SetBinding(this, IsGrantingVideoPermissionAvailableProperty, binding);
            }

            SubscribeProxy();
            if (Workspace.Options["KeyboardShortcuts"] != null)
            {
                Workspace.Options["KeyboardShortcuts"].RegisterPropertyChangedCallback("KeyboardShortcuts", OnPropertyKeyboardShortcutsChanged);
                var userSettings = User.Deserialize(Workspace.Options["KeyboardShortcuts"].GetXmlData(Lantedor.Workspace.Options.PersistenceStoreType.Registry));
                if (userSettings != null)
                {
                    UpdateShortcuts(userSettings.KeyboardShortcuts);
                }
            }
        }

        /// <summary>
        /// Reacts only when the new shortcuts value is a string of XML.
        /// </summary>
        private void OnPropertyKeyboardShortcutsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
	        if (e.NewValue is string keyboardShorcuts)
            {
                UpdateShortcuts(keyboardShorcuts);
            }
        }

        /// <summary>
        /// Shows the ToggleRecording shortcut on the record menu item. With no modifiers only the
        /// key is shown. Otherwise the modifier flags are joined with "+", with Control written as
        /// "Ctrl", sorted by their first character in descending order, and followed by the key. If
        /// the other flags print by name, Control plus Shift with key R gives "Shift+Ctrl+R".
        /// </summary>
        private void UpdateShortcuts(string shortcutsXml)
        {
	        var keyboardShortcuts = UserKeyboardShortcut.Deserialize(shortcutsXml);
            if (keyboardShortcuts != null)
            {
                var commandShortcut = keyboardShortcuts.FirstOrDefault(i => i.CommandId == WorkspaceCommands.ToggleRecording);

				if (commandShortcut != null)
                {
                    if (commandShortcut.ModifierKeys == ModifierKeys.None)
                    {
                        m_miRecord.InputGestureText = commandShortcut.Key.ToString();
                    }
                    else
                    {
	                    IOrderedEnumerable<string> modifierKeys = commandShortcut.ModifierKeys.GetFlags().Select(
						    i => (ModifierKeys)i == ModifierKeys.Control ? "Ctrl"
						    : i.ToString()).OrderByDescending(s => s.First());
					    m_miRecord.InputGestureText = $"{modifierKeys.StringJoin("+")}+{commandShortcut.Key}";
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether this viewer can show a content. It is false without content, without a
        /// workspace, or for snapshot content. Camera content needs CanDisplayVideo and a camera
        /// that is in the entity cache. File content is also accepted when its file path is a valid
        /// name, and the two results are OR'ed.
        /// </summary>
        public bool IsSupported(ITileContent content)
        {
            if (content == null)
            {
                return false;
            }

            if (Workspace == null)
            {
                return false;
            }
            if (content is IVideoSnapshotContent)
            {
                return false;
            }

            bool result = false;
            if (content is IVideoContent videoContent)
            {
	            if (videoContent.CanDisplayVideo)
	            {
		            result = Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Camera) != null;
	            }
            }

            if (content is IVideoFileContent videoFileContent)
            {
	            IVideoFile file = videoFileContent.VideoFile;
	            if (file != null)
                {
                    result |= TileVideoViewerBuilder.IsValidFilename(file.FilePath);
                }
            }

            return result;
        }

        /// <summary>
        /// Called with each new tile context. It moves the selection handler to the new tile state,
        /// and when there is content the user may view, it applies rendering transformations unless
        /// the tile is tailing. A data change deferred because there was no tile state is replayed
        /// once one exists.
        /// </summary>
        public override void Update(ITilePluginContext context)
        {
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug(new TraceEntry("Updating context...").SetDetailedMessage("Context is {0}", context));
            }

            if (m_tileState != null)
            {
                m_tileState.IsSelectedChanged -= OnTileStateIsSelectedChanged;
                m_tileState = null;
            }

            m_tileState = context.State;
            base.Update(context);

            if (context.State != null && m_content != null && VerifyPrivilege())
            {
                m_videoViewer.ApplyRenderingTransformations(!context.State.IsTailing);
            }

            if (m_tileState != null)
            {
                m_tileState.IsSelectedChanged += OnTileStateIsSelectedChanged;
            }

            if (m_retryWithTileState && m_tileState != null)
            {
                m_logger.TraceDebug("Updating context >> Retry with tile state was true, so triggering current data changed.");
                OnCurrentDataChanged();
            }
        }

        /// <summary>
        /// Determines if the video can be prepared, based on the state of the player, and the
        /// state the other tiles in the layout/sequence.
        /// </summary>
        /// <param name="tileContents">The tile contents to prepare for.</param>
        /// <returns>True if the videos can be prepared, else false.</returns>
        protected override bool CanPrepareContents(IList<ITileContent> tileContents)
        {
            // Pre-buffering is refused during layout application and when there is no current
            // content.
            if (IsApplyingLayout || m_content == null)
            {
                return false;
            }

            // Pre-buffering needs the current content to be live and not synchronized, and every
            // upcoming content to be live video. A single non-video or playback content among
            // tileContents refuses it.
            if (m_content.SynchronizeVideo ||
                m_content.VideoMode != VideoMode.Live ||
                tileContents.Any(tileContent =>
                {
                    var videoContent = tileContent as IVideoContent;
                    return (videoContent == null || videoContent.VideoMode != VideoMode.Live);
                }))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The logged-off notification does nothing here; log-off is handled in OnProxyLoggingOff,
        /// which runs on LoggingOff.
        /// </summary>
        protected override void OnProxyLoggedOff(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
        {
        }

        /// <summary>
        /// Sorts the upcoming contents into live cameras, camera playback ranges and file playback
        /// ranges, records each as preparing, and asks the player to pre-buffer one category.
        /// </summary>
        protected override void PrepareContents(IList<ITileContent> tileContents)
        {
            m_logger.TraceDebug("Preparing {0} content(s)", tileContents.Count);

            var tileVideoContents = tileContents.OfType<IVideoContent>().Select(tileContent => tileContent).ToList();
            // Synchronized contents follow the synchronizer, so nothing is prepared for them.
            if (IsVideoSynchronized(tileVideoContents))
            {
                m_logger.TraceDebug("Preparing contents >> Video is synchronized, so skipping prepare");
                return;
            }

			// An empty list clears whatever the player had prepared.
			if (tileContents.Count == 0)
            {
                m_videoViewer.ClearPreparedVideos();
            }
            else
            {
                // Set for the whole preparation, so OnVideoViewerPreparedVideosCleared does not
                // clear the lists being filled. The finally block resets it even when the
                // exception is logged and rethrown.
                m_isPreparingVideos = true;
                try
                {
                    List<Tuple<IBOCamera, bool, StreamUsage>> liveVideoData = new();
                    List<KeyValuePair<IBOCamera, IDateTimeRange>> specificPlaybackRange = new();
                    var specificFilePlaybackRange = new List<PrepareVideoData>();
                    foreach (ITileContent content in tileContents)
                    {
	                    // Non-video and synchronized contents are skipped.
	                    if (content is IVideoContent videoContent && !videoContent.SynchronizeVideo)
                        {
                            // Let's first see if the content is classified as having a live video
                            if (videoContent.VideoMode == VideoMode.Live
								&& m_content != null && m_content.VideoMode == VideoMode.Live)
                            {
                                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Camera);
                                m_logger.TraceDebug("Preparing contents >> Live camera {0}", camera != null ? camera.Name : "null");
                                if (camera != null)
                                {
                                    // The sequence flag is kept as given here and adjusted below
                                    // once the number of live cameras is known.
                                    liveVideoData.Add(new Tuple<IBOCamera, bool, StreamUsage>(camera, videoContent.IsPartOfALiveSequence, videoContent.StreamUsage));
                                    m_preparingContents.Add(videoContent);
                                }
                            }
                            else if (videoContent.SpecificPlaybackRange != null) // Playback prepare only call if contents is in playback mode and if there is a specific playback range.
                            {
                                // A file content takes priority over its camera and archiver.
                                if (videoContent is IVideoFileContent videoFileContent)    // Priority to the video file over the camera and archiver.
                                {
	                                if (videoFileContent.VideoFile is { } videoFile)
	                                {
		                                m_logger.TraceDebug("Preparing contents >> Video file for specific playback range");
		                                PrepareVideoData playbackData = m_videoViewer.BuildPreparedVideoData(videoFile, videoFileContent.PlaybackSourceUri, videoContent.SpecificPlaybackRange);
		                                specificFilePlaybackRange.Add(playbackData);
		                                // The file's URL is replaced by the prepared one;
		                                // OnInternalPreparedVideoIsRendering later compares it
		                                // with the configuration's file filter.
		                                videoFile.FileUrl = playbackData.VideoFileUrl;
		                                m_preparingContents.Add(videoFileContent);
	                                }
	                                else
	                                {
		                                m_logger.TraceDebug("Preparing contents >> Video file for specific playback range but video file is null");
	                                }
                                }
                                else
                                {
                                    IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Camera);
                                    m_logger.TraceDebug("Preparing contents >> Camera for specific playback range : {0}", camera != null ? camera.Name : "null");
                                    if (camera != null)
                                    {
                                        specificPlaybackRange.Add(new KeyValuePair<IBOCamera, IDateTimeRange>(camera, videoContent.SpecificPlaybackRange));
                                        m_preparingContents.Add(videoContent);
                                    }
                                }
                            }
                            else
                            {
	                            m_logger.TraceDebug("Preparing contents >> Skipped, not live and no specific playback range.");
                            }
                        }
                        else
                        {
	                        m_logger.TraceDebug("Preparing contents >> Skipped, was null");
                        }
                    }

                    // Only one category is sent to the player per call, in this order: live,
                    // camera playback ranges, then file playback ranges.
                    if (liveVideoData.Count > 0)
                    {
                        // m_videoViewer will hide live view automatically because it knows its in prepared mode.
                        var cameraToUseList = new List<Tuple<IBOCamera, bool, StreamUsage>>();
                        foreach (Tuple<IBOCamera, bool, StreamUsage> tuple in liveVideoData)
                        {
                            // If this is the only camera we are activating then IsPartOfALiveSequence doesn't matter
                            // but, if we are starting many cameras then we need to know
                            // that this really is part of a sequence or not.
                            bool isPartOfLiveSequence = liveVideoData.Count > 1 || tuple.Item2;
                            cameraToUseList.Add(new Tuple<IBOCamera, bool, StreamUsage>(tuple.Item1, isPartOfLiveSequence, tuple.Item3));
                        }

                        m_logger.TraceDebug("Preparing contents >> Preparing live video");
                        m_videoViewer.PrepareLiveVideo(cameraToUseList);
                    }
                    else if (specificPlaybackRange.Count > 0)
                    {
                        m_logger.TraceDebug("Preparing contents >> Preparing specific playback range");
                        m_videoViewer.PrepareSpecificPlaybackRange(specificPlaybackRange);
                    }
                    else if (specificFilePlaybackRange.Count > 0)
                    {
                        m_logger.TraceDebug("Preparing contents >> Preparing specific playback file range");
                        m_videoViewer.PrepareSpecificPlaybackFileRange(specificFilePlaybackRange);
                    }
                }
                catch (Exception exception)
                {
                    m_logger.TraceWarning(exception, "Preparing contents >> Exception occured");
                    throw;
                }
                finally
                {
                    m_isPreparingVideos = false;
                }
            }
        }

        /// <summary>
        /// Adds a render-size handler to the new tile context after the base subscription; the
        /// unsubscribe override below removes it.
        /// </summary>
        protected override void SubcribeTileContext(ITileContext tileContext)
        {
            m_logger.TraceDebug("Subscribe tile context");
            base.SubcribeTileContext(tileContext);

            if (tileContext != null)
            {
                tileContext.RenderSizeChanged += OnTileRenderSizeChanged;
            }
        }

        protected override void UnsubcribeTileContext(ITileContext tileContext)
        {
            m_logger.TraceDebug("Unsubscribe tile context");
            base.UnsubcribeTileContext(tileContext);

            if (tileContext != null)
            {
                tileContext.RenderSizeChanged -= OnTileRenderSizeChanged;
            }
        }

        /// <summary>
        /// Adds a menu item for a playback source. A null source makes the "Any" item. Otherwise
        /// the source is grouped under its owner: an ArchiveSource already listed for the same
        /// owner just receives the source, and only a new owner creates a menu item with its icon
        /// and name. Sources whose owner entity cannot be loaded are skipped. For example, two
        /// sources under one archiver give one item whose ArchiveSource holds both.
        /// </summary>
        private void AddPlaybackSourceMenuItem(PlaybackSourceSelection playbackSource, IList<MenuItem> list)
        {
	        m_logger.TraceDebug("Adding playback source menu item");
            ArchiveSource listItem = null;
            MenuItem moduleItem = null;

            if (playbackSource == null)
            {
                listItem = new AnyArchiveSource();
                m_playbackSources.Add(listItem);
                Debug.Assert(Proxy != null, "Proxy != null");

                moduleItem = new MenuItem
                {
                    Tag = listItem,
                    Header = TLanguage.GetString(8200)
                };
            }
            else
            {
	            Guid ownerGuid = GetPlaybackSourceOwner(playbackSource);
	            if (Proxy.EntityManager.GetEntity<IBOEntity>(ownerGuid, EntityType.None, ValidFlags.BasicInformation) is { } boEntity)
                {
                    // Check the list if the owner already exists
                    foreach (ArchiveSource listItemTemp in m_playbackSources)
                    {
                        if (listItemTemp.ArchiveSourceOwner == ownerGuid)
                        {
                            listItem = listItemTemp;
                            break;
                        }
                    }

                    // Prefetches running state, description and image, so the owner's icon and
                    // name are available.
                    PrefetchHelper.PrefetchEntitiesStandard(Proxy, ownerGuid, ValidFlags.Running | ValidFlags.Description | ValidFlags.Image);

                    // If it was not found in the list, create a new one for it and display it
                    if (listItem == null)
                    {
                        listItem = new ArchiveSource(ownerGuid);
                        m_playbackSources.Add(listItem);
                        Debug.Assert(Proxy != null, "Proxy != null");

                        Image icon = new Image();
                        icon.Source = EntityImage.GetSmallImage(Proxy, ownerGuid);

                        moduleItem = new MenuItem
                        {
                            Tag = listItem,
                            Icon = icon,
                            Header = boEntity.Name
                        };
                    }

                    // Store the playback source
                    listItem.PlaybackSources.Add(playbackSource);
                }
            }

            if (moduleItem != null)
            {
                // Only newly created items get the click handler and are added to the list.
                moduleItem.Click += OnArchiveSourceMenuItemClick;
                list.Add(moduleItem);
            }
        }

        /// <summary>
        /// Choosing a different source unchecks every item, checks the clicked one, stores the
        /// selection on this tile and on the content, and restarts the video with initialization.
        /// Choosing the current source does nothing.
        /// </summary>
        private void OnArchiveSourceMenuItemClick(object sender, RoutedEventArgs e)
        {
	        m_logger.TraceDebug("Archive source menu item clicked");
	        if (sender is MenuItem { Tag: ArchiveSource archiveSource } menuItemSender && !m_selectedPlaybackSource.Equals(archiveSource))
            {
                m_logger.TraceDebug("Changing archive source from {0} to {1}", m_selectedPlaybackSource.ArchiveSourceOwner, archiveSource.ArchiveSourceOwner);
                foreach (object menuItemObj in m_miPlaybackVideoSource.Items)
                {
                    if (menuItemObj is MenuItem menuItem)
                    {
                        menuItem.IsChecked = false;
                    }
                }

                menuItemSender.IsChecked = true;
                m_selectedPlaybackSource = archiveSource;

                if (m_content != null)
                {
                    m_content.PlaybackSource = m_selectedPlaybackSource;
                }

                StopVideo();
                ApplyVideoMode(true);
            }
        }

        /// <summary>
        /// Switches the player to live, then resets the content's range and time. Errors are logged
        /// and shown to the user.
        /// </summary>
        private void ApplyLiveMode()
        {
            m_logger.TraceDebug("Applying live mode");
            if (m_boCamera == null || m_content == null)
            {
                return;
            }

            try
            {
                m_videoViewer.SwitchToLive();
                InitializeContent();
            }
            catch (Exception exception)
            {
                m_logger.TraceWarning(exception, "Applying live mode >> Exception occured");
                EmoMessageBox.ShowException(exception);
            }
        }

        /// <summary>
        /// Reapplies playback. In a sequential playback with a specific range, only the range,
        /// speed and pause are pushed to the player. Otherwise the content's timing is reset and
        /// its timeline, loop, pause state and speed are restored. Both paths end by seeking to the
        /// content's video time.
        /// </summary>
        private void ApplyPlaybackMode()
        {
            m_logger.TraceDebug("Applying playback mode");
            if (m_boCamera == null || m_content == null)
            {
                return;
            }

            try
            {
                // Read before InitializeContent, which overwrites the content's state.
                bool isPaused = m_content.IsPaused;

                if (m_content.IsPartOfASequentialPlayback && m_content.SpecificPlaybackRange != null)
                {
                    m_logger.TraceDebug("Applying playback mode >> Part of sequential playback");
                    m_videoViewer.SetSpecificPlaybackRange(m_content.SpecificPlaybackRange);
                    m_videoViewer.PlaySpeed = m_content.PlaybackSpeed;
                    if (isPaused)
                    {
                        m_logger.TraceDebug("Applying playback mode >> Keeping paused state");
                        m_videoViewer.Pause();
                    }
                }
                else
                {
                    // Save a few data before initializing
                    double playSpeed = m_content.PlaybackSpeed;

                    InitializeContent();

                    SetTimelineRange(m_content.BeginTime, m_content.EndTime);

                    if (m_content.IsLooping && m_content.SelectionStart != default && m_content.SelectionEnd != default)
                    {
                        m_logger.TraceDebug("Applying playback mode >> Keeping loop state");
                        m_videoViewer.SetLoopRange(m_content.SelectionStart, m_content.SelectionEnd);
                    }
                    else
                    {
                        m_videoViewer.RemoveLoop();
                    }

                    // Restore state
                    if (isPaused)
                    {
                        m_logger.TraceDebug("Applying playback mode >> Keeping paused");
                        m_videoViewer.Pause();
                    }
                    else if (m_content.State == VideoState.Paused)
                    {
                        m_logger.TraceDebug("Applying playback mode >> Resuming");
                        m_videoViewer.Resume();
                    }
                    else
                    {
                        m_logger.TraceDebug("Applying playback mode >> Keeping play speed");
                        m_videoViewer.PlaySpeed = playSpeed;
                    }
                }

                // Seek to position
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.TraceDebug("Applying playback mode >> Seeking at {0}", m_content.VideoTime.ToLogTime());
                }

                m_videoViewer.Seek(m_content.VideoTime);
            }
            catch (Exception exception)
            {
                m_logger.TraceWarning(exception, "Applying playback mode >> Exception occured");
                EmoMessageBox.ShowException(exception);
            }
        }

        /// <summary>
        /// Switches the player to the stream prepared for this content. The player's old camera is
        /// unregistered before the switch when it differs from this tile's camera. After the
        /// switch, the player's camera is registered only if it still differs.
        /// SwitchToNextVideoCallback completes the audio and PTZ setup.
        /// </summary>
        private void ApplyPreparedVideo()
        {
            m_logger.TraceDebug("Applying prepared video");
            if (m_boCamera == null || m_content == null)
            {
                return;
            }

            try
            {
                // PTZ commands of the previous sequence step are stopped, and this step's commands
                // are picked up from the content.
                StopPTZCommands();
                m_ptzSequenceChild = null;
                ISequenceChild seqChild = m_content.SequenceData as ISequenceChild;
                if (seqChild != null)
                {
                    m_ptzSequenceChild = seqChild;
                }

                if (m_videoViewer.Camera != m_boCamera.EntityGuid)
                {
                    UnregisterCamera(m_videoViewer.Camera);
                }

                m_videoViewer.SwitchToPreparedVideo(m_content.Camera, m_content.PlaybackSpeed, m_content.IsPaused, SwitchToNextVideoCallback);

                if (m_videoViewer.Camera != m_boCamera.EntityGuid)
                {
                    RegisterCamera(m_videoViewer.Camera);
                }
            }
            catch (Exception exception)
            {
                m_logger.TraceWarning(exception, "Applying prepared video >> Exception occured");
                EmoMessageBox.ShowException(exception);
            }
        }

        /// <summary>
        /// Switches to the prepared file, keeping the content's speed and pause state.
        /// </summary>
        private void ApplyPreparedVideoFile()
        {
            m_logger.TraceDebug("Applying prepared video file");
            try
            {
                m_videoViewer.SwitchToNextVideoFile(m_content.PlaybackSpeed, m_content.IsPaused, SwitchToNextVideoCallback);
            }
            catch (Exception exception)
            {
                m_logger.TraceWarning(exception, "Applying prepared video file >> Exception occured");
                EmoMessageBox.ShowException(exception);
            }
        }

        /// <summary>
        /// Plays file content. A prepared file is switched to directly. Otherwise the file must
        /// have a valid name and exist on disk. It is then initialized, and a begin, end and seek
        /// time are chosen, from the content when they are consistent or from the file's own times.
        /// With no usable times the file is initialized but no seek is made.
        /// </summary>
        private void ApplyVideoFile()
        {
            m_logger.TraceDebug("Applying video file");
            // Playback sources apply only to cameras, so their menu is hidden for files.
            m_miPlaybackVideoSource.Visibility = Visibility.Collapsed;

            if (m_content is not IVideoFileContent videoFileContent)
            {
                return;
            }

            IVideoFile file = videoFileContent.VideoFile;
            if (file != null && IsCurrentContentPrepared())
            {
                m_logger.TraceDebug("Applying video file >> Video file is prepared");
                ApplyPreparedVideoFile();
            }
            else
            {
                bool hasAudio = m_content is IAudioContent && m_content.CanUseAudio;

                bool wasPaused = m_content.IsPaused;
                if (file != null && TileVideoViewerBuilder.IsValidFilename(file.FilePath) && File.Exists(file.FilePath))
                {
                    m_logger.TraceDebug("Applying video file >> Initializing with video file");
                    try
                    {
                        // Cleared by OnVideoViewerInitializeVideoFileCompleted.
                        m_initializing = true;
                        m_videoViewer.InitializeVideoFile(file, videoFileContent.PlaybackSourceUri, m_content.BeginTime, m_content.EndTime);
                        Workspace.Services.Get<IQualityCalibrationService>()?.NotifyComponentAvailabilityChange(m_videoViewer.DegradablePlayer, true);
                        m_videoViewer.IsAudioReceptionEnabled = hasAudio && ((IAudioContent)m_content).IsListening;

                        // We calculate the BeginTime, EndTime and SeekTime because sometimes the stored video state
                        // in the content seems "logically" wrong (ex: end time smaller than begin time), but actually
                        // it's because the content is new or reset, so we need to recalculate for some fields.
                        DateTime newBeginTime = DateTime.MinValue;
                        DateTime newEndTime = DateTime.MinValue;
                        DateTime newSeekTime = DateTime.MinValue;

                        // Example: content 10:00 to 10:10 with video time 10:05 keeps those
                        // values. Without them, a file from 10:00 to 10:20 gives 09:59:50 to
                        // 10:20:10 with a seek to 10:00. A file with no end time gets start plus
                        // five minutes as its end.
                        if (m_content.BeginTime != default && m_content.EndTime != default &&
                            m_content.VideoTime >= m_content.BeginTime && m_content.VideoTime <= m_content.EndTime)
                        {
                            newSeekTime = m_content.VideoTime;
                            newBeginTime = m_content.BeginTime;
                            newEndTime = m_content.EndTime;
                        }

                        // The begin and end time have not been determined yet.  We can still use the video information if available.
                        else if (file.StartTime != default && file.StartTime != DateTime.MaxValue && file.EndTime != DateTime.MaxValue)
                        {
                            newBeginTime = file.StartTime.AddSeconds(-10);
                            newEndTime = file.EndTime != default ? file.EndTime.AddSeconds(10) : file.StartTime.AddMinutes(5);
                            newSeekTime = file.StartTime;
                        }

						if (m_logger.IsDebugEnabled)
						{
							m_logger.TraceDebug("Applying video file >> Start time {0}, End time {1}, Seek time {2}", newBeginTime.ToLogTime(),	newEndTime.ToLogTime(), newSeekTime.ToLogTime());
						}

						if (newBeginTime != DateTime.MinValue && newEndTime != DateTime.MinValue && newSeekTime != DateTime.MinValue)
						{
							m_content.BeginTime = newBeginTime;
							m_content.EndTime = newEndTime;
							m_videoViewer.PlaySpeed = (float)m_content.PlaybackSpeed;

							if (wasPaused)
							{
								m_videoViewer.Pause();
							}

							if (m_content.IsPartOfASequentialPlayback && m_content.SpecificPlaybackRange != null)
							{
								m_logger.TraceDebug("Applying video file >> Is part of sequential playback");
								m_videoViewer.SetSpecificPlaybackRange(m_content.SpecificPlaybackRange);
							}
							else
							{
								SetTimelineRange(newBeginTime, newEndTime);
							}

							if (m_content.IsLooping && m_content.SelectionStart != default && m_content.SelectionEnd != default)
							{
								if (m_logger.IsDebugEnabled)
								{
									m_logger.TraceDebug("Applying video file >> Keeping loop range from {0} to {1}", m_content.SelectionStart.ToLogTime(), m_content.SelectionEnd.ToLogTime());
								}

								m_videoViewer.SetLoopRange(m_content.SelectionStart, m_content.SelectionEnd);

								// Also update seek time if it's not within the loop
								if (newSeekTime < m_content.SelectionStart || newSeekTime > m_content.SelectionEnd)
								{
									newSeekTime = m_content.SelectionStart;
								}
							}

							if (m_logger.IsDebugEnabled)
							{
								m_logger.TraceDebug("Applying video file >> Seeking to {0}", newSeekTime.ToLogTime());
							}

							m_videoViewer.Seek(newSeekTime);
						}
                    }
                    catch (Exception exception)
                    {
                        m_logger.TraceWarning(exception, "Applying video file >> Exception occured");
                        EmoMessageBox.ShowException(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Central apply step for camera content. Missing content or camera stops the video.
        /// Prepared content switches to its buffer. Otherwise the video is reinitialized when the
        /// camera or playback source changed, live or playback mode is applied, and the view window
        /// and sequence PTZ commands are restored. Running, recording and PTZ lock states are
        /// refreshed on every path that has a camera.
        /// </summary>
        private void ApplyVideoMode(bool initialize)
        {
            if (m_content == null || m_boCamera == null)
            {
                m_logger.TraceDebug("Applying video mode >> No content");
                StopVideo();
            }
            else
            {
                if (IsCurrentContentPrepared())
                {
                    m_logger.TraceDebug("Applying video mode >> Prepared contents");
                    ApplyPreparedVideo();
                }
                else
                {
                    var sameCamera = m_videoViewer.Camera == m_boCamera.EntityGuid;
                    bool reinitializing = false;

                    m_logger.TraceDebug("Applying video mode >> {0}, {1}", sameCamera ? "Same camera" : "Different camera", initialize ? "initialize" : "not initialize");
                    // True only in playback, when the content names a source that differs from the
                    // current selection.
                    bool playbackSourceChanged = m_content.VideoMode == VideoMode.Playback && m_content.PlaybackSource != null && m_selectedPlaybackSource != m_content.PlaybackSource;
                    // Reinitializing needs the caller to ask for it, a camera or source change,
                    // and a tile with a non-zero size, because InitializeVideo passes the tile
                    // size to the player.
                    if (initialize && (!sameCamera || playbackSourceChanged) && m_tileState != null &&
                        m_tileState.Size.Height != 0 && m_tileState.Size.Width != 0)
                    {
                        // Camera has changed and we have size needed now to initialize again
                        m_logger.TraceDebug("Applying video mode >> Reinitializing video");

                        m_initializing = true;
                        reinitializing = true;
                        StopVideo();
                        InitializeVideo();
                    }

                    // Each live sequence step may carry its own auxiliary and preset or pattern
                    // commands. The previous step's commands are stopped first.
                    if (m_content.IsPartOfALiveSequence)
                    {
                        m_logger.TraceDebug("Applying video mode >> Is part of a live sequence");
                        StopPTZCommands();
                        m_ptzSequenceChild = null;
                        ISequenceChild seqChild = m_content.SequenceData as ISequenceChild;
                        if (seqChild != null)
                        {
                            m_ptzSequenceChild = seqChild;
                        }
                    }

                    // If we don't syncronize video or if we are synchronizing a camera that is already synchronized, update everything
                    if (!initialize || !m_content.SynchronizeVideo || m_videoViewer.VideoSynchronizedCount == 0)
                    {
                        if (m_content.VideoMode == VideoMode.Live)
                        {
                            ApplyLiveMode();
                        }
                        else
                        {
                            ApplyPlaybackMode();
                        }
                    }

                    // If the camera is synchronized, set the same state or mode that player is already running
                    else if (sameCamera)
                    {
                        UpdateContent();
                    }

                    // Apply the viewer window
                    if (!reinitializing)
                    {
                        SetViewWindowFromContent(false);
                    }

                    StartPtzCommands();
                }

                UpdateRunningState();
                UpdateRecordingState();
                UpdatePtzLockState();
            }
        }

        /// <summary>
        /// Contents that are still being prepared count as prepared, so they wait for their buffer
        /// rather than starting a new stream.
        /// </summary>
        private bool IsCurrentContentPrepared()
        {
            return m_preparedContents.Contains(m_content) ||
                   m_preparingContents.Contains(m_content);
        }

        private bool IsVideoSynchronized(IVideoContent content)
        {
            return IsVideoSynchronized(Extensions.ObjectToList(content));
        }

        /// <summary>
        /// Synchronized only inside a monitor page whose displayed layout synchronizes video, when
        /// the tile data is not alarm or event content, the content is not in a live sequence
        /// (unless the layout is unpacked), and it is not in a sequential playback. Each non-null
        /// content overwrites the result, so the last one decides. Without a monitor or layout the
        /// result is false.
        /// </summary>
        private bool IsVideoSynchronized(IList<IVideoContent> contents)
        {
            bool res = false;

            if (DataContext is IMonitorContext context && context.Monitor != null)
            {
                if (context.Monitor.ActivePage is ITileLayoutHost tileLayoutHost && tileLayoutHost.DisplayedLayout is TileLayout tileLayout)
                {
                    foreach (var content in contents)
                    {
                        if (content != null)
                        {
                            res = tileLayout.SynchronizeVideo && !(Data is IAlarmContent) && !(Data is IEventContent)
                                  && (!content.IsPartOfALiveSequence || tileLayout.IsUnpacked) && !content.IsPartOfASequentialPlayback;
                        }
                    }
                }
            }
            else
            {
                m_logger.TraceInformation("Trying to determine if video is synchronized");
            }

            return res;
        }

        /// <summary>
        /// Always clears the encoder-command menu. It refills it only for a loaded camera that
        /// lists commands and when the user has the UseSpecificCommands privilege. The click
        /// handler reads the camera at click time, so it uses whichever camera is loaded then.
        /// </summary>
        private void BuildEncoderCommandsMenu()
        {
            m_logger.TraceDebug("Building encoder commands menu");
            m_miEncoderCommandsCategory.Items.Clear();
            if (m_boCamera != null && m_boCamera.SupportedEncoderCommands != null && Workspace.Privileges.HasPrivilege(m_boCamera.EntityGuid, Privilege.UseSpecificCommands))
            {
                foreach (IEncoderCommandInfo eci in m_boCamera.SupportedEncoderCommands)
                {
                    EncoderCommandMenuItem encoderCommandMenuItem = new EncoderCommandMenuItem(eci);
                    encoderCommandMenuItem.Click += [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")] (object sender, RoutedEventArgs e) =>
                    {
                        var encoderCommandMenuItem2 = e.Source as EncoderCommandMenuItem;
                        if (encoderCommandMenuItem2 != null && m_boCamera != null)
                        {
                            m_boCamera.LaunchEncoderCommand(encoderCommandMenuItem2.CommandIdentifier);
                        }
                    };

                    m_miEncoderCommandsCategory.Items.Add(encoderCommandMenuItem);
                }
            }
        }

        /// <summary>
        /// Hides and clears the overlay menu, refills it for the file or the camera, and shows it
        /// only when it ended up with items.
        /// </summary>
        private void BuildOverlayMenu()
        {
            m_logger.TraceDebug("Building overlays menu");
            m_miOverlays.Visibility = Visibility.Collapsed;
            m_miOverlays.Items.Clear();

            if (m_content is IVideoFileContent)
            {
                BuildOverlayMenuFile();
            }
            else
            {
                if (Workspace == null || Proxy == null || m_boCamera == null)
                {
                    return;
                }

                BuildOverlayMenuCamera();
            }

            if (m_miOverlays.Items.Count > 0)
            {
				m_miOverlays.Visibility = Visibility.Visible;
            }
        }

		/// <summary>
		/// Needs both the overlay-display and the option-changing privileges on the camera, and the
		/// Video options. One checkable item is made per overlay metadata stream, starting from the
		/// DefaultShowOverlays option, and the same value is recorded in m_overlayStreamState.
		/// Unlike the file variant, no overlay is subscribed here; the starting state takes effect
		/// when UpdateOverlayContent next runs.
		/// </summary>
		private void BuildOverlayMenuCamera()
		{
			m_logger.TraceDebug("Building overlays menu for camera");
			if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.DisplayVideoOverlays, Proxy.CurrentUserGuid, m_boCamera.EntityGuid) ||
                !Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ChangeSecurityDeskOptions, Proxy.CurrentUserGuid, m_boCamera.EntityGuid))
			{
				return;
			}

			var videoOptions = Workspace.Options["Video"];
			if (videoOptions == null)
			{
				return;
			}

			var defaultShowOverlays = (bool)videoOptions["DefaultShowOverlays"];

			var items = m_miOverlays.Items.Cast<MenuItem>().ToList();

			foreach (var metadataInfo in m_boCamera.MetadataStreams)
			{
				if (metadataInfo.MediaType.IsOverlayStream() && !items.Any(x => x.Header.ToString() == metadataInfo.Name))
				{
					var menuOverlay = new MenuItem
					{
						Header = metadataInfo.Name,
						IsCheckable = true,
						Tag = metadataInfo.StreamId,
						IsChecked = defaultShowOverlays
					};

					m_overlayStreamState[metadataInfo.StreamId] = defaultShowOverlays;

					// Checking subscribes the overlay and records it as shown; unchecking below
					// does the reverse. Both read the stream id from the item's Tag.
					menuOverlay.Checked += [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "Required by BA")][SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")] (object sender, RoutedEventArgs e) =>
					{
						if (m_videoViewer != null)
						{
							var stream = (Guid)((MenuItem)sender).Tag;
							m_videoViewer.SubscribeOverlay(stream, metadataInfo.MediaType);
							m_overlayStreamState[stream] = true;
						}
					};

					menuOverlay.Unchecked += [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "Required by BA")][SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")] (object sender, RoutedEventArgs e) =>
					{
						if (m_videoViewer != null)
						{
							var stream = (Guid)((MenuItem)sender).Tag;
							m_videoViewer.UnsubscribeOverlay(stream);
							m_overlayStreamState[stream] = false;
						}
					};

					m_miOverlays.Items.Add(menuOverlay);
				}
			}
		}

		/// <summary>
		/// Used for files only when overlays can be toggled offline. Overlays are shown by default
		/// unless the Video options say otherwise. Each item is keyed by the source's encoder.
		/// Unlike the camera variant, sources shown by default are subscribed immediately.
		/// </summary>
		private void BuildOverlayMenuFile()
		{
			m_logger.TraceDebug("Building overlays menu for file");
			if (Proxy == null || !MediaPlayerStaticConfiguration.Default.CanToggleOverlayOffline)
			{
				return;
			}

			var videoFileContent = m_content as IVideoFileContent;
			if (videoFileContent == null)
			{
				return;
			}

			IVideoFile file = videoFileContent.VideoFile;
			if (file == null)
			{
				return;
			}

			var defaultShowOverlays = true;

			if (Workspace != null)
			{
				var videoOptions = Workspace.Options["Video"];
				if (videoOptions != null)
				{
					defaultShowOverlays = (bool)videoOptions["DefaultShowOverlays"];
				}
			}

			var items = m_miOverlays.Items.Cast<MenuItem>().ToList();
			foreach (var source in file.UniqueSources.Where(x => x.MediaType.IsOverlayStream()))
			{
				// If the video file entry points to a particular collection, then we'll grab only that collection's overlay
				if (videoFileContent.Collection != Guid.Empty && source.Collection != videoFileContent.Collection)
				{
					continue;
				}

				if (!items.Any(x => x.Header.ToString() == source.EncoderName))
				{
					var menuOverlay = new MenuItem
					{
						Header = source.EncoderName,
						IsCheckable = true,
						Tag = source.Encoder,
						IsChecked = defaultShowOverlays
					};
					m_overlayStreamState[source.Encoder] = defaultShowOverlays;
					if (defaultShowOverlays)
					{
						m_videoViewer.SubscribeOverlay(source.Encoder, source.MediaType);
					}

					menuOverlay.Checked += [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "Required by BA")][SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")] (object sender, RoutedEventArgs e) =>
					{
						if (m_videoViewer != null)
						{
							var stream = (Guid)((MenuItem)sender).Tag;
							m_videoViewer.SubscribeOverlay(stream, source.MediaType);
							m_overlayStreamState[stream] = true;
						}
					};

					menuOverlay.Unchecked += [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "Required by BA")][SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1", Justification = "Required by BA")] (object sender, RoutedEventArgs e) =>
					{
						if (m_videoViewer != null)
						{
							var stream = (Guid)((MenuItem)sender).Tag;
							m_videoViewer.UnsubscribeOverlay(stream);
							m_overlayStreamState[stream] = false;
						}
					};

					m_miOverlays.Items.Add(menuOverlay);
				}
			}
		}

        /// <summary>
        /// Builds a horizontal header with the entity's 16x16 icon and its name, spaced 4 pixels
        /// apart.
        /// </summary>
        private object BuildPlaybackSourceMenuItemHeader(IBOEntity source)
        {
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;

            Image image = new Image();
            image.Height = 16;
            image.Width = 16;
            image.VerticalAlignment = VerticalAlignment.Center;
            image.Source = EntityImage.GetSmallImage(Proxy, source.EntityGuid);

            TextBlock textBlock = new TextBlock();
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Margin = new Thickness(4, 0, 0, 0);
            textBlock.Text = source.Name;

            stackPanel.Children.Add(image);
            stackPanel.Children.Add(textBlock);

            return stackPanel;
        }

        /// <summary>
        /// Only the concrete VideoContent type builds auxiliary recording items. The content fills
        /// the given menu and returns the menu to use, which replaces the field, and each item gets
        /// the toggle-recording click handler.
        /// </summary>
        private void BuildAuxiliaryRecordingMenuItems()
        {
	        if (m_content is Lantedor.Synergis.Tiles.Contents.VideoContent videoContent)
	        {
		        m_miAuxiliaryRecording.Items.Clear();
		        m_miAuxiliaryRecording = videoContent.BuildAuxiliaryRecordingMenuItemsFromContent(m_miAuxiliaryRecording);

		        foreach (AuxiliaryRecordingMenuItem item in m_miAuxiliaryRecording.Items)
		        {
			        item.Click += OnMenuItemAuxiliaryRecordingClick;
		        }

		        if (m_boCamera != null)
		        {
			        m_content.CanAccessAdvancedArchiving = CheckAdvancedRecordingPossible(m_boCamera);
		        }
	        }
        }

        /// <summary>
        /// Ensures the items exist, then enables stream-usage selection only in live mode, for a
        /// non-plugin camera, with the OverrideVideoQuality privilege. In that case it also
        /// refreshes the check marks.
        /// </summary>
        private void BuildStreamUsageMenuItems()
        {
            m_logger.TraceDebug("Building stream usage menu");
            EnsureStreamUsageMenuItems();

            if (m_content != null && m_content.VideoMode == VideoMode.Live
								  && !m_content.IsPluginCamera
                                  && Workspace.Privileges.HasPrivilege(m_content.Camera, Privilege.OverrideVideoQuality))
            {
                UpdateStreamUsageItems();
                AllowStreamUsage = true;
            }
            else
            {
                AllowStreamUsage = false;
            }
        }

        /// <summary>
        /// Creates one item per StreamUsage value, only once. The same items are reused for every
        /// later content.
        /// </summary>
        private void EnsureStreamUsageMenuItems()
        {
            if (m_streamUsageItems == null)
            {
                m_logger.TraceDebug("Create stream usage menu");
                // Create menu items
                Array enumValues = Enum.GetValues(typeof(StreamUsage));
                m_streamUsageItems = new List<StreamUsageMenuItem>(enumValues.Length);

                foreach (object value in enumValues)
                {
                    StreamUsageMenuItem menuItem = new StreamUsageMenuItem((StreamUsage)value);
                    menuItem.Click += OnMenuItemStreamUsageClick;

                    m_miStreamUsage.Items.Add(menuItem);
                    m_streamUsageItems.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Chooses the playback window, where each later case overrides the earlier one. Not logged
        /// on: the last 30 minutes, starting at its beginning. Logged on: 4 min 30 s before now to
        /// 30 s after, positioned at now. A consistent existing range on the content wins over
        /// both. For example, logged on at 12:00 gives 11:55:30 to 12:00:30.
        /// </summary>
        private void GetPlaybackRange(out DateTime dtStart, out DateTime dtStop, out DateTime dtCurrent)
        {
            // Case not logged on
            dtStop = DateTime.UtcNow;
            dtStart = dtStop - new TimeSpan(0, 30, 0);
            dtCurrent = dtStart;

            // Case logged on
            if (Proxy != null && Proxy.EntityManager.CurrentUser != null)
            {
                var currentTime = DateTime.UtcNow;
                dtStart = currentTime - new TimeSpan(0, 4, 30);
                dtStop = currentTime + new TimeSpan(0, 0, 30);
                dtCurrent = currentTime;
            }

            // Case there is an existing range
            if (m_content != null && m_content.BeginTime != default && m_content.EndTime != default
	            && m_content.VideoTime >= m_content.BeginTime && m_content.VideoTime <= m_content.EndTime
	            && m_content.EndTime > m_content.BeginTime)
            {
                dtStart = m_content.BeginTime;
                dtStop = m_content.EndTime;
                dtCurrent = m_content.VideoTime;
            }
        }

        /// <summary>
        /// The "[canvas]" path segment indexes the monitor context by key. The context receives the
        /// canvas's selected tile state and this tile's content, and this control receives the
        /// canvas's IsApplyingLayout.
        /// </summary>
        private void InitializeBindings()
        {
            m_logger.TraceDebug("Initialize bindings");

            Binding binding = new Binding
            {
                Source = this,
                Path = new PropertyPath("DataContext.[canvas].DisplayedLayout.SelectedState"),
                Mode = BindingMode.OneWay
            };
            BindingOperations.SetBinding(VideoViewerContext, TileVideoViewerContext.SelectedStateProperty, binding);
            BindingOperations.GetBindingExpression(VideoViewerContext, TileVideoViewerContext.SelectedStateProperty);

            binding = new Binding
            {
                Source = this,
                Path = new PropertyPath("VideoContent"),
                Mode = BindingMode.OneWay
            };
            BindingOperations.SetBinding(VideoViewerContext, TileVideoViewerContext.VideoContentProperty, binding);
            BindingOperations.GetBindingExpression(VideoViewerContext, TileVideoViewerContext.VideoContentProperty);

            binding = new Binding
            {
                Source = this,
                Path = new PropertyPath("DataContext.[canvas].IsApplyingLayout"),
                Mode = BindingMode.OneWay
            };
            SetBinding(IsApplyingLayoutProperty, binding);
        }

        /// <summary>
        /// The context menu starts empty; only the category menu is exposed through
        /// ContextMenuItems.
        /// </summary>
        private void InitializeButtons()
        {
	        m_logger.TraceDebug("Initialize buttons");
            m_cmsContextMenu.Items.Clear();
            InsertContextMenuItem(m_menuCategory);
        }

        /// <summary>
        /// Resets the content's begin, end and video time from GetPlaybackRange, speed 1 and the
        /// player's state. Live content is positioned at the current UTC time.
        /// m_internalContentUpdate keeps these writes from being sent back to the player.
        /// </summary>
        private void InitializeContent()
        {
            m_logger.TraceDebug("Initialize context");
            GetPlaybackRange(out DateTime dtStart, out DateTime dtStop, out DateTime dtCurrent);
            m_internalContentUpdate = true;
            m_content.BeginTime = dtStart;
            m_content.EndTime = dtStop;
            m_content.VideoTime = (m_content.VideoMode == VideoMode.Live) ? DateTime.UtcNow : dtCurrent;

            m_content.PlaybackSpeed = 1;
            m_content.State = m_videoViewer.State;
            m_internalContentUpdate = false;
        }

        /// <summary>
        /// Does nothing while logged off. The archive selection is reset to "Any" unless the
        /// content carries a playback source from an earlier choice, the StretchVideoToTile option
        /// is read, and the player is initialized with the tile size. m_tileState must be non-null;
        /// ApplyVideoMode checks this before calling.
        /// </summary>
        private void InitializeVideo()
        {
            if (Proxy == null || !Proxy.IsLoggedOn)
            {
	            m_logger.TraceDebug("Don't initialize video because proxy is logged off.");
	            return;
            }

            m_logger.TraceDebug("Initialize video");
            bool hasAudio = m_content is IAudioContent && m_content.CanUseAudio;

            // Reset the current archive source
            m_selectedPlaybackSource = new AnyArchiveSource();

            bool stretchVideoToTile = false;
            var videoOptions = Workspace.Options["Video"];
            if (videoOptions != null)
            {
                stretchVideoToTile = (bool)videoOptions["StretchVideoToTile"];
            }

            // If the display video menu was used for playback
            if (m_content.PlaybackSource != null)
            {
                m_selectedPlaybackSource = (ArchiveSource)m_content.PlaybackSource;
            }

            m_videoViewer.InitializeVideo(m_boCamera, m_content.StreamUsage, hasAudio, !m_content.IsPartOfALiveSequence, m_selectedPlaybackSource.PlaybackSources, stretchVideoToTile, m_tileState.Size, m_content);
            Workspace.Services.Get<IQualityCalibrationService>()?.NotifyComponentAvailabilityChange(m_videoViewer.DegradablePlayer, true);
            RegisterCamera(m_videoViewer.Camera);
        }

        /// <summary>
        /// Only controls are added. Their DataContext becomes VideoViewerContext, so menu bindings
        /// can reach the selected state and the content.
        /// </summary>
        private void InsertContextMenuItem(object item)
        {
        	if (item is Control control)
            {
                m_logger.TraceDebug("Inserting context menu item {0}", control.Name);
                control.DataContext = VideoViewerContext;
                m_menuItems.Add(control);
            }
        }

        /// <summary>
        /// Registration and unregistration with the video service are skipped when the service is
        /// not registered.
        /// </summary>
        private void RegisterCamera(Guid camera)
        {
	        m_logger.TraceDebug("Registering camera {0}", camera);
            Workspace.Services.Get<IVideoService>()?.RegisterCamera(camera);
        }

        /// <summary>
        /// Widens the range by its own length on each side before passing it to the player, so the
        /// player's timeline spans three times the requested range. For example, 10:00 to 10:10
        /// becomes 09:50 to 10:20. UpdateContentTimelineRange takes back the middle third.
        /// </summary>
        private void SetTimelineRange(DateTime begin, DateTime end)
        {
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug("Set timeline range from {0} to {1}", begin.ToLogTime(), end.ToLogTime());
            }

            // Skips content that cannot play back, unset or reversed ranges, and an end at
            // DateTime.MaxValue, where adding the length would overflow.
            if (m_content == null || !m_content.IsPlaybackAvailable || begin == default || end == default || begin >= end || end == DateTime.MaxValue)
            {
                return;
            }

            var temp = end - begin;
            DateTime dtAddTemp = end + temp;
            DateTime dtRemoveTemp = begin - temp;

            m_videoViewer.SetTimelineRange(dtRemoveTemp, dtAddTemp);
        }

        /// <summary>
        /// Sends the current sequence step's commands: first auxiliary on or off with its number,
        /// then a preset or pattern with its number. A started pattern is remembered so that
        /// StopPTZCommands can end it.
        /// </summary>
        private void StartPtzCommands()
        {
	        m_logger.TraceDebug("Starting PTZ commands");
            if (m_ptzSequenceChild == null)
            {
                return;
            }

            switch (m_ptzSequenceChild.Auxiliary)
            {
                case AuxiliaryCommand.On:
                    m_videoViewer.ControlPTZ(VideoPTZCommand.SequenceAuxiliaryOn, m_ptzSequenceChild.AuxiliaryNumber, 0);
                    break;

                case AuxiliaryCommand.Off:
                    m_videoViewer.ControlPTZ(VideoPTZCommand.SequenceAuxiliaryOff, m_ptzSequenceChild.AuxiliaryNumber, 0);
                    break;
            }

            switch (m_ptzSequenceChild.Command)
            {
                case PatternPresetCommand.Preset:
                    m_videoViewer.ControlPTZ(VideoPTZCommand.SequencePreset, m_ptzSequenceChild.CommandNumber, 0);
                    break;

                case PatternPresetCommand.Pattern:
                    m_videoViewer.ControlPTZ(VideoPTZCommand.SequencePattern, m_ptzSequenceChild.CommandNumber, 0);
                    m_patternStarted = true;
                    break;
            }
        }

        /// <summary>
        /// Starts recording only when the content allows manual recording and a camera is loaded.
        /// </summary>
        private void StartRecording()
        {
            m_logger.TraceDebug("Starting recording for camera {0}, {1}.", m_boCamera == null ? "null" : m_boCamera.Name, CanRecord ? "can record" : "cannot record");
            if (CanRecord && m_boCamera != null)
            {
                m_boCamera.StartRecording();
            }
        }

        /// <summary>
        /// A running sequence pattern is stopped by sending a digital move followed by a center,
        /// and the flag is then cleared.
        /// </summary>
        private void StopPTZCommands()
        {
	        m_logger.TraceDebug("Stopping PTZ commands, {0}", m_patternStarted ? "pattern started" : "pattern NOT started");

			if (m_patternStarted)
            {
                m_videoViewer.ControlPTZ(VideoPTZCommand.DigitalPTZMove, 1, 1);
                m_videoViewer.ControlPTZ(VideoPTZCommand.DigitalPTZCenter, 0, 0);
                m_patternStarted = false;
            }
        }

        private void StopRecording()
        {
	        m_logger.TraceDebug("Stopping recording for camera {0}", m_boCamera == null ? "null" : m_boCamera.Name);
            m_boCamera?.StopRecording();
        }

        /// <summary>
        /// Stops the PTZ commands that were user started (like pan-tilt or zoom). Other commands done with sequencing are left untouched.
        /// </summary>
        private void StopStartedPtz()
        {
            m_logger.TraceDebug("Stopping started PTZ");
            if (m_isPanTiltStarted)
            {
                m_videoViewer.ControlPTZ(VideoPTZCommand.DigitalPTZCenter, 0, 0);
                m_isPanTiltStarted = false;
            }

            if (m_isZoomStarted)
            {
                m_videoViewer.ControlPTZ(VideoPTZCommand.StopZoom, 0, 0);
                m_isZoomStarted = false;
            }
        }

        /// <summary>
        /// Ends sequence PTZ commands, unregisters the player's camera, tells the calibration
        /// service that the player is unavailable, and stops it.
        /// </summary>
        private void StopVideo()
        {
	        m_logger.TraceDebug("Stopping video");
            StopPTZCommands();
            m_ptzSequenceChild = null;

            UnregisterCamera(m_videoViewer.Camera);
            Workspace.Services.Get<IQualityCalibrationService>()?.NotifyComponentAvailabilityChange(m_videoViewer.DegradablePlayer, false);
            m_videoViewer.Stop();
        }

        /// <summary>
        /// Attaches every content handler, plus the audio handlers for audio content.
        /// UnsubscribeContent must detach the same set.
        /// </summary>
        private void SubscribeContent(IVideoContent content)
        {
            m_logger.TraceDebug(new TraceEntry("Subscribing content...").SetDetailedMessage("{0}", content));
            if (content != null)
            {
                content.IsLoopingChanged += OnVideoContent_IsLoopingChanged;
                content.PlaybackSpeedChanged += OnVideoContent_PlaybackSpeedChanged;
                content.SelectionChanged += OnVideoContent_SelectionChanged;
                content.VideoModeChanged += OnVideoContent_VideoModeChanged;
                content.StreamUsageChanged += OnVideoContent_StreamUsageChanged;
                content.ViewWindowChanged += OnVideoContent_ViewWindowChanged;
                content.TimelineRangeChanged += OnVideoContent_TimelineRangeChanged;
                content.PTZCommand += OnVideoContent_PTZCommand;
                content.SynchronizeVideoChanged += OnVideoContent_SynchronizeVideoChanged;

                if (content is IAudioContent audioContent)
                {
                    audioContent.IsListeningChanged += OnAudioContent_IsListeningChanged;
                    audioContent.IsTalkingChanged += OnAudioContent_IsTalkingChanged;
                }
            }
        }

        /// <summary>
        /// Called from Initialize; UnsubscribeProxy, called from Dispose, detaches the same four
        /// handlers.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                m_logger.TraceDebug("Subscribing to proxy");
                Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
                Proxy.EntityManager.EntityAdded += OnEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
                Proxy.LoggingOff += OnProxyLoggingOff;
            }
            else
            {
                m_logger.TraceInformation("Trying to subscribe to null proxy");
            }
        }

        /// <summary>
        /// Every player event handled by this tile. UnsubscribeVideoViewer mirrors this list, so an
        /// event added here must also be removed there.
        /// </summary>
        private void SubscribeVideoViewer()
        {
	        m_logger.TraceDebug("Subscribing to video viewer");
            m_videoViewer.InitializeVideoCompleted += OnVideoViewerInitializeVideoCompleted;
            m_videoViewer.InitializeVideoFileCompleted += OnVideoViewerInitializeVideoFileCompleted;
            m_videoViewer.CurrentTimeUpdated += OnVideoViewerCurrentTimeUpdated;
            m_videoViewer.FrameReceived += OnFrameReceived;
            m_videoViewer.PlaybackSequenceListRetrieved += OnVideoViewerPlaybackSequenceListRetrieved;
            m_videoViewer.StateChanged += OnVideoViewerStateChanged;
            m_videoViewer.LivePlaybackModeToggled += OnVideoViewerLivePlaybackModeToggled;
            m_videoViewer.PlaySpeedChanged += OnVideoViewerPlaySpeedChanged;
            m_videoViewer.PlaybackBufferReady += OnVideoViewerPlaybackBufferReady;
            m_videoViewer.LoopingChanged += OnVideoViewerLoopingChanged;
            m_videoViewer.TimelineRangeChanged += OnVideoViewerTimelineRangeChanged;
            m_videoViewer.InternalPreparedVideoIsRendering += OnInternalPreparedVideoIsRendering;
            m_videoViewer.BlockCameraUpdated += OnVideoViewerBlockCameraUpdated;
            m_videoViewer.LensDiscovered += OnVideoViewerLensDiscovered;
            m_videoViewer.DewarpedZoneChanged += OnVideoViewerDewarpedZoneChanged;
            m_videoViewer.DewarpableZoneChanged += OnVideoViewerDewarpableZoneChanged;
            m_videoViewer.DewarpedPositionChanged += OnVideoViewerDewarpedPositionChanged;
            m_videoViewer.HwndChanged += OnVideoViewerHwndChanged;
            m_videoViewer.PlaybackSourceAvailabilityChanged += OnVideoViewerPlaybackSourceAvailabilityChanged;
            m_videoViewer.SpecificRangeEndReached += OnVideoViewerSpecificRangeEndReached;
            m_videoViewer.PreparedVideosCleared += OnVideoViewerPreparedVideosCleared;
            m_videoViewer.AvailableOverlayStreamChange += OnVideoViewerAvailableOverlayStreamChanged;
            m_videoViewer.VideoDimensionRefreshed += OnVideoViewerVideoDimensionRefreshed;
        }

        /// <summary>
        /// Runs after a prepared video or file switch, so audio and sequence PTZ commands follow
        /// the new content.
        /// </summary>
        private void SwitchToNextVideoCallback()
        {
	        m_logger.TraceDebug("Switching to next video callback");
            UpdateAudioInputOutputAvailability();
            UpdateAudioInputOutputEnable();
            StartPtzCommands();
        }

        private void UnregisterCamera(Guid camera)
        {
	        m_logger.TraceDebug("Unregistering camera {0}", camera);
            Workspace.Services.Get<IVideoService>()?.UnregisterCamera(camera);
        }

        private void UnsubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                m_logger.TraceDebug("Unsubscribing from content");
                content.IsLoopingChanged -= OnVideoContent_IsLoopingChanged;
                content.PlaybackSpeedChanged -= OnVideoContent_PlaybackSpeedChanged;
                content.SelectionChanged -= OnVideoContent_SelectionChanged;
                content.VideoModeChanged -= OnVideoContent_VideoModeChanged;
                content.StreamUsageChanged -= OnVideoContent_StreamUsageChanged;
                content.ViewWindowChanged -= OnVideoContent_ViewWindowChanged;
                content.TimelineRangeChanged -= OnVideoContent_TimelineRangeChanged;
                content.PTZCommand -= OnVideoContent_PTZCommand;
                content.SynchronizeVideoChanged -= OnVideoContent_SynchronizeVideoChanged;
                if (content is IAudioContent audioContent)
                {
	                audioContent.IsListeningChanged -= OnAudioContent_IsListeningChanged;
	                audioContent.IsTalkingChanged -= OnAudioContent_IsTalkingChanged;
                }
            }
            else
            {
                m_logger.TraceInformation("Trying to unsubscribe from content, but is null");
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                m_logger.TraceDebug("Unsubscribing from proxy");
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                Proxy.EntityManager.EntityAdded -= OnEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
                Proxy.LoggingOff -= OnProxyLoggingOff;
            }
            else
            {
                m_logger.TraceInformation("Trying to unsubscribe from proxy, but is null");
            }
        }

        private void UnsubscribeVideoViewer()
        {
	        m_logger.TraceDebug("Unsubscribing video viewer");
            m_videoViewer.InitializeVideoCompleted -= OnVideoViewerInitializeVideoCompleted;
            m_videoViewer.InitializeVideoFileCompleted -= OnVideoViewerInitializeVideoFileCompleted;
            m_videoViewer.CurrentTimeUpdated -= OnVideoViewerCurrentTimeUpdated;
            m_videoViewer.FrameReceived -= OnFrameReceived;
            m_videoViewer.PlaybackSequenceListRetrieved -= OnVideoViewerPlaybackSequenceListRetrieved;
            m_videoViewer.StateChanged -= OnVideoViewerStateChanged;
            m_videoViewer.LivePlaybackModeToggled -= OnVideoViewerLivePlaybackModeToggled;
            m_videoViewer.PlaySpeedChanged -= OnVideoViewerPlaySpeedChanged;
            m_videoViewer.PlaybackBufferReady -= OnVideoViewerPlaybackBufferReady;
            m_videoViewer.LoopingChanged -= OnVideoViewerLoopingChanged;
            m_videoViewer.TimelineRangeChanged -= OnVideoViewerTimelineRangeChanged;
            m_videoViewer.InternalPreparedVideoIsRendering -= OnInternalPreparedVideoIsRendering;
            m_videoViewer.BlockCameraUpdated -= OnVideoViewerBlockCameraUpdated;
            m_videoViewer.LensDiscovered -= OnVideoViewerLensDiscovered;
            m_videoViewer.DewarpedZoneChanged -= OnVideoViewerDewarpedZoneChanged;
            m_videoViewer.DewarpableZoneChanged -= OnVideoViewerDewarpableZoneChanged;
            m_videoViewer.DewarpedPositionChanged -= OnVideoViewerDewarpedPositionChanged;
            m_videoViewer.HwndChanged -= OnVideoViewerHwndChanged;
            m_videoViewer.PlaybackSourceAvailabilityChanged -= OnVideoViewerPlaybackSourceAvailabilityChanged;
            m_videoViewer.SpecificRangeEndReached -= OnVideoViewerSpecificRangeEndReached;
            m_videoViewer.PreparedVideosCleared -= OnVideoViewerPreparedVideosCleared;
            m_videoViewer.AvailableOverlayStreamChange -= OnVideoViewerAvailableOverlayStreamChanged;
            m_videoViewer.VideoDimensionRefreshed -= OnVideoViewerVideoDimensionRefreshed;
        }

        /// <summary>
        /// Computes whether the user can talk and listen. Both need player support and content
        /// audio. In live mode they also need the camera's outgoing or incoming audio stream, and
        /// listening is never allowed inside a live sequence. Player reception is updated to match.
        /// </summary>
        private void UpdateAudioInputOutputAvailability()
        {
	        var audioContent = m_content as IAudioContent;
	        m_logger.TraceDebug("Updating audio input/output availability on this unit{0}", audioContent == null ? ", audio content is null" : "");
            if (audioContent != null)
            {
                bool canTalk = m_videoViewer.IsAudioTransmissionSupported && m_content.CanUseAudio;
                bool canListen = m_videoViewer.IsAudioReceptionSupported && m_content.CanUseAudio;

                var ce = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);

                if (m_content.VideoMode == VideoMode.Live && ce != null)
                {
                    canTalk &= ce.AudioStreamOut != Guid.Empty;
                    canListen &= ce.AudioStreamIn != Guid.Empty;
                }

                canListen &= !m_content.IsPartOfALiveSequence;

                audioContent.CanTalk = !canTalk;
                audioContent.CanTalk = canTalk;
                audioContent.CanListen = canListen;
                m_videoViewer.IsAudioReceptionEnabled = audioContent.IsListening && !m_content.IsPartOfALiveSequence;

                m_logger.TraceDebug("Updating audio input/output availability on this unit >> {0} {1}", canListen ? "can listen" : "cannot listen", canTalk ? "can talk" : "cannot talk");
            }
        }

        /// <summary>
        /// Reception is enabled when audio is usable, the user is listening and the content is not
        /// in a live sequence. Transmission is enabled only in live mode while talking.
        /// </summary>
        private void UpdateAudioInputOutputEnable()
        {
            var audioContent = m_content as IAudioContent;
            bool canUseAudio = audioContent != null && m_content.CanUseAudio;
            m_logger.TraceDebug("Updating audio input/output enabled to {0}", canUseAudio);
            m_videoViewer.IsAudioReceptionEnabled = canUseAudio && audioContent.IsListening && !m_content.IsPartOfALiveSequence;
            m_videoViewer.IsAudioTransmissionEnabled = canUseAudio && audioContent.IsTalking && m_content.VideoMode == VideoMode.Live;
        }

        /// <summary>
        /// Copies every player state into the content; used when a synchronized tile joins a player
        /// that is already running.
        /// </summary>
        private void UpdateContent()
        {
            m_logger.TraceDebug("Updating content");
            UpdateContentVideoMode();
            UpdateContentVideoState();
            UpdateContentTimelineRange();
            UpdateContentPlaybackSpeed();
            UpdateContentLooping();
            UpdateContentSequenceList();
        }

        /// <summary>
        /// Copies the player's loop flag and range into the content. m_internalContentUpdate keeps
        /// OnVideoContent_IsLoopingChanged from removing the loop in response.
        /// </summary>
        private void UpdateContentLooping()
        {
            if (m_content != null)
            {
                m_logger.TraceDebug("Updating content is looping to {0}", m_videoViewer.IsLooping);
                m_internalContentUpdate = true;
                m_content.IsLooping = m_videoViewer.IsLooping;
                if (m_content.IsLooping)
                {
                    m_videoViewer.GetLoopRange(out DateTime dtLoopBegin, out DateTime dtLoopEnd);
                    m_content.SetLooping(dtLoopBegin, dtLoopEnd);
                }

                m_internalContentUpdate = false;
            }
            else
            {
                m_logger.TraceInformation("Trying to update content is looping, but content is null");
            }
        }

        /// <summary>
        /// The guard flag keeps OnVideoContent_PlaybackSpeedChanged from sending the speed back to
        /// the player.
        /// </summary>
        private void UpdateContentPlaybackSpeed()
        {
            if (m_content != null)
            {
                m_logger.TraceDebug("Updating content play speed to {0}", m_videoViewer.PlaySpeed);
                m_internalContentUpdate = true;
                m_content.PlaybackSpeed = m_videoViewer.PlaySpeed;
                m_internalContentUpdate = false;
            }
            else
            {
                m_logger.TraceInformation("Trying to update content playback speed, but content is null");
            }
        }

        /// <summary>
        /// Reverses SetTimelineRange by keeping the middle third of the player's timeline. For
        /// example, 09:50 to 10:20 (30 minutes) gives the content 10:00 to 10:10. The notification
        /// is raised while the guard flag is set, so OnVideoContent_TimelineRangeChanged ignores
        /// it.
        /// </summary>
        private void UpdateContentTimelineRange()
        {
            if (m_content != null && m_videoViewer.TimelineRange != null && m_videoViewer.TimelineRange.StartTime != default && m_videoViewer.TimelineRange.EndTime != default)
            {
                TimeSpan duration = m_videoViewer.TimelineRange.EndTime - m_videoViewer.TimelineRange.StartTime;
                DateTime dateTimeBegin = m_videoViewer.TimelineRange.StartTime + TimeSpan.FromTicks(duration.Ticks / 3);
                DateTime dateTimeEnd = m_videoViewer.TimelineRange.EndTime - TimeSpan.FromTicks(duration.Ticks / 3);

                if (m_logger.IsDebugEnabled)
                {
                    m_logger.TraceDebug("Updating content timeline range from {0} to {1}", dateTimeBegin.ToLogTime(), dateTimeEnd.ToLogTime());
                }

                m_internalContentUpdate = true;
                m_content.BeginTime = dateTimeBegin;
                m_content.EndTime = dateTimeEnd;
                m_content.NotifyTimelineRangeChanged();
                m_internalContentUpdate = false;
            }
            else
            {
                m_logger.TraceInformation("Trying to update content timeline range, but not initialized");
            }
        }

        /// <summary>
        /// A missing player list becomes an empty list, so the content never holds null.
        /// </summary>
        private void UpdateContentSequenceList()
        {
            if (m_content != null)
            {
	            m_logger.TraceDebug("Updating content sequence list with {0} playback sequences", m_videoViewer.PlaybackSequenceList != null ? m_videoViewer.PlaybackSequenceList.Count : 0);
	            List<IDateTimeRange> sequenceList = m_videoViewer.PlaybackSequenceList;
	            m_content.PlaybackSequenceList = sequenceList ?? new List<IDateTimeRange>();
            }
            else
            {
                m_logger.TraceInformation("Trying to update content sequence list, but content is null");
            }
        }

        private void UpdateContentVideoState()
        {
	        if (m_content != null)
	        {
		        m_logger.TraceDebug("Updating content video state to {0}", m_videoViewer.State);
		        m_content.State = m_videoViewer.State;
	        }
	        else
	        {
		        m_logger.TraceInformation("Trying to update content video state, but content is null");
	        }
        }

        /// <summary>
        /// A null IsPlayingLive means the player has not started, and the content's mode is left
        /// unchanged.
        /// </summary>
        private void UpdateContentVideoMode()
        {
            if (m_content != null)
            {
	            if (m_videoViewer.IsPlayingLive.HasValue)
                {
                    m_logger.TraceDebug("Updating content video mode to {0}", m_videoViewer.IsPlayingLive.Value ? VideoMode.Live : VideoMode.Playback);
                    m_internalContentUpdate = true;
                    m_content.VideoMode = m_videoViewer.IsPlayingLive.Value ? VideoMode.Live : VideoMode.Playback;
                    m_internalContentUpdate = false;
                    return;
                }
            }

            m_logger.TraceDebug("Trying to update content video mode, but is not initialized");
        }

        /// <summary>
        /// Any lock state other than Unlocked counts as locked; the lock owner and its application
        /// are copied too.
        /// </summary>
        private void UpdatePtzLockState()
        {
            if (m_content != null && m_boCamera != null)
            {
	            m_logger.TraceDebug("Updating PTZ lock state to {0}", m_boCamera.LockState);
	            m_content.IsPtzLocked = m_boCamera.LockState != PtzLockState.Unlocked;
	            m_content.PtzLockOwner = m_boCamera.LockingUserId;
	            m_content.PtzLockOwnerApp = m_boCamera.LockingUserAppId;
            }
            else
            {
                m_logger.TraceInformation($"Trying to update PTZ lock state, but {(m_content == null ? "content" : "camera")} is null");
            }
        }

        private void UpdateRecordingState()
        {
            if (m_content != null && m_boCamera != null)
            {
	            m_logger.TraceDebug("Updating recording state to {0}", m_boCamera.RecordingState);
				m_content.Recording = m_boCamera.RecordingState;
            }
            else
            {
                m_logger.TraceInformation($"Trying to update recording state, but {(m_content == null ? "content" : "camera")} is null");
            }
        }

        private void UpdateRunningState()
        {
            if (m_content != null)
            {
                m_logger.TraceDebug("Updating running state to {0}", m_boCamera != null && m_boCamera.Running);
                m_content.IsRunning = m_boCamera != null && m_boCamera.Running;
            }
            else
            {
                m_logger.TraceInformation("Trying to update running state, but content is null");
            }
        }

        /// <summary>
        /// The default usage is the camera's federation stream usage for federated or Teleo-owned
        /// cameras. Otherwise it is the DefaultStreamUsage option, or Forwarding when the Video
        /// options are missing. Each item then updates its check mark and default suffix.
        /// </summary>
        private void UpdateStreamUsageItems()
        {
            if (m_content != null)
            {
                m_logger.TraceDebug("Updating stream usage items");
                StreamUsage defaultStreamUsage = StreamUsage.Forwarding;
                var camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);

                if (camera != null && (camera.Owners.HasOwnerOfType(ExternalSystemType.Federation) || camera.Owners.HasOwnerOfType(ExternalSystemType.Teleo)))
                {
                    defaultStreamUsage = camera.FederationStreamUsage;
                }
                else
                {
	                var videoOptions = Workspace.Options["Video"];
	                if (videoOptions != null)
                    {
                        defaultStreamUsage = (StreamUsage)videoOptions["DefaultStreamUsage"];
                    }
                }

                foreach (StreamUsageMenuItem itemPointer in m_streamUsageItems)
                {
                    itemPointer.Update(m_content.StreamUsage, defaultStreamUsage);
                }
            }
            else
            {
                m_logger.TraceInformation("Trying to update stream usage items, but content is null");
            }
        }

        /// <summary>
        /// Connects the player to the monitor's shared video synchronizer the first time one is
        /// found. The player's synchronize flag is forced off while a layout is being applied,
        /// unless the canvas is collapsing; otherwise it follows the content.
        /// </summary>
        private void UpdateViewerSynchronizeVideo()
        {
	        bool isCanvasCollapsing = false;
            if (DataContext is IMonitorContext monitorContext)
            {
                if (monitorContext["canvas"] is ITileCanvasContext canvasContext)
                {
                    isCanvasCollapsing = canvasContext.IsCollapsing;
                }

                if (m_videoViewer.VideoSynchronizer == null && monitorContext.Monitor != null)
                {
	                if (monitorContext.Monitor.SharedComponents[SharedComponents.VideoSynchronizer].FirstOrDefault() is ModuleVideo.Video.VideoSynchronizer videoSynchronizer)
	                {
		                m_videoViewer.VideoSynchronizer = videoSynchronizer;
	                }
                }
            }

            if (IsApplyingLayout && !isCanvasCollapsing)
            {
                m_videoViewer.SynchronizeVideo = false;
            }
            else
            {
                m_videoViewer.SynchronizeVideo = m_content != null && m_content.SynchronizeVideo;
            }
        }

        /// <summary>
        /// Recomputes the content's synchronize flag from the layout and then applies it to the
        /// player.
        /// </summary>
        private void UpdateSynchronization()
        {
            if (m_content == null)
            {
                return;
            }

			m_content.SynchronizeVideo = IsVideoSynchronized(m_content);

            m_logger.TraceDebug("Updating synchronization");
            UpdateViewerSynchronizeVideo();
        }

        private void UpdateVideoViewerPlaybackSpeed()
        {
	        if (m_content == null)
	        {
		        m_logger.TraceInformation("Trying to update video viewer play speed, but content is null");
	        }
	        else
	        {
		        m_logger.TraceDebug("Updating video viewer play speed to {0}", m_content.PlaybackSpeed);
		        m_videoViewer.PlaySpeed = m_content.PlaybackSpeed;
	        }
        }

        /// <summary>
        /// Denies only when the content has a non-empty camera guid, the workspace is connected,
        /// and the user has neither live nor playback video privilege. In that case the
        /// no-privilege message is shown. Either privilege alone is enough, and a disconnected
        /// workspace is never denied here.
        /// </summary>
        private bool VerifyPrivilege()
        {
	        bool isPermited = true;
	        if (m_content != null)
	        {
		        var cameraGuid = m_content.GetValueOrDefault<Guid>("CameraGuid");
		        if (cameraGuid != Guid.Empty && Workspace.IsConnected &&
		            !Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowVideo) &&
		            !Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowPlaybackVideo))
		        {
			        m_logger.TraceInformation("Displaying no privilege message");
			        m_videoViewer.DisplayNoPrivilegeMessage();
			        isPermited = false;
		        }
	        }

	        return isPermited;
        }

        private readonly ILogger m_logger;
        private readonly List<Control> m_menuItems = new List<Control>();
        /// <summary>
        /// ArchiveSource entries for the playback-source menu, one per owner; cleared on each
        /// rebuild.
        /// </summary>
        private readonly List<ArchiveSource> m_playbackSources = new List<ArchiveSource>();
        /// <summary>
        /// The archive source in use; reset to "Any" by InitializeVideo unless the content carries
        /// a source.
        /// </summary>
        private ArchiveSource m_selectedPlaybackSource = new AnyArchiveSource();
        /// <summary>
        /// Contents whose pre-buffered stream has started rendering; moved here from
        /// m_preparingContents.
        /// </summary>
        private readonly List<IVideoContent> m_preparedContents = new List<IVideoContent>();
        /// <summary>
        /// Contents sent to the player for pre-buffering whose rendering has not yet been reported.
        /// </summary>
        private readonly List<IVideoContent> m_preparingContents = new List<IVideoContent>();
        protected IVideoContent m_content;
        /// <summary>
        /// True while this class writes player state into the content, so the content's change
        /// handlers do not send it back to the player.
        /// </summary>
        protected bool m_internalContentUpdate;
        private IBOCamera m_boCamera;
        private bool m_disposed;
        /// <summary>
        /// True from the start of video or file initialization until the player reports completion;
        /// frame and time updates are ignored meanwhile.
        /// </summary>
        private bool m_initializing;
        private bool m_isPanTiltStarted;
        /// <summary>
        /// True only while PrepareContents runs; it keeps PreparedVideosCleared from emptying the
        /// lists being filled.
        /// </summary>
        private bool m_isPreparingVideos;
        private bool m_isZoomStarted;
        /// <summary>
        /// The current tile state; its size decides when video may start, and its selection change
        /// stops user PTZ.
        /// </summary>
        private ITileState m_tileState;
        private bool m_patternStarted;
        /// <summary>
        /// The sequence step whose auxiliary and preset or pattern commands apply to the current
        /// content, or null.
        /// </summary>
        private ISequenceChild m_ptzSequenceChild;
        private List<StreamUsageMenuItem> m_streamUsageItems;
        private UIElement m_videoViewerOverlayControl;
        private bool m_forceInProcess;
        /// <summary>
        /// Set when data changed before any tile state existed; Update replays OnCurrentDataChanged
        /// once a state arrives.
        /// </summary>
        private bool m_retryWithTileState;

        /// <summary>
        /// Whether each overlay stream is shown, keyed by stream id for cameras and by encoder for
        /// files; read by UpdateOverlayContent.
        /// </summary>
        private Dictionary<Guid, bool> m_overlayStreamState;

        /// <summary>
        /// Data context of the context-menu controls; its two properties are filled by the bindings
        /// created in InitializeBindings.
        /// </summary>
        public class TileVideoViewerContext : DependencyObject
        {
            public ITileState SelectedState { get { return (ITileState)GetValue(SelectedStateProperty); } set { SetValue(SelectedStateProperty, value); } }

            public IVideoContent VideoContent { get { return (IVideoContent)GetValue(VideoContentProperty); } set { SetValue(VideoContentProperty, value); } }

            public static readonly DependencyProperty SelectedStateProperty = DependencyProperty.Register("SelectedState", typeof(ITileState), typeof(TileVideoViewerContext), new UIPropertyMetadata(null));
            public static readonly DependencyProperty VideoContentProperty = DependencyProperty.Register("VideoContent", typeof(IVideoContent), typeof(TileVideoViewerContext), new UIPropertyMetadata(null));
        }
    }
}
