/*
 * Implements a tile widget that controls a PTZ camera shown in the current video tile, with
 * direction, zoom, focus and iris buttons, eight preset buttons, a speed slider and aux, pattern
 * and preset selectors. When the tile's content changes, the widget subscribes to that content's
 * events and rebuilds its state. In live mode it loads the camera entity, rebuilds the aux,
 * pattern and preset lists from the camera's PTZ capabilities, and sets the support flags from
 * privileges and supported commands. It then restores the selections stored on the content.
 * Holding a preset button for two seconds requests an edit of that preset. Changing a selector
 * writes its id back onto the content.
 */
namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Platform.Interfaces.Resources;
    using Lantedor.Platform.Reporting;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Tiles.Plugins.Dashboard;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Workspace;

    /// <summary>
    /// Represents simple view to control PTZ camera.
    /// </summary>
    public sealed partial class SimplePtzWidget : TileWidgetViewPlugin
    {
        /// <summary>
        /// Auxiliary, Pattern and Preset share OnOptionsPropertyChanged. Any non-null assignment,
        /// from code or a binding, is copied onto the current VideoContent as an id.
        /// </summary>
        public static readonly DependencyProperty AuxiliaryProperty = DependencyProperty.Register("Auxiliary", typeof(XmlPtzNameAndId), typeof(SimplePtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        public static readonly DependencyProperty AuxiliarySupportedProperty = DependencyProperty.Register("AuxiliarySupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty IsRecordingPatternProperty = DependencyProperty.Register("IsRecordingPattern", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty MenuSupportedProperty = DependencyProperty.Register("MenuSupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(XmlPtzNameAndId), typeof(SimplePtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        public static readonly DependencyProperty PatternSupportedProperty = DependencyProperty.Register("PatternSupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty PresetProperty = DependencyProperty.Register("Preset", typeof(XmlPtzNameAndId), typeof(SimplePtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        public static readonly DependencyProperty PresetSupportedProperty = DependencyProperty.Register("PresetSupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty PtzTitleProperty = DependencyProperty.Register("PtzTitle", typeof(string), typeof(SimplePtzWidget), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty RenamePatternSupportedProperty = DependencyProperty.Register("RenamePatternSupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty RenamePresetSupportedProperty = DependencyProperty.Register("RenamePresetSupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        /// <summary>
        /// Unlike the other flags, this one passes no explicit default, so it takes bool's default
        /// of false.
        /// </summary>
        public static readonly DependencyProperty SpecificSupportedProperty = DependencyProperty.Register("SpecificSupported", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata());
        /// <summary>
        /// The change callback hides the widget by zeroing its margin and shows it by restoring the
        /// saved one (see OnWidgetVisibilityChanged).
        /// </summary>
        public static readonly DependencyProperty WidgetVisibleProperty = DependencyProperty.Register("WidgetVisible", typeof(bool), typeof(SimplePtzWidget), new UIPropertyMetadata(false, OnWidgetVisiblePropertyChanged));
        /// <summary>
        /// Registered privately, so only this class sets the lock state that the XAML can bind to.
        /// </summary>
        private static readonly DependencyProperty IsPtzLockedProperty = DependencyProperty.Register("IsPtzLocked", typeof(bool), typeof(SimplePtzWidget), new PropertyMetadata(false));
        /// <summary>
        /// Serves as the "no saved margin" marker in OnWidgetVisibilityChanged, so a saved margin
        /// of exactly zero is never restored.
        /// </summary>
        private static readonly Thickness NO_MARGIN = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// Measures the two-second hold on a preset button; it runs only between a press and either
        /// a release or the first tick.
        /// </summary>
        private readonly DispatcherTimer m_timerPresets;
        private readonly ObservableCollection<XmlPtzNameAndId> m_auxiliaries = new ObservableCollection<XmlPtzNameAndId>();
        private readonly ObservableCollection<XmlPtzNameAndId> m_patterns = new ObservableCollection<XmlPtzNameAndId>();
        /// <summary>
        /// Holds preset buttons 0 to 7 in index order; UpdatePresetButtonsTooltips depends on a
        /// button's list position matching its preset number.
        /// </summary>
        private readonly List<WorkspaceCommandButton> m_presetButtons = new List<WorkspaceCommandButton>();
        private readonly ObservableCollection<XmlPtzNameAndId> m_presets = new ObservableCollection<XmlPtzNameAndId>();
        private readonly ToolTip m_presetTooltip = new ToolTip();
        /// <summary>
        /// Camera entity reloaded from the content's "CameraGuid" on each live update.
        /// UpdatePtzOptions reads names from it, so it must be set before that runs.
        /// </summary>
        private IBOCamera m_boCamera;
        /// <summary>
        /// Content whose VideoModeChanged and PtzLockOwnerChanged events this widget is subscribed
        /// to; it is replaced only in OnCurrentDataChanged.
        /// </summary>
        private IVideoContent m_content;
        /// <summary>
        /// Button pressed for the current hold. It is cleared on mouse up or after the tick fires,
        /// so a late tick does nothing.
        /// </summary>
        private ButtonBase m_pressedButton;
        /// <summary>
        /// Margin saved when the widget was last hidden, restored when it becomes visible again.
        /// </summary>
        private Thickness m_margin = NO_MARGIN;
        /// <summary>
        /// Tile state whose IsContentCyclingChanged this widget listens to; OnDataChanged detaches
        /// and replaces it.
        /// </summary>
        private ITileState m_selectedState;

        /// <summary>
        /// Loads the PTZ widget theme into the application resources.
        /// </summary>
        static SimplePtzWidget()
        {
            // A failure to load or merge the theme is swallowed, so the widget still builds but
            // without the theme's resources.
            try
            {
                var theme = Application.LoadComponent(new Uri("Lantedor.VideoSurveillance.Module;;;Component\\Components\\TileWidgets\\PtzWidgetTheme.xaml", UriKind.Relative)) as ResourceDictionary;

                // Without a running Application, for example in a designer or a test host, the
                // dictionary is loaded but not merged.
                if (Application.Current != null)
                {
                    Application.Current.Resources.MergedDictionaries.Add(theme);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Constructor SimplePtzWidget();
        /// </summary>
        public SimplePtzWidget()
        {
            InitializeComponent();

            // This DispatcherTimer overload starts the timer at once, so it is disabled on the
            // next line to keep a tick from firing before any press.
            m_timerPresets = new DispatcherTimer(new TimeSpan(0, 0, 2), DispatcherPriority.Normal, OnTimerEditPresetTick, Dispatcher);
            m_timerPresets.IsEnabled = false;
            m_presetTooltip.Content = TLanguage.GetString(3957); // Hold for two seconds to edit this preset
            m_presetTooltip.Placement = PlacementMode.Top;
            m_presetTooltip.Focusable = false;
            m_presetTooltip.StaysOpen = false;

            AuxiliarySupported = false;
            // Assigning the options here runs OnOptionsPropertyChanged. It writes to the content
            // only when CurrentData is already a VideoContent.
            Auxiliary = new XmlPtzNameAndId();

            PresetSupported = false;
            Preset = new XmlPtzNameAndId();

            PatternSupported = false;
            Pattern = new XmlPtzNameAndId();

            SpecificSupported = false;
            MenuSupported = false;
        }

        /// <summary>
        /// Gets the auxiliaries.
        /// </summary>
        /// <value>The auxiliaries.</value>
        public IList<XmlPtzNameAndId> Auxiliaries
        {
            // Returns the live ObservableCollection, so bindings see the Clear and Add calls made
            // when capabilities are reloaded.
            get
            {
                return m_auxiliaries;
            }
        }

        /// <summary>
        /// Gets or sets the auxiliary.
        /// </summary>
        public XmlPtzNameAndId Auxiliary
        {
            get
            {
                return (XmlPtzNameAndId)GetValue(AuxiliaryProperty);
            }

            set
            {
                SetValue(AuxiliaryProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auxiliary supported].
        /// </summary>
        /// <value><c>true</c> if [auxiliary supported]; otherwise, <c>false</c>.</value>
        public bool AuxiliarySupported
        {
            get
            {
                return (bool)GetValue(AuxiliarySupportedProperty);
            }

            set
            {
                SetValue(AuxiliarySupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is recording pattern.
        /// </summary>
        public bool IsRecordingPattern
        {
            get
            {
                return (bool)GetValue(IsRecordingPatternProperty);
            }

            set
            {
                SetValue(IsRecordingPatternProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [menu supported].
        /// </summary>
        public bool MenuSupported
        {
            get
            {
                return (bool)GetValue(MenuSupportedProperty);
            }

            set
            {
                SetValue(MenuSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        public XmlPtzNameAndId Pattern
        {
            get
            {
                return (XmlPtzNameAndId)GetValue(PatternProperty);
            }

            set
            {
                SetValue(PatternProperty, value);
            }
        }

        /// <summary>
        /// Gets the patterns.
        /// </summary>
        public IList<XmlPtzNameAndId> Patterns
        {
            get
            {
                return m_patterns;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [pattern supported].
        /// </summary>
        /// <value><c>true</c> if [pattern supported]; otherwise, <c>false</c>.</value>
        public bool PatternSupported
        {
            get
            {
                return (bool)GetValue(PatternSupportedProperty);
            }

            set
            {
                SetValue(PatternSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the preset.
        /// </summary>
        public XmlPtzNameAndId Preset
        {
            get
            {
                return (XmlPtzNameAndId)GetValue(PresetProperty);
            }

            set
            {
                SetValue(PresetProperty, value);
            }
        }

        /// <summary>
        /// Gets the presets.
        /// </summary>
        public IList<XmlPtzNameAndId> Presets
        {
            get
            {
                return m_presets;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [preset supported].
        /// </summary>
        /// <value><c>true</c> if [preset supported]; otherwise, <c>false</c>.</value>
        public bool PresetSupported
        {
            get
            {
                return (bool)GetValue(PresetSupportedProperty);
            }

            set
            {
                SetValue(PresetSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the PTZ title.
        /// </summary>
        public string PtzTitle
        {
            get
            {
                return (string)GetValue(PtzTitleProperty);
            }

            set
            {
                SetValue(PtzTitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [rename pattern supported].
        /// </summary>
        /// <value><c>true</c> if [rename pattern supported]; otherwise, <c>false</c>.</value>
        public bool RenamePatternSupported
        {
            get
            {
                return (bool)GetValue(RenamePatternSupportedProperty);
            }

            set
            {
                SetValue(RenamePatternSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [rename preset supported].
        /// </summary>
        /// <value><c>true</c> if [rename preset supported]; otherwise, <c>false</c>.</value>
        public bool RenamePresetSupported
        {
            get
            {
                return (bool)GetValue(RenamePresetSupportedProperty);
            }

            set
            {
                SetValue(RenamePresetSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [specific supported].
        /// </summary>
        public bool SpecificSupported
        {
            get
            {
                return (bool)GetValue(SpecificSupportedProperty);
            }

            set
            {
                SetValue(SpecificSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [widget visible].
        /// </summary>
        public bool WidgetVisible
        {
            get
            {
                return (bool)GetValue(WidgetVisibleProperty);
            }

            set
            {
                SetValue(WidgetVisibleProperty, value);
            }
        }

        /// <summary>
        /// Set only by UpdatePtzLockOwner, which also sets PtzLockOwner and PtzLockOwnerApp in the
        /// same pass.
        /// </summary>
        private bool IsPtzLocked
        {
            get
            {
                return (bool)GetValue(IsPtzLockedProperty);
            }

            set
            {
                SetValue(IsPtzLockedProperty, value);
            }
        }

        /// <summary>
        /// A plain property rather than a dependency property, so changes to it raise no binding
        /// notification.
        /// </summary>
        private string PtzLockOwner
        {
            get;
            set;
        }

        private string PtzLockOwnerApp
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            // In a right-to-left culture the layout is mirrored and the left button sits on the
            // right. Swapping the pan commands keeps each button moving the camera toward the side
            // it shows.
            m_buttonPanLeft.Initialize(workspace, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzPanRight : WorkspaceCommands.PtzPanLeft, WorkspaceCommands.PtzPanStop);
            m_buttonPanRight.Initialize(workspace, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzPanLeft : WorkspaceCommands.PtzPanRight, WorkspaceCommands.PtzPanStop);
            // Each direction button gets a start command and the stop command for the same axis.
            // The diagonal buttons use the combined pan-tilt stop.
            m_buttonTiltUp.Initialize(workspace, WorkspaceCommands.PtzTiltUp, WorkspaceCommands.PtzTiltStop);
            m_buttonTiltDown.Initialize(workspace, WorkspaceCommands.PtzTiltDown, WorkspaceCommands.PtzTiltStop);

            m_buttonUpLeft.Initialize(workspace, WorkspaceCommands.PtzPanLeftTiltUp, WorkspaceCommands.PtzStopPanTilt);
            // Diagonal buttons take the culture's flow direction explicitly, so their glyphs
            // mirror along with the layout.
            m_buttonUpLeft.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonUpRight.Initialize(workspace, WorkspaceCommands.PtzPanRightTiltUp, WorkspaceCommands.PtzStopPanTilt);
            m_buttonUpRight.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonDownLeft.Initialize(workspace, WorkspaceCommands.PtzPanLeftTiltDown, WorkspaceCommands.PtzStopPanTilt);
            m_buttonDownLeft.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonDownRight.Initialize(workspace, WorkspaceCommands.PtzPanRightTiltDown, WorkspaceCommands.PtzStopPanTilt);
            m_buttonDownRight.FlowDirection = TLanguage.CultureFlowDirection;

            m_btnZoomIn.Initialize(workspace, WorkspaceCommands.PtzZoomIn, WorkspaceCommands.PtzStopZoom);
            m_btnZoomOut.Initialize(workspace, WorkspaceCommands.PtzZoomOut, WorkspaceCommands.PtzStopZoom);

            m_btnFocusNear.Initialize(workspace, WorkspaceCommands.PtzFocusNear, WorkspaceCommands.PtzStopFocus);
            m_btnFocusFar.Initialize(workspace, WorkspaceCommands.PtzFocusFar, WorkspaceCommands.PtzStopFocus);

            m_btnIrisOpen.Initialize(workspace, WorkspaceCommands.PtzIrisOpen, WorkspaceCommands.PtzStopIris);
            m_btnIrisClose.Initialize(workspace, WorkspaceCommands.PtzIrisClose, WorkspaceCommands.PtzStopIris);

            // All eight preset buttons issue the same go-to command. The preset number comes from
            // each button's content, which OnTimerEditPresetTick also parses as an integer.
            m_btnPreset0.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset1.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset2.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset3.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset4.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset5.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset6.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset7.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            // Insertion order sets each button's list index from 0 to 7; the tooltip mapping
            // relies on it.
            m_presetButtons.Add(m_btnPreset0);
            m_presetButtons.Add(m_btnPreset1);
            m_presetButtons.Add(m_btnPreset2);
            m_presetButtons.Add(m_btnPreset3);
            m_presetButtons.Add(m_btnPreset4);
            m_presetButtons.Add(m_btnPreset5);
            m_presetButtons.Add(m_btnPreset6);
            m_presetButtons.Add(m_btnPreset7);

            // Title
            PtzTitle = TLanguage.GetString(2608);
        }

        /// <summary>
        /// Called when one of the PTZ option properties changed.
        /// </summary>
        private static void OnOptionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value is ignored, so clearing a selector never resets the id stored on
            // the content.
            var widget = d as SimplePtzWidget;

            if (widget != null && e.NewValue != null)
            {
                widget.SetPtzOption(e.Property, e.NewValue as XmlPtzNameAndId);
            }
        }

        /// <summary>
        /// Called when the widget visible property changed.
        /// </summary>
        private static void OnWidgetVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards to the instance, since dependency property callbacks are static.
            var widget = d as SimplePtzWidget;

            if (widget != null)
            {
                widget.OnWidgetVisibilityChanged();
            }
        }

        /// <summary>
        /// Called when [current data changed].
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            // Unsubscribe previous content
            UnsubscribeContent(m_content);

            // The old content was detached above, before m_content is replaced. Doing it
            // afterwards would leave handlers attached to content the widget no longer tracks.
            base.OnCurrentDataChanged();
            m_content = CurrentData as IVideoContent;

            // Subscribe new content
            SubscribeContent(m_content);

            // Rebuilds all state for the new content, or clears the camera if the new data is not
            // IVideoContent.
            UpdateAll();
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        protected override void OnDataChanged()
        {
            // The selected tile state is looked up again on each data change, unless it still
            // holds the same content.
            base.OnDataChanged();

            if (m_selectedState != null)
            {
                // Keeps the current subscription; returning early also avoids attaching the
                // cycling handler a second time.
                if (m_selectedState.Content == Data)
                {
                    // No need to update the state
                    return;
                }

                // Unsubscribe state events
                m_selectedState.IsContentCyclingChanged -= OnSelectedStateIsContentCyclingChanged;
                // After detaching, the field is cleared so the lookup below starts fresh. If no
                // layout is found, the widget stays unsubscribed.
                m_selectedState = null;
            }

            if (Workspace != null &&
                Workspace.ActiveMonitor != null &&
                Workspace.ActiveMonitor.ActivePage != null)
            {
                // Only pages that host tile layouts can supply a selected state; other pages leave
                // m_selectedState null.
                var tileHostPage = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;

                if (tileHostPage != null)
                {
                    var layout = tileHostPage.DisplayedLayout;

                    if (layout != null)
                    {
                        // When the displayed layout has an unpacked form, the selected state is
                        // taken from it instead.
                        if (layout.UnpackedLayout != null)
                        {
                            layout = layout.UnpackedLayout;
                        }

                        m_selectedState = layout.SelectedState;
                        // The slider is refreshed once the state is known, because the cycling
                        // handler only reacts to later changes.
                        UpdateControls();
                    }
                }
            }

            if (m_selectedState != null)
            {
                // Subscribe data changed state events
                m_selectedState.IsContentCyclingChanged += OnSelectedStateIsContentCyclingChanged;
            }
        }

        /// <summary>
        /// Called when [mouse leave].
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Closes the "hold to edit" tooltip so it does not stay open after the pointer leaves
            // the widget.
            m_presetTooltip.IsOpen = false;
        }

        /// <summary>
        /// Called when [button preset mouse down].
        /// </summary>
        private void OnButtonPresetMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a ButtonBase sender starts the hold timer; the tick reads the preset number
            // from this button.
            m_pressedButton = sender as ButtonBase;

            if (m_pressedButton != null)
            {
                m_timerPresets.Start();
            }
        }

        /// <summary>
        /// Called when [button preset mouse up].
        /// </summary>
        private void OnButtonPresetMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing before two seconds stops the timer, so a short click only runs the
            // go-to-preset command.
            m_pressedButton = null;
            m_timerPresets.Stop();
        }

        /// <summary>
        /// Called when [ptz lock owner changed].
        /// </summary>
        private void OnPtzLockOwnerChanged(object sender, EventArgs e)
        {
            UpdatePtzLockOwner();
        }

        /// <summary>
        /// Called when [IsContentCyclingChanged].
        /// </summary>
        private void OnSelectedStateIsContentCyclingChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Call when the edit preset timer is expired.
        /// </summary>
        private void OnTimerEditPresetTick(object sender, EventArgs e)
        {
            // Stopped first so one hold fires only one edit request, even though the timer would
            // otherwise repeat every two seconds.
            m_timerPresets.Stop();

            if (m_pressedButton != null)
            {
                // The button's content must convert to an integer preset number. Content such as
                // "3" yields preset 3; non-numeric content makes Convert throw.
                int preset = Convert.ToInt32(m_pressedButton.Content);
                bool result = EditPreset(preset);

                // Show the tip message on the pressed button
                m_presetTooltip.PlacementTarget = m_pressedButton;
                // Closing before reopening makes the tooltip show again at the new target, even if
                // it was already open on another button. It opens only when EditPreset sent the
                // request.
                m_presetTooltip.IsOpen = false;
                m_presetTooltip.IsOpen = result;

                m_pressedButton = null;
            }
        }

        /// <summary>
        /// Called when [VideoMode changed].
        /// </summary>
        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            // Switching between live and other modes shows or hides the widget through UpdateAll.
            UpdateAll();
        }

        /// <summary>
        /// Called when [widget visibility changed].
        /// </summary>
        private void OnWidgetVisibilityChanged()
        {
            if (WidgetVisible)
            {
                // If nothing was saved, for example when the widget becomes visible before ever
                // being hidden, the current margin is left alone.
                if (m_margin != NO_MARGIN)
                {
                    Margin = m_margin;
                }
            }
            else
            {
                // The margin is saved before it is zeroed. A hidden widget with margin 4 saves 4,
                // sets 0, and gets 4 back when it is shown.
                m_margin = Margin;
                Margin = NO_MARGIN;
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Update(ITilePluginContext context)
        {
            base.Update(context);
            // Each tile plugin update rebuilds the widget's full state.
            UpdateAll();
        }

        /// <summary>
        /// Edits the preset.
        /// </summary>
        /// <param name="preset">The preset index(-1 to 7).</param>
        /// <returns>A value indicating whether the preset edit was requested</returns>
        private bool EditPreset(int preset)
        {
            // Returns false and sends nothing when there is no video content or the user lacks the
            // EditPtzPreset privilege on the content's camera. Otherwise it sends EditPreset with
            // the given preset number and a zero second argument.
            if (m_content == null)
            {
                return false;
            }

            if (!Workspace.Privileges.HasPrivilege(m_content.Camera, Privilege.EditPtzPreset))
            {
                return false;
            }

            m_content.ControlPTZ(VideoPTZCommand.EditPreset, preset, 0);
            return true;
        }

        /// <summary>
        /// Sets the PTZ option.
        /// </summary>
        /// <param name="dependencyProperty">The dependency property.</param>
        /// <param name="optionValue">The option value.</param>
        private void SetPtzOption(DependencyProperty dependencyProperty, XmlPtzNameAndId optionValue)
        {
            // Only a VideoContent stores the selected ids; for other content the change stays on
            // the widget alone.
            var videoContent = CurrentData as VideoContent;

            if (videoContent != null)
            {
                // A null option maps to -1. Otherwise its Id is stored in the field that matches
                // which of the three dependency properties changed.
                int optionId = optionValue == null ? -1 : optionValue.Id;
                if (dependencyProperty == AuxiliaryProperty)
                {
                    videoContent.PtzAuxiliaryId = optionId;
                }
                else if (dependencyProperty == PatternProperty)
                {
                    videoContent.PtzPatternId = optionId;
                }
                else if (dependencyProperty == PresetProperty)
                {
                    videoContent.PtzPresetId = optionId;
                }
            }
        }

        /// <summary>
        /// Subscribes to content events.
        /// </summary>
        /// <param name="content">The content.</param>
        private void SubscribeContent(IVideoContent content)
        {
            // A null content is skipped, which covers tiles that hold no video.
            if (content != null)
            {
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.PtzLockOwnerChanged += OnPtzLockOwnerChanged;
            }
        }

        /// <summary>
        /// Unsubscribes to content events.
        /// </summary>
        /// <param name="content">The content.</param>
        private void UnsubscribeContent(IVideoContent content)
        {
            // It must receive the same instance passed to SubscribeContent; detaching from another
            // instance leaves the old handlers attached.
            if (content != null)
            {
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.PtzLockOwnerChanged -= OnPtzLockOwnerChanged;
            }
        }

        /// <summary>
        /// Updates everything.
        /// </summary>
        private void UpdateAll()
        {
            // Any exception in these steps, such as a missing "CameraGuid" value, is caught and
            // dropped. The remaining steps in the block are skipped and the widget keeps its
            // previous state.
            try
            {
                // Reset on every refresh, whatever the content or mode.
                IsRecordingPattern = false;

                if (m_content != null)
                {
                    // Only live video shows the widget. The camera lookup and all control updates
                    // run in this branch alone.
                    if (m_content.VideoMode == Lantedor.Sentinel.Common.Config.Enumerations.VideoMode.Live)
                    {
                        var cameraGuid = m_content.GetValueOrDefault<Guid>("CameraGuid");
                        m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);

                        UpdateControls();
                        UpdatePtzControlsAccordingToCapabilities();
                        UpdatePtzLockOwner();
                        // Set last, so the widget appears only after the lists, flags and lock
                        // state are filled.
                        WidgetVisible = true;
                    }
                    else
                    {
                        WidgetVisible = false;
                    }
                }
                else
                {
                    // With no content the camera is dropped, but WidgetVisible and the lists keep
                    // their previous values.
                    m_boCamera = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the controls.
        /// </summary>
        private void UpdateControls()
        {
            // Every flag starts false except speed control, which starts true. With no content or
            // no camera the privilege stays false, so the slider ends disabled anyway.
            bool isPanTiltSupported = false;
            bool isZoomInSupported = false;
            bool isZoomOutSupported = false;
            bool isPresetGotoSupported = false;
            bool hasBasicPtzOperationsPrivilege = false;
            bool ptzSpeedControlSupported = true;

            if (m_content != null)
            {
                hasBasicPtzOperationsPrivilege = Workspace.Privileges.HasPrivilege(
                    m_content.Camera,
                    Privilege.BasicPtzOperations);

                // The camera is looked up by the content's Camera id, not by the "CameraGuid"
                // value that UpdateAll uses.
                var camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);

                if (camera != null)
                {
                    var capabilities = camera.PTZCapabilities;

                    if (capabilities != null)
                    {
                        isPresetGotoSupported = capabilities.IsSupportedCommand(PtzCommandType.GoToPreset);
                        // Pan-tilt support is judged from the PanLeft command alone.
                        isPanTiltSupported = capabilities.IsSupportedCommand(PtzCommandType.PanLeft);
                        isZoomInSupported = capabilities.IsSupportedCommand(PtzCommandType.ZoomIn);
                        isZoomOutSupported = capabilities.IsSupportedCommand(PtzCommandType.ZoomOut);

                        ptzSpeedControlSupported = capabilities.PtzSpeedControlSupported;
                    }
                }
            }

            // Speed slider
            m_sliderSpeed.IsEnabled = hasBasicPtzOperationsPrivilege &&
                ptzSpeedControlSupported &&
                (isPresetGotoSupported || isPanTiltSupported || isZoomInSupported || isZoomOutSupported);
        }

        /// <summary>
        /// Updates the preset buttons tooltips.
        /// </summary>
        private void UpdatePresetButtonsTooltips()
        {
            // Buttons are paired with the presets in list order, offset by the first preset's id.
            // With 10 presets starting at id 1, count is min(8, 10) = 8 and firstIndex is 1. The
            // loop runs for i from 0 to 6, giving buttons 1 to 7 the names of presets 1 to 7;
            // button 0 keeps its tooltip. With presets starting at id 0, button i gets preset i.
            int count = Math.Min(m_presetButtons.Count, m_presets.Count);

            // With no presets, no tooltip is touched, so names from an earlier camera stay on the
            // buttons.
            if (count > 0)
            {
                int firstIndex = m_presets[0].Id;
                for (int i = 0; i < (count - firstIndex); i++)
                {
                    var buttonPreset = m_presetButtons[i + firstIndex];
                    var ptzPresetDesignation = m_presets[i];
                    buttonPreset.ToolTip = ptzPresetDesignation.Name;
                }
            }
        }

        /// <summary>
        /// Updates the PTZ controls according to capabilities.
        /// </summary>
        private void UpdatePtzControlsAccordingToCapabilities()
        {
            IPTZCapabilities capabilities = null;

            if (m_content != null)
            {
                // This direct indexer cast throws if the value is missing or not a Guid; the try
                // in UpdateAll catches that.
                var cameraGuid = (Guid)m_content["CameraGuid"];

                m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);

                // Lists and flags are rebuilt only for a camera entity that reports PTZ and
                // exposes capabilities. Otherwise the block after this one empties the lists.
                if ((m_boCamera != null) && m_boCamera.IsPtz)
                {
                    capabilities = m_boCamera.PTZCapabilities;

                    if (capabilities != null)
                    {
                        // All three lists are emptied before refilling, so entries from a previous
                        // camera never mix with the new ones.
                        m_auxiliaries.Clear();
                        m_patterns.Clear();
                        m_presets.Clear();

                        // Update the designations
                        int endAux = capabilities.AuxBase + capabilities.NumberOfAux;
                        // Ids run from the base up to base plus count, exclusive. With AuxBase 1
                        // and NumberOfAux 3 the ids are 1, 2 and 3, each named by the camera; a
                        // count of zero adds nothing.
                        for (int i = capabilities.AuxBase; i < endAux; i++)
                        {
                            var aux = new XmlPtzNameAndId();
                            aux.Name = m_boCamera.PtzGetAuxName(i);
                            aux.Id = i;
                            m_auxiliaries.Add(aux);
                        }

                        int endPattern = capabilities.PatternBase + capabilities.NumberOfPattern;
                        for (int i = capabilities.PatternBase; i < endPattern; i++)
                        {
                            var pattern = new XmlPtzNameAndId();
                            pattern.Name = m_boCamera.PtzGetPatternName(i);
                            pattern.Id = i;
                            m_patterns.Add(pattern);
                        }

                        int endPreset = capabilities.PresetBase + capabilities.NumberOfPresets;
                        for (int i = capabilities.PresetBase; i < endPreset; i++)
                        {
                            var preset = new XmlPtzNameAndId();
                            preset.Name = m_boCamera.PtzGetPresetName(i);
                            preset.Id = i;
                            m_presets.Add(preset);
                        }

                        // Runs after the presets are refilled, because the offset is taken from
                        // the first preset's id.
                        UpdatePresetButtonsTooltips();

                        // Each selector is offered only outside the compact edition, with the
                        // matching privilege on this camera and, for most of them, at least one of
                        // its commands supported.
                        AuxiliarySupported = !FeatureAvailabilityManager.IsSecurityCenterCompact &&
                            Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.UsePtzAuxiliaries) &&
                            (capabilities.IsSupportedCommand(PtzCommandType.SelectAux) ||
                                 capabilities.IsSupportedCommand(PtzCommandType.ClearAux));

                        PresetSupported = !FeatureAvailabilityManager.IsSecurityCenterCompact &&
                            Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.UsePtzPresets) &&
                            (capabilities.IsSupportedCommand(PtzCommandType.SelectPreset) ||
                                 capabilities.IsSupportedCommand(PtzCommandType.SetPreset));

                        // The rename flags check the edition and the privilege but no camera
                        // command.
                        RenamePresetSupported = !FeatureAvailabilityManager.IsSecurityCenterCompact &&
                            Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.EditPtzPreset);

                        PatternSupported = !FeatureAvailabilityManager.IsSecurityCenterCompact &&
                            Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.UsePtzPatterns) &&
                            (capabilities.IsSupportedCommand(PtzCommandType.SetPattern) ||
                            capabilities.IsSupportedCommand(PtzCommandType.StartPattern) ||
                            capabilities.IsSupportedCommand(PtzCommandType.StopPattern));

                        RenamePatternSupported = !FeatureAvailabilityManager.IsSecurityCenterCompact &&
                            Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.SetPtzPattern);

                        SpecificSupported = !FeatureAvailabilityManager.IsSecurityCenterCompact &&
                            Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.UseSpecificCommands) &&
                            capabilities.IsSupportedCommand(PtzCommandType.Specific);

                        // Must run after the support flags above are set, because it restores only
                        // the options whose flag is true.
                        UpdatePtzOptions();
                    }
                }
            }

            // This covers no content, a missing or non-PTZ camera, or no capabilities. The lists
            // are cleared, but the support flags keep their last values.
            if (capabilities == null)
            {
                m_auxiliaries.Clear();
                m_patterns.Clear();
                m_presets.Clear();

                UpdatePresetButtonsTooltips();
            }
        }

        /// <summary>
        /// Updates the PTZ lock owner.
        /// </summary>
        private void UpdatePtzLockOwner()
        {
            // Results are gathered in locals and assigned together at the end, so all three lock
            // fields are refreshed in one pass. When the content is unlocked or absent they reset
            // to false and empty strings.
            bool isPtzLocked = false;
            string ptzLockOwner = string.Empty;
            string ptzLockOwnerApp = string.Empty;

            if (m_content != null && m_content.IsPtzLocked)
            {
                isPtzLocked = true;

                // The lock owner's name comes from its entity. If that entity cannot be resolved,
                // the text shown depends on whether the camera is federated.
                var owner = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_content.PtzLockOwner);

                if (owner != null)
                {
                    ptzLockOwner = owner.Name;
                }
                else
                {
                    // This cast requires the content to implement IEntityContent; its EntityGuid
                    // is taken as the camera to check for federation.
                    var camera = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(((IEntityContent)m_content).EntityGuid);

                    if (camera != null && camera.IsFederated)
                    {
                        ptzLockOwner = TLanguage.GetString(10847); // Federated user
                    }
                    else
                    {
                        ptzLockOwner = TLanguage.GetString(7875); // Locked by unknown user
                    }
                }

                // If the owning application cannot be resolved, its name stays empty.
                var app = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_content.PtzLockOwnerApp);

                if (app != null)
                {
                    ptzLockOwnerApp = app.Name;
                }
            }

            IsPtzLocked = isPtzLocked;
            PtzLockOwner = ptzLockOwner;
            PtzLockOwnerApp = ptzLockOwnerApp;
        }

        /// <summary>
        /// Updates the PTZ options.
        /// </summary>
        private void UpdatePtzOptions()
        {
            // Only a VideoContent stores the selected ids, so restoring runs just for that type.
            var videoContent = CurrentData as VideoContent;
            if (videoContent != null)
            {
                if (AuxiliarySupported)
                {
                    // The stored id counts only if the camera's current name for that id matches
                    // the list entry. Otherwise the first entry is chosen, or null if the list is
                    // empty.
                    int auxiliaryId = videoContent.PtzAuxiliaryId;
                    string auxiliaryName = m_boCamera.PtzGetAuxName(auxiliaryId);

                    // Ids in the list are unique because the loops assign consecutive values, so
                    // SingleOrDefault finds at most one match. A non-null result is written back
                    // through OnOptionsPropertyChanged. If content holds id 5 and no item has id
                    // 5, the first item's id replaces it.
                    Auxiliary = m_auxiliaries.SingleOrDefault(item => item.Name == auxiliaryName && item.Id == auxiliaryId)
                        ?? m_auxiliaries.FirstOrDefault();
                }

                if (PatternSupported)
                {
                    int patternId = videoContent.PtzPatternId;
                    string patternName = m_boCamera.PtzGetPatternName(patternId);

                    Pattern = m_patterns.SingleOrDefault(item => item.Name == patternName && item.Id == patternId)
                        ?? m_patterns.FirstOrDefault();
                }

                if (PresetSupported)
                {
                    int presetId = videoContent.PtzPresetId;
                    string presetName = m_boCamera.PtzGetPresetName(presetId);

                    // m_boCamera must be non-null here; the only caller runs this after checking
                    // the camera.
                    Preset = m_presets.SingleOrDefault(item => item.Name == presetName && item.Id == presetId)
                        ?? m_presets.FirstOrDefault();
                }
            }
        }
    }
}
