/*
 * Drives the PTZ control panel of a video tile: it binds each button to a workspace command,
 * follows the current IVideoContent and the camera entity behind it, and rebuilds the lists of
 * auxiliaries, patterns, presets and preset tours from that camera's PTZ capabilities.
 * OnCurrentDataChanged moves the event subscriptions to the new content and calls UpdateAll. For
 * live video only, UpdateAll resolves m_boCamera, refreshes enabled state, option flags and lock
 * owner, and finally the LCD text. The four selection properties write their ids back into the
 * bound VideoContent, and UpdatePtzOptions reads them back to restore the selection. Holding a
 * preset button for two seconds edits that preset through a one-shot timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Windows.Data;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// PtzWidget.xaml 的交互逻辑
    /// </summary>
    public sealed partial class PtzWidget
    {
        #region Public dependency properties
        /// <summary>
        /// Auxiliary, Pattern, PresetTour and Preset share OnOptionsPropertyChanged, so every
        /// non-null selection is copied as an id into the bound VideoContent. With no default value
        /// given, the default is null until the constructor assigns an empty object.
        /// </summary>
        public static readonly DependencyProperty AuxiliaryProperty = DependencyProperty.Register("Auxiliary", typeof(XmlPtzNameAndId), typeof(PtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        /// <summary>
        /// The Supported and Rename flags default to false and stay false until
        /// UpdatePtzControlsAccordingToCapabilities computes them from privileges and camera
        /// capabilities.
        /// </summary>
        public static readonly DependencyProperty AuxiliarySupportedProperty = DependencyProperty.Register("AuxiliarySupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        /// <summary>
        /// Set to true by OnRecordPatternClick and cleared by OnRunPatternClick or on every
        /// UpdateAll. While it is true, the run-pattern button stops the recording instead of
        /// running a pattern.
        /// </summary>
        public static readonly DependencyProperty IsRecordingPatternProperty = DependencyProperty.Register("IsRecordingPattern", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty MenuSupportedProperty = DependencyProperty.Register("MenuSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(XmlPtzNameAndId), typeof(PtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        public static readonly DependencyProperty PresetTourProperty = DependencyProperty.Register("PresetTour", typeof(XmlPtzNameAndId), typeof(PtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        public static readonly DependencyProperty PatternSupportedProperty = DependencyProperty.Register("PatternSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty PresetTourSupportedProperty = DependencyProperty.Register("PresetTourSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty PresetProperty = DependencyProperty.Register("Preset", typeof(XmlPtzNameAndId), typeof(PtzWidget), new PropertyMetadata(OnOptionsPropertyChanged));
        public static readonly DependencyProperty PresetSupportedProperty = DependencyProperty.Register("PresetSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        /// <summary>
        /// Stays empty until Initialize assigns the localized title.
        /// </summary>
        public static readonly DependencyProperty PtzTitleProperty = DependencyProperty.Register("PtzTitle", typeof(string), typeof(PtzWidget), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty RenameAuxiliariesSupportedProperty = DependencyProperty.Register("RenameAuxiliariesSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty RenamePatternSupportedProperty = DependencyProperty.Register("RenamePatternSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty RenamePresetSupportedProperty = DependencyProperty.Register("RenamePresetSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty RenamePresetTourSupportedProperty = DependencyProperty.Register("RenamePresetTourSupported", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        /// <summary>
        /// No metadata is given, so the default is default(bool), false; the constructor also sets
        /// it to false explicitly.
        /// </summary>
        public static readonly DependencyProperty SpecificSupportedProperty = DependencyProperty.Register("SpecificSupported", typeof(bool), typeof(PtzWidget));
        /// <summary>
        /// Each change runs OnWidgetVisibilityChanged, which hides the widget by zeroing its Margin
        /// and restores the saved margin when it is shown again.
        /// </summary>
        public static readonly DependencyProperty WidgetVisibleProperty = DependencyProperty.Register("WidgetVisible", typeof(bool), typeof(PtzWidget), new UIPropertyMetadata(false, OnWidgetVisiblePropertyChanged));
        #endregion

        #region Private dependency properties
        /// <summary>
        /// Written only by UpdatePtzLockOwner and read by UpdateLcdDisplay to pick the lock
        /// message.
        /// </summary>
        private static readonly DependencyProperty IsPtzLockedProperty = DependencyProperty.Register("IsPtzLocked", typeof(bool), typeof(PtzWidget), new PropertyMetadata(false));
        #endregion

        #region Private Fields

        /// <summary>
        /// The four option lists are rebuilt together by UpdatePtzControlsAccordingToCapabilities,
        /// in ascending id order starting at each capability base. An element's index is therefore
        /// its Id minus that base, which the rename methods rely on when they replace an item.
        /// </summary>
        private readonly ObservableCollection<XmlPtzNameAndId> m_auxiliaries = new ObservableCollection<XmlPtzNameAndId>();
        private readonly ObservableCollection<XmlPtzNameAndId> m_patterns = new ObservableCollection<XmlPtzNameAndId>();
        /// <summary>
        /// Filled by Initialize in the order m_btnPreset0 to m_btnPreset7, so list index i is
        /// button i. UpdatePresetButtonsTooltips maps preset ids onto these positions.
        /// </summary>
        private readonly List<WorkspaceCommandButton> m_presetButtons = new List<WorkspaceCommandButton>();
        private readonly ObservableCollection<XmlPtzNameAndId> m_presets = new ObservableCollection<XmlPtzNameAndId>();
        private readonly ObservableCollection<XmlPtzNameAndId> m_presetTours = new ObservableCollection<XmlPtzNameAndId>();
        /// <summary>
        /// Opened above a preset button after a successful long-press edit, and closed when the
        /// mouse leaves the widget.
        /// </summary>
        private readonly ToolTip m_presetTooltip = new ToolTip();
        /// <summary>
        /// One-shot two-second timer for long-press editing. Mouse-down starts it; mouse-up or the
        /// first tick stops it.
        /// </summary>
        private readonly DispatcherTimer m_timerPresets;
        /// <summary>
        /// Zero thickness used to collapse the widget while WidgetVisible is false.
        /// </summary>
        private static readonly Thickness NO_MARGIN = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Camera entity resolved from the content's "CameraGuid" value. It is refreshed by
        /// UpdateAll, UpdatePtzControlsAccordingToCapabilities and the specific-command handler,
        /// and set to null only when there is no content.
        /// </summary>
        private IBOCamera m_boCamera;
        /// <summary>
        /// The content being controlled; only this reference is subscribed to VideoModeChanged and
        /// PtzLockOwnerChanged.
        /// </summary>
        private IVideoContent m_content;
        /// <summary>
        /// Guards Dispose so the content is unsubscribed at most once.
        /// </summary>
        private bool m_isDisposed;
        /// <summary>
        /// Margin remembered while the widget is hidden, so it can be restored when WidgetVisible
        /// turns true again.
        /// </summary>
        private Thickness m_margin = NO_MARGIN;
        /// <summary>
        /// Preset button currently held down, or null. The timer tick reads it to know which preset
        /// to edit.
        /// </summary>
        private ButtonBase m_pressedButton;
        /// <summary>
        /// Tile state selected in the displayed layout. The widget listens to its
        /// IsContentCyclingChanged event to refresh the control enablement.
        /// </summary>
        private ITileState m_selectedState;

        #endregion

        #region Constructors
        /// <summary>
        /// 静态构造器，加载控件主题
        /// </summary>
        static PtzWidget()
        {
            // The theme load is wrapped so that a failing resource load cannot make the type
            // initializer throw, which would make every later use of PtzWidget fail.
            try
            {
                // The `as` cast yields null when the loaded component is not a ResourceDictionary.
                var theme = Application.LoadComponent(new Uri("Lantedor.VideoSurveillance.Module;;;Component\\Components\\TileWidgets\\PtzWidgetTheme.xaml", UriKind.Relative)) as ResourceDictionary;
                // The dictionary is merged into application resources only when an Application
                // object exists; otherwise the loaded theme is simply dropped.
                if (Application.Current != null)
                {
                    Application.Current.Resources.MergedDictionaries.Add(theme);
                }
            }
            catch
            {
                // DO NOTHING
            }
        }

        /// <summary>
        /// 构造器
        /// </summary>
        public PtzWidget()
        {
            // Must come first: the named elements used below, such as the menus, are created here.
            InitializeComponent();
            // The three menus bind against this widget's own dependency properties, such as
            // Presets and Preset, so their DataContext is pointed at the widget itself.
            m_menuPreset.DataContext = this;
            m_menuPattern.DataContext = this;
            m_menuPresetTour.DataContext = this;

            // Created disabled and tied to this widget's Dispatcher, so the tick runs on the UI
            // thread and only after an explicit Start from OnButtonPresetMouseDown.
            m_timerPresets = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, OnTimerEditPresetTick, Dispatcher) { IsEnabled = false };

            // Tooltip text is a localized string; StaysOpen false lets it close on outside clicks,
            // and Focusable false keeps it from taking keyboard focus.
            m_presetTooltip.Content = TLanguage.GetString(3957);
            m_presetTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            m_presetTooltip.Focusable = false;
            m_presetTooltip.StaysOpen = false;

            // Each option assignment below raises OnOptionsPropertyChanged with a non-null value.
            // SetPtzOption then writes the new object's Id only if CurrentData is already a
            // VideoContent.
            AuxiliarySupported = false;
            Auxiliary = new XmlPtzNameAndId();

            PresetSupported = false;
            Preset = new XmlPtzNameAndId();

            PatternSupported = false;
            Pattern = new XmlPtzNameAndId();

            PresetTourSupported = false;
            PresetTour = new XmlPtzNameAndId();

            // Specific commands and the PTZ menu start hidden until capabilities are known.
            SpecificSupported = false;
            MenuSupported = false;
        }
        #endregion

        #region Finalizer and IDispose
        /// <summary>
        /// Raises the <see cref="E:System.ComponentModel.Component.Dispose(bool)" /> event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only on explicit disposal and only once; finalizer-path calls
            // go straight to the base.
            if (disposing && !m_isDisposed)
            {
                m_isDisposed = true;

                // Detaching from the content stops VideoModeChanged and lock-owner events from
                // reaching a disposed widget.
                UnsubscribeContent(m_content);
            }

            // The base disposal runs on every call, whether or not this class did any cleanup.
            base.Dispose(disposing);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// 获取可用辅助功能列表
        /// </summary>
        /// <value>
        /// The auxiliaries.
        /// </value>
        public IList<XmlPtzNameAndId> Auxiliaries => m_auxiliaries;

        /// <summary>
        /// 获取或设置当前辅助功能
        /// </summary>
        /// <value>当前辅助功能</value>
        public XmlPtzNameAndId Auxiliary
        {
            // Reads and writes go through the dependency property, so every set triggers
            // OnOptionsPropertyChanged and the VideoContent id sync.
            get => (XmlPtzNameAndId)GetValue(AuxiliaryProperty);
            set => SetValue(AuxiliaryProperty, value);
        }

        /// <summary>
        /// 获取或设置辅助功能是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c>表示支持辅助功能； 否则为<c>false</c>。
        /// </value>
        public bool AuxiliarySupported
        {
            get => (bool)GetValue(AuxiliarySupportedProperty);
            set => SetValue(AuxiliarySupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置该选项是否正在记录动作
        /// </summary>
        /// <value>
        ///   <c>true</c> 表示该选项正在记录动作； 否则为 <c>false</c>.
        /// </value>
        public bool IsRecordingPattern
        {
            get => (bool)GetValue(IsRecordingPatternProperty);
            set => SetValue(IsRecordingPatternProperty, value);
        }

        /// <summary>
        /// 获取或设置该选项是否已添加至菜单栏
        /// </summary>
        /// <value>
        ///   <c>true</c>表示该选项已被添加至菜单； 否则为<c>false</c>.
        /// </value>
        public bool MenuSupported
        {
            get => (bool)GetValue(MenuSupportedProperty);
            set => SetValue(MenuSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置当前动作
        /// </summary>
        /// <value>当前动作</value>
        public XmlPtzNameAndId Pattern
        {
            get => (XmlPtzNameAndId)GetValue(PatternProperty);
            set => SetValue(PatternProperty, value);
        }

        /// <summary>
        /// 获取或设置当前预置轨道
        /// </summary>
        /// <value>当前预置轨道</value>
        public XmlPtzNameAndId PresetTour
        {
            get => (XmlPtzNameAndId)GetValue(PresetTourProperty);
            set => SetValue(PresetTourProperty, value);
        }

        /// <summary>
        /// 获取可用动作
        /// </summary>
        /// <value>
        /// The patterns.
        /// </value>
        public IList<XmlPtzNameAndId> Patterns => m_patterns;

        /// <summary>
        /// 获取或设置动作是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c>表示动作被支持； 否则为<c>false</c>.
        /// </value>
        public bool PatternSupported
        {
            get => (bool)GetValue(PatternSupportedProperty);
            set => SetValue(PatternSupportedProperty, value);
        }

        /// <summary>
        /// 获取可用预置轨道
        /// </summary>
        /// <value>
        /// The preset tours.
        /// </value>
        public IList<XmlPtzNameAndId> PresetTours => m_presetTours;

        /// <summary>
        /// 获取或设置预置轨道是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c>表示预置轨道被支持； 否则为<c>false</c>.
        /// </value>
        public bool PresetTourSupported
        {
            get => (bool)GetValue(PresetTourSupportedProperty);
            set => SetValue(PresetTourSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置预置选项
        /// </summary>
        /// <value>
        /// The preset.
        /// </value>
        public XmlPtzNameAndId Preset
        {
            get => (XmlPtzNameAndId)GetValue(PresetProperty);
            set => SetValue(PresetProperty, value);
        }

        /// <summary>
        /// 获取可用预置选项列表
        /// </summary>
        /// <value>
        /// The presets.
        /// </value>
        public IList<XmlPtzNameAndId> Presets => m_presets;

        /// <summary>
        /// 获取或设置预置选项是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c>表示预置选项已被支持； 否则为<c>false</c>.
        /// </value>
        public bool PresetSupported
        {
            get => (bool)GetValue(PresetSupportedProperty);
            set => SetValue(PresetSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置当前输出标题
        /// </summary>
        /// <value>
        /// The PTZ title.
        /// </value>
        public string PtzTitle
        {
            get => (string)GetValue(PtzTitleProperty);
            set => SetValue(PtzTitleProperty, value);
        }

        /// <summary>
        /// 获取或设置命名辅助功能是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c> if [rename auxiliaries supported]; otherwise, <c>false</c>.
        /// </value>
        public bool RenameAuxiliariesSupported
        {
            get => (bool)GetValue(RenameAuxiliariesSupportedProperty);
            set => SetValue(RenameAuxiliariesSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置命名动作是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c> if [rename pattern supported]; otherwise, <c>false</c>.
        /// </value>
        public bool RenamePatternSupported
        {
            get => (bool)GetValue(RenamePatternSupportedProperty);
            set => SetValue(RenamePatternSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置命名预置选项是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c> if [rename preset supported]; otherwise, <c>false</c>.
        /// </value>
        public bool RenamePresetSupported
        {
            get => (bool)GetValue(RenamePresetSupportedProperty);
            set => SetValue(RenamePresetSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置命名预置轨道是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c> if [rename preset tour supported]; otherwise, <c>false</c>.
        /// </value>
        public bool RenamePresetTourSupported
        {
            get => (bool)GetValue(RenamePresetTourSupportedProperty);
            set => SetValue(RenamePresetTourSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置特定选项是否被支持
        /// </summary>
        /// <value>
        ///   <c>true</c> if [specific supported]; otherwise, <c>false</c>.
        /// </value>
        public bool SpecificSupported
        {
            get => (bool)GetValue(SpecificSupportedProperty);
            set => SetValue(SpecificSupportedProperty, value);
        }

        /// <summary>
        /// 获取或设置当前功能是否可见
        /// </summary>
        /// <value>
        ///   <c>true</c> if [Widget is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool WidgetVisible
        {
            get => (bool)GetValue(WidgetVisibleProperty);
            set => SetValue(WidgetVisibleProperty, value);
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Kept as a dependency property rather than a field, and updated together with
        /// PtzLockOwner and PtzLockOwnerApp.
        /// </summary>
        private bool IsPtzLocked
        {
            get => (bool)GetValue(IsPtzLockedProperty);
            set => SetValue(IsPtzLockedProperty, value);
        }

        /// <summary>
        /// User name, or a localized placeholder, of whoever holds the PTZ lock; empty when
        /// unlocked.
        /// </summary>
        private string PtzLockOwner { get; set; }

        /// <summary>
        /// Name of the application holding the lock. It is empty when the lock is free or the
        /// application entity is not found, which selects the shorter LCD message.
        /// </summary>
        private string PtzLockOwnerApp { get; set; }
        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public override void Initialize(IWorkspace workspace)
        {
            // The base call comes first so Workspace and the command plumbing are ready for the
            // button initializations below.
            base.Initialize(workspace);

            //平移按钮
            m_buttonPanLeft.Initialize(workspace, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzPanRight : WorkspaceCommands.PtzPanLeft, WorkspaceCommands.PtzPanStop);
            // Each pan button is paired with PtzPanStop. In right-to-left cultures the left and
            // right commands are swapped, and the arrow images follow the culture flow direction
            // so they are mirrored as well.
            m_imagePanLeft.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonPanRight.Initialize(workspace, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzPanLeft : WorkspaceCommands.PtzPanRight, WorkspaceCommands.PtzPanStop);
            m_imagePanRight.FlowDirection = TLanguage.CultureFlowDirection;

            //倾斜按钮
            m_buttonTiltUp.Initialize(workspace, WorkspaceCommands.PtzTiltUp, WorkspaceCommands.PtzTiltStop);
            // Tilt has no horizontal sense, so up and down keep the same commands in every
            // culture.
            m_buttonTiltDown.Initialize(workspace, WorkspaceCommands.PtzTiltDown, WorkspaceCommands.PtzTiltStop);

            //摇移按钮

            m_buttonUpLeft.Initialize(workspace, WorkspaceCommands.PtzPanLeftTiltUp, WorkspaceCommands.PtzStopPanTilt);
            // The diagonal buttons keep their commands in all cultures. Only the buttons' own
            // FlowDirection follows the culture, and each is paired with PtzStopPanTilt.
            m_buttonUpLeft.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonUpRight.Initialize(workspace, WorkspaceCommands.PtzPanRightTiltUp, WorkspaceCommands.PtzStopPanTilt);
            m_buttonUpRight.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonDownLeft.Initialize(workspace, WorkspaceCommands.PtzPanLeftTiltDown, WorkspaceCommands.PtzStopPanTilt);
            m_buttonDownLeft.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonDownRight.Initialize(workspace, WorkspaceCommands.PtzPanRightTiltDown, WorkspaceCommands.PtzStopPanTilt);
            m_buttonDownRight.FlowDirection = TLanguage.CultureFlowDirection;

            //菜单按钮
            m_buttonMenuLeft.Initialize(workspace, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzMenuRight : WorkspaceCommands.PtzMenuLeft, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzMenuRightUp : WorkspaceCommands.PtzMenuLeftUp);
            // The left and right menu navigation commands, together with their companion ...Up
            // commands, are swapped in right-to-left cultures just like the pan buttons.
            m_imageMenuLeft.FlowDirection = TLanguage.CultureFlowDirection;
            m_buttonMenuRight.Initialize(workspace, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzMenuLeft : WorkspaceCommands.PtzMenuRight, TLanguage.IsCultureRightToLeft ? WorkspaceCommands.PtzMenuLeftUp : WorkspaceCommands.PtzMenuRightUp);
            m_imageMenuRight.FlowDirection = TLanguage.CultureFlowDirection;
            // Vertical menu navigation is culture-independent; each direction has its own ...Up
            // companion command.
            m_buttonMenuUp.Initialize(workspace, WorkspaceCommands.PtzMenuUp, WorkspaceCommands.PtzMenuUpUp);
            m_buttonMenuDown.Initialize(workspace, WorkspaceCommands.PtzMenuDown, WorkspaceCommands.PtzMenuDownUp);
            // OK takes a single command with no companion command.
            m_buttonOk.Initialize(workspace, WorkspaceCommands.PtzMenuOk);

            // 缩放按钮
            m_btnZoomIn.Initialize(workspace, WorkspaceCommands.PtzZoomIn, WorkspaceCommands.PtzStopZoom);
            // Zoom, focus and iris buttons each pair a move command with the matching stop
            // command.
            m_btnZoomOut.Initialize(workspace, WorkspaceCommands.PtzZoomOut, WorkspaceCommands.PtzStopZoom);

            //焦距按钮
            m_btnFocusNear.Initialize(workspace, WorkspaceCommands.PtzFocusNear, WorkspaceCommands.PtzStopFocus);
            m_btnFocusFar.Initialize(workspace, WorkspaceCommands.PtzFocusFar, WorkspaceCommands.PtzStopFocus);

            //光圈按钮
            m_btnIrisOpen.Initialize(workspace, WorkspaceCommands.PtzIrisOpen, WorkspaceCommands.PtzStopIris);
            m_btnIrisClose.Initialize(workspace, WorkspaceCommands.PtzIrisClose, WorkspaceCommands.PtzStopIris);

            //预置选项按钮
            m_btnPreset0.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            // All eight preset buttons share PtzGoToPreset. Long-press editing relies instead on
            // each button's Content converting to a preset number.
            m_btnPreset1.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset2.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset3.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset4.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset5.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset6.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset7.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            // The order of the Add calls matters: list position i must be m_btnPreset{i} for the
            // tooltip mapping in UpdatePresetButtonsTooltips.
            m_presetButtons.Add(m_btnPreset0);
            m_presetButtons.Add(m_btnPreset1);
            m_presetButtons.Add(m_btnPreset2);
            m_presetButtons.Add(m_btnPreset3);
            m_presetButtons.Add(m_btnPreset4);
            m_presetButtons.Add(m_btnPreset5);
            m_presetButtons.Add(m_btnPreset6);
            m_presetButtons.Add(m_btnPreset7);

            //菜单按钮
            m_btnClearPreset.Initialize(workspace, WorkspaceCommands.PtzClearPreset);
            // Clear-pattern and start-recording buttons go through the command manager, whereas
            // running a pattern in OnRunPatternClick calls the camera entity directly.
            m_btnClearPattern.Initialize(workspace, WorkspaceCommands.PtzClearPattern);
            m_btnRecordPattern.Initialize(workspace, WorkspaceCommands.PtzStartRecordingPattern);

            //辅助功能
            m_btnClearAux.Initialize(workspace, WorkspaceCommands.PtzClearAux);
            // Auxiliary set and clear commands; their visibility depends on AuxiliarySupported.
            m_btnSetAux.Initialize(workspace, WorkspaceCommands.PtzSetAux);

            //主页和模式切换
            m_btnHome.Initialize(workspace, WorkspaceCommands.PtzHome);
            // Home and flip commands, each with no companion command.
            m_btnFlip.Initialize(workspace, WorkspaceCommands.PtzFlip);

            //锁定摄像机
            m_btnLock.Initialize(workspace, WorkspaceCommands.PtzLock);

            // Assigned here rather than in the constructor, so the localized title appears only
            // after initialization.
            PtzTitle = TLanguage.GetString(2608);
            // When IsSecurityCenterCompact is true, the lock button is collapsed. The same flag
            // also forces every option flag to false in UpdatePtzControlsAccordingToCapabilities.
            if (FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                m_btnLock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="context"></param>
        public override void Update(ITilePluginContext context)
        {
            // The base update runs first, then UpdateAll re-reads camera, capabilities and lock
            // state on every context update.
            base.Update(context);

            // UpdateAll swallows its own exceptions, so an update never throws from here.
            UpdateAll();
        }
        #endregion

        #region event functions
        /// <summary>
        /// Called when [current data changed].
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            // Unsubscribing must happen before the base call, while m_content still refers to the
            // old content. After the base call CurrentData already holds the new one.
            UnsubscribeContent(m_content);

            base.OnCurrentDataChanged();

            // Data that is not an IVideoContent gives null. UpdateAll then clears m_boCamera and
            // does not touch the capability lists.
            m_content = CurrentData as IVideoContent;

            // Subscription happens before UpdateAll, so mode or lock changes raised during the
            // refresh are still seen.
            SubscribeContent(m_content);

            // Full refresh: it resets the menu toggle and recording flag, and for live video
            // rebuilds the option lists.
            UpdateAll();
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        protected override void OnDataChanged()
        {
            // The rest of this method tracks the selected tile state of the active layout, so
            // content-cycling changes can refresh the control enablement.
            base.OnDataChanged();

            if (m_selectedState != null)
            {
                // If the tracked state still shows this Data, the existing subscription is kept
                // and nothing is recomputed.
                if (m_selectedState.Content == Data)
                {
                    return;
                }

                // The handler is detached before the reference is dropped, so a state is never
                // subscribed twice or left pointing at this widget.
                m_selectedState.IsContentCyclingChanged -= OnSelectedStateIsContentCyclingChanged;
                m_selectedState = null;
            }

            // Only pages that host tile layouts have a selected state. On other pages, or with no
            // active monitor, m_selectedState stays null.
            if (Workspace != null && Workspace.ActiveMonitor != null && Workspace.ActiveMonitor.ActivePage is ITileLayoutHost tileLayoutHost)
            {
                var selectedLayout = tileLayoutHost.DisplayedLayout;

                if (selectedLayout != null)
                {
                    // When the displayed layout has an unpacked form, the selected state is taken
                    // from that form instead.
                    if (selectedLayout.UnpackedLayout != null)
                    {
                        selectedLayout = selectedLayout.UnpackedLayout;
                    }

                    m_selectedState = selectedLayout.SelectedState;
                    // Refreshes the enabled state of the speed slider and PTZ wheel for the
                    // current content's camera.
                    UpdateControls();
                }
            }

            if (m_selectedState != null)
            {
                // Subscribes to the new state, if any, so later cycling changes call
                // UpdateControls.
                m_selectedState.IsContentCyclingChanged += OnSelectedStateIsContentCyclingChanged;
            }
        }

        /// <summary>
        /// Called when [mouse leave].
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs" /> instance containing the event data.</param>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Closes the preset-edit tooltip as soon as the pointer leaves the widget.
            m_presetTooltip.IsOpen = false;
        }

        /// <summary>
        /// 当选项发生改变时触发事件
        /// </summary>
        /// <param name="d">依赖对象</param>
        /// <param name="e">消息事件</param>
        private static void OnOptionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null values are filtered out here, so clearing a selection, for example to an empty
            // list's FirstOrDefault, leaves the stored id in VideoContent unchanged.
            if (d is PtzWidget ptzToolBar && e.NewValue != null)
            {
                ptzToolBar.SetPtzOption(e.Property, e.NewValue as XmlPtzNameAndId);
            }
        }

        /// <summary>
        /// 当控件可见状态改变时触发事件
        /// </summary>
        /// <param name="d">依赖对象</param>
        /// <param name="e">消息事件</param>
        private static void OnWidgetVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PtzWidget ptzToolBar)
            {
                // The static callback forwards to the instance, which saves or restores the
                // margin.
                ptzToolBar.OnWidgetVisibilityChanged();
            }
        }

        /// <summary>
        /// 当辅助功能控制按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">控制按钮对象</param>
        /// <param name="e">消息事件</param>
        private void OnButtonEditAuxName(object sender, EventArgs e)
        {
            // Does nothing until a camera entity has been resolved. The dialog is pre-filled with
            // the current Auxiliary name.
            if (m_boCamera != null)
            {
                var renameWindow = new Lantedor.Platform.Windows.Controls.Rename.RenameWindow
                {
                    Owner = Workspace.ActiveMonitor.Window,
                    ShowInTaskbar = false,
                    LabelText = TLanguage.GetString(5135),
                    NameText = Auxiliary.Name,
                    ActionText = TLanguage.GetString(187)
                };

                renameWindow.Initialize(Workspace);

                // Only a confirmed dialog (true) renames; cancel or close leaves the driver, the
                // list and the datastore untouched.
                if (renameWindow.ShowDialog() == true)
                {
                    // The driver name is set first; the UI list and the datastore follow.
                    m_boCamera.PtzSetAuxName(Auxiliary.Id, renameWindow.NameText);
                    var xmlPtzNameAndId = new XmlPtzNameAndId()
                    {
                        Id = Auxiliary.Id,
                        Name = renameWindow.NameText
                    };

                    // Expects a non-empty list whose first id is 0 or 1. With ids 1 to 4, renaming
                    // Id 3 replaces index 2; with ids 0 to 3, renaming Id 3 replaces index 3.
                    if (m_auxiliaries[0].Id == 1)//some drivers have their aux start from 0, some start at 1
                    {
                        m_auxiliaries[Auxiliary.Id - 1] = xmlPtzNameAndId;
                        // Reassigning Auxiliary makes the selection show the new name and rewrites
                        // the same id into VideoContent.
                        Auxiliary = xmlPtzNameAndId;
                    }
                    else
                    {
                        m_auxiliaries[Auxiliary.Id] = xmlPtzNameAndId;
                        Auxiliary = xmlPtzNameAndId;
                    }
                    // Persists the renamed entity through the entity manager.
                    Proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// 当菜单按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">控制按钮对象</param>
        /// <param name="e">消息事件</param>
        private void OnButtonMenuClicked(object sender, EventArgs e)
        {
            // Without content there is nothing to send the menu command to.
            if (m_content == null)
            {
                return;
            }

            // The toggle state selects MenuOpen or MenuClose; both arguments are unused and passed
            // as 0.
            m_content.ControlPTZ(m_btnMenu.IsChecked == true ? VideoPTZCommand.MenuOpen : VideoPTZCommand.MenuClose, 0, 0);

            // While the menu toggle is checked, the LCD shows the menu message ahead of any lock
            // message.
            UpdateLcdDisplay();
        }

        /// <summary>
        /// 当预置选项按钮被按下时触发事件
        /// </summary>
        /// <param name="sender">控制按钮对象</param>
        /// <param name="e">鼠标实践对象</param>
        private void OnButtonPresetMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only ButtonBase senders arm the long press; any other sender leaves m_pressedButton
            // null and the timer idle.
            m_pressedButton = sender as ButtonBase;

            if (m_pressedButton != null)
            {
                // If the button is still held when the two-second timer ticks,
                // OnTimerEditPresetTick edits that preset.
                m_timerPresets.Start();
            }
        }

        /// <summary>
        /// 当预置选项按钮被弹起时触发事件
        /// </summary>
        /// <param name="sender">控制按钮对象</param>
        /// <param name="e">鼠标实践对象</param>
        private void OnButtonPresetMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing before the tick cancels the edit, so a short click only performs the
            // button's go-to-preset command.
            m_pressedButton = null;
            m_timerPresets.Stop();
        }

        /// <summary>
        /// 当独立命令控制按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">控制按钮对象</param>
        /// <param name="e">鼠标实践对象</param>
        private void OnButtonSpecificCommandClicked(object sender, EventArgs e)
        {
            // The indexer is unboxed directly, so this expects m_content to be set and to hold a
            // Guid under "CameraGuid". It also refreshes m_boCamera as a side effect.
            var guidCamera = (Guid)m_content["CameraGuid"];
            m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(guidCamera);

            if (m_boCamera != null)
            {
                if (m_boCamera.IsPtz)
                {
                    using (var ptzSpecificDialog = new PtzSpecificDialog())
                    {
                        // A camera without capabilities passes product code 0 to the dialog along
                        // with its PTZ protocol.
                        var productCode = m_boCamera.PTZCapabilities == null ? 0 : m_boCamera.PTZCapabilities.ProductCode;
                        ptzSpecificDialog.Initialize(Workspace, m_boCamera.PtzProtocol, productCode);
                        ptzSpecificDialog.Owner = Workspace.ActiveMonitor.Window;
                        // The handler is attached only for the modal dialog's lifetime. Each
                        // command the dialog raises is forwarded to the content, and the handler
                        // is detached before the using block disposes the dialog.
                        ptzSpecificDialog.PtzSpecificCommand += OnPtzSpecificCommand;
                        ptzSpecificDialog.ShowDialog();
                        ptzSpecificDialog.PtzSpecificCommand -= OnPtzSpecificCommand;
                    }
                }
            }
        }

        /// <summary>
        /// 当折叠按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">折叠按钮</param>
        /// <param name="e">事件参数</param>
        private void OnClickCollapse(object sender, EventArgs e)
        {
            // Only the collapse arrow icon and tooltip change here; UpdateAdvancedControls reads
            // the toggle's checked state.
            UpdateAdvancedControls();
        }

        /// <summary>
        /// 当返回预置按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">控制按钮对象</param>
        /// <param name="e">路由事件参数</param>
        private void OnGoToPresetClick(object sender, RoutedEventArgs e)
        {
            // Requires both a camera and a selection, then calls the entity directly rather than
            // going through the command manager.
            if (m_boCamera == null || Preset == null)
            {
                return;
            }

            m_boCamera.GotoPreset(Preset.Id);
        }

        /// <summary>
        /// 当云台锁定所有者改变时触发事件
        /// </summary>
        /// <param name="sender">所有者</param>
        /// <param name="e">事件参数</param>
        private void OnPtzLockOwnerChanged(object sender, EventArgs e)
        {
            // The owner is refreshed before the LCD, because UpdateLcdDisplay reads IsPtzLocked,
            // PtzLockOwner and PtzLockOwnerApp.
            UpdatePtzLockOwner();
            UpdateLcdDisplay();
        }

        /// <summary>
        /// 当独立命令被执行时触发事件
        /// </summary>
        /// <param name="sender">命令执行对象</param>
        /// <param name="e">事件对象</param>
        private void OnPtzSpecificCommand(object sender, PtzSpecificCommandEventsArgs e)
        {
            // The dialog's two arguments go unchanged into a SpecificCommand; without content the
            // command is dropped.
            m_content?.ControlPTZ(VideoPTZCommand.SpecificCommand, e.Arg1, e.Arg2);
        }

        /// <summary>
        /// 当记录选项按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void OnRecordPatternClick(object sender, EventArgs e)
        {
            // Only flips the flag; the recording itself is started by m_btnRecordPattern's command
            // and stopped in OnRunPatternClick.
            IsRecordingPattern = !IsRecordingPattern;
        }

        /// <summary>
        /// 当重命名选项被单击时触发事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void OnRenamePatternClick(object sender, EventArgs e)
        {
            // Same dialog flow as the auxiliary rename. The actual rename, including its no-op on
            // an unchanged name, happens in RenamePattern.
            if (m_boCamera != null)
            {
                var renameWindow = new Lantedor.Platform.Windows.Controls.Rename.RenameWindow
                {
                    Owner = Workspace.ActiveMonitor.Window,
                    ShowInTaskbar = false,
                    Title = TLanguage.GetString(1509),
                    NameText = Pattern.Name,
                    ActionText = TLanguage.GetString(187)
                };

                renameWindow.Initialize(Workspace);
                if (renameWindow.ShowDialog() == true)
                {
                    // Runs only when the dialog is confirmed.
                    RenamePattern(Pattern, renameWindow.NameText);
                }
            }
        }

        /// <summary>
        /// 当预置轨道被重命名时触发事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void OnRenamePresetTourClick(object sender, EventArgs e)
        {
            // Confirmed names are handed to RenamePresetTour, which also guards against empty
            // lists and negative ids.
            if (m_boCamera != null)
            {
                var renameWindow = new Lantedor.Platform.Windows.Controls.Rename.RenameWindow
                {
                    Owner = Workspace.ActiveMonitor.Window,
                    ShowInTaskbar = false,
                    Title = TLanguage.GetString(13272),
                    NameText = PresetTour.Name,
                    ActionText = TLanguage.GetString(187)
                };

                renameWindow.Initialize(Workspace);
                if (renameWindow.ShowDialog() == true)
                {
                    RenamePresetTour(PresetTour, renameWindow.NameText);
                }
            }
        }

        /// <summary>
        /// 当 "停止所有巡逻 "事件被触发时的回调函数
        /// 该函数将调用相关命令
        /// </summary>
        /// <param name="sender">支持此功能的云台</param>
        /// <param name="e">调用参数</param>
        private void OnStopAllPresetToursClick(object sender, EventArgs e)
        {
            // Takes no tour id: the camera entity is asked to stop preset touring in general, and
            // nothing happens without a camera.
            m_boCamera?.StopPresetTour();
        }

        /// <summary>
        /// 当运行选项被单击时触发事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void OnRunPatternClick(object sender, RoutedEventArgs e)
        {
            // One button, two roles: while recording it ends the recording, otherwise it runs the
            // selected pattern.
            if (Pattern == null)
            {
                return;
            }

            if (IsRecordingPattern)
            {
                var cmdContext = new CommandContext(Pattern.Id);
                // The stop command runs only if the command manager says it can execute, using the
                // pattern id as the command context.
                if (Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.PtzStopRecordingPattern, cmdContext, CurrentData).CanExecute)
                {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzStopRecordingPattern, cmdContext, CurrentData);
                }

                // The flag is cleared even when the stop command could not execute, so the button
                // reverts to run mode.
                IsRecordingPattern = false;
            }
            else
            {
                if (m_boCamera != null)
                {
                    // Running a pattern requires a resolved camera; otherwise the click does
                    // nothing.
                    m_boCamera.StartPattern(Pattern.Id);
                }
            }
        }

        /// <summary>
        /// 当开始预置轨道选项被选中时触发事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void OnStartPresetTourClick(object sender, RoutedEventArgs e)
        {
            if (PresetTour == null)
            {
                return;
            }

            // Starts the selected tour by id on the camera entity, if one is resolved.
            m_boCamera?.StartPresetTour(PresetTour.Id);
        }

        /// <summary>
        /// 当保存当前预置选项按钮被单击时触发事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void OnSavePresetClick(object sender, RoutedEventArgs e)
        {
            // Set to true only when the rename dialog is cancelled; the save below runs only while
            // it is false.
            bool saveCommandRequested = false;

            if (Preset == null)
            {
                return;
            }

            // With rename permission, saving first asks for a name: confirm renames and then
            // saves, cancel skips both. Without permission the preset is saved directly under its
            // current name.
            if (RenamePresetSupported)
            {
                using (var renameWindow = new Lantedor.Platform.Windows.Controls.Rename.RenameWindow())
                {
                    renameWindow.Initialize(Workspace);
                    renameWindow.Owner = Workspace.ActiveMonitor.Window;
                    renameWindow.Title = TLanguage.GetString(3329);
                    renameWindow.ActionText = TLanguage.GetString(2258);
                    renameWindow.NameText = Preset.Name;
                    bool? showDialog = renameWindow.ShowDialog();
                    // Equivalent to ShowDialog() == true; false and null both count as cancel.
                    if (showDialog.HasValue && showDialog.Value)
                    {
                        RenamePreset(Preset, renameWindow.NameText);
                    }
                    else
                    {
                        saveCommandRequested = true; // don't perform save
                    }
                }
            }

            if (!saveCommandRequested)
            {
                // Evaluation is given the raw preset id, while execution gets it wrapped in a
                // CommandContext; PtzSetPreset stores the camera's current position under that id.
                var saveResult = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.PtzSetPreset, Preset.Id, CurrentData);
                if (saveResult.CanExecute)
                {
                    CommandContext cmdContext = new CommandContext(Preset.Id);
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzSetPreset, cmdContext, CurrentData);
                }
            }
        }

        /// <summary>
        /// 当选定的状态更改为无内容循环状态时触发事件
        /// </summary>
        /// <param name="sender">tile 状态</param>
        /// <param name="e">事件参数</param>
        private void OnSelectedStateIsContentCyclingChanged(object sender, EventArgs e)
        {
            // Cycling changes only affect control enablement, so only UpdateControls runs.
            UpdateControls();
        }

        /// <summary>
        /// 当预置选项编辑状态消息到达时触发事件
        /// </summary>
        /// <param name="sender">定时器</param>
        /// <param name="e">时间参数</param>
        private void OnTimerEditPresetTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot: a button held for longer than two seconds
            // still edits only once.
            m_timerPresets.Stop();

            if (m_pressedButton != null)
            {
                // The button's Content must convert to an int; that number is sent as the preset
                // to edit.
                int presetId = Convert.ToInt32(m_pressedButton.Content);
                bool editSucceeded = EditPreset(presetId);
                m_presetTooltip.PlacementTarget = m_pressedButton;
                // Closing first forces the tooltip to reopen at the new PlacementTarget. It ends
                // up open only when EditPreset sent the command.
                m_presetTooltip.IsOpen = false;
                m_presetTooltip.IsOpen = editSucceeded;
                // Clearing the held button means the later mouse-up only stops the already stopped
                // timer.
                m_pressedButton = null;
            }
        }

        /// <summary>
        /// 当控制的目标视频模式发生改变时触发事件
        /// </summary>
        /// <param name="sender">PTZ控制目标</param>
        /// <param name="e">事件参数</param>
        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            // A change of video mode, such as leaving live, reruns UpdateAll, which shows or hides
            // the widget.
            UpdateAll();
        }

        /// <summary>
        /// 当控件显示状态改变时触发事件
        /// </summary>
        private void OnWidgetVisibilityChanged()
        {
            //Margin property animations are known to have a serious performance impact, so it is avoided as much as possible
            if (WidgetVisible)
            {
                //No need to update, we know the requested margin is the same as the current margin.
                if (m_margin != NO_MARGIN)
                {
                    // Restores the margin saved when the widget was hidden; a saved zero margin
                    // needs no assignment, since it is already zero. For example, (4,2,4,2) is
                    // saved on hide and put back on show.
                    Margin = m_margin;
                }
            }
            else
            {
                // The current margin is saved before zeroing, so the show path can put it back.
                m_margin = Margin;
                Margin = NO_MARGIN;
            }
        }
        #endregion

        #region Private Methods and Operators
        /// <summary>
        /// 编辑替换选项
        /// </summary>
        /// <param name="preset">替换选项的ID</param>
        /// <returns>表示是否编辑成功的值</returns>
        private bool EditPreset(int preset)
        {
            // Returns false without content or without the EditPtzPreset privilege. True means
            // only that the PresetEdit command was sent, with the preset number as first argument.
            if (m_content == null)
            {
                return false;
            }

            //Make sure we can edit presets in this camera.
            if (!Workspace.Privileges.HasPrivilege(m_content.Camera, Privilege.EditPtzPreset))
            {
                return false;
            }

            m_content.ControlPTZ(VideoPTZCommand.PresetEdit, preset, 0);
            return true;
        }

        /// <summary>
        /// 重命名动作
        /// </summary>
        /// <param name="pattern">当前选项</param>
        /// <param name="newName">新的选项名称</param>
        private void RenamePattern(XmlPtzNameAndId pattern, string newName)
        {
            // An unchanged name causes no driver call, list change or datastore write.
            if (pattern.Name == newName)
            {
                return;
            }

            // The driver update comes first, then the UI list, then the datastore.
            m_boCamera.PtzSetPatternName(pattern.Id, newName); //driver update

            // A new object replaces the list item rather than changing it in place, so the
            // ObservableCollection raises a replace notification for bound views.
            var xmlNameAndId = new XmlPtzNameAndId { Id = pattern.Id, Name = newName }; //ui update

            // The list index is the Id, minus 1 when the list starts at id 1. For example, pattern
            // ids 1 to 5 put Id 4 at index 3. The method expects a non-empty list.
            if (m_patterns[0].Id == 1)//some drivers have their options start from 0, some start at 1
            {
                m_patterns[pattern.Id - 1] = xmlNameAndId;
                // Setting Pattern reselects the renamed item and rewrites its id into
                // VideoContent.
                Pattern = xmlNameAndId;
            }
            else
            {
                m_patterns[pattern.Id] = xmlNameAndId;
                Pattern = xmlNameAndId;
            }

            // SafeUpdateDS persists the rename after both driver and UI are updated.
            Proxy.EntityManager.SafeUpdateDS();//datastore update
        }

        /// <summary>
        /// 重命名选项
        /// </summary>
        /// <param name="preset">当前选项</param>
        /// <param name="newName">新的选项名称</param>
        private void RenamePreset(XmlPtzNameAndId preset, string newName)
        {
            // Same sequence as RenamePattern, plus a tooltip refresh, since preset buttons show
            // preset names.
            if (preset.Name == newName)
            {
                return;
            }

            m_boCamera.PtzSetPresetName(preset.Id, newName); //driver update

            var xmlNameAndId = new XmlPtzNameAndId { Id = preset.Id, Name = newName }; //ui update

            if (m_presets[0].Id == 1)//some drivers have their options start from 0, some start at 1
            {
                // The slot is located from the Preset property's Id. From OnSavePresetClick this
                // is the same object passed in as preset.
                m_presets[Preset.Id - 1] = xmlNameAndId;
                Preset = xmlNameAndId;
            }
            else
            {
                m_presets[Preset.Id] = xmlNameAndId;
                Preset = xmlNameAndId;
            }

            // Rebuilds the button tooltips so the renamed preset's button shows the new name.
            UpdatePresetButtonsTooltips();
            Proxy.EntityManager.SafeUpdateDS(); //datastore update
        }

        /// <summary>
        /// 重命名选项
        /// </summary>
        /// <param name="presetTour">当前选项</param>
        /// <param name="newName">新的选项名称</param>
        private void RenamePresetTour(XmlPtzNameAndId presetTour, string newName)
        {
            // An unchanged name leaves the driver, UI and datastore untouched.
            if (presetTour.Name == newName)
            {
                return;
            }

            m_boCamera.PtzSetPresetTourName(presetTour.Id, newName); //driver update

            var xmlNameAndId = new XmlPtzNameAndId { Id = presetTour.Id, Name = newName }; //ui update

            // The UI and datastore are updated only for a non-empty list and a non-negative id;
            // otherwise only the driver name changes.
            if (m_presetTours.Count > 0 && presetTour.Id >= 0)
            {
                // The minus-one offset applies only when the list starts at 1 and the id is at
                // least 1. With ids 1 to 3 and Id 2, index 1 is replaced; with ids 0 to 2 and Id
                // 2, index 2.
                if (m_presetTours[0].Id == 1 && presetTour.Id >= 1)//some drivers have their options start from 0, some start at 1
                {
                    m_presetTours[presetTour.Id - 1] = xmlNameAndId;
                    PresetTour = xmlNameAndId;
                }
                else
                {
                    m_presetTours[presetTour.Id] = xmlNameAndId;
                    PresetTour = xmlNameAndId;
                }
                Proxy.EntityManager.SafeUpdateDS();//datastore update
            }
        }

        /// <summary>
        /// 设置选项数据
        /// </summary>
        /// <param name="dependencyProperty">选项数据</param>
        /// <param name="optionValue">选项数据</param>
        private void SetPtzOption(DependencyProperty dependencyProperty, XmlPtzNameAndId optionValue)
        {
            //We can only update the content we are bound to
            //In certain cases (special layouts), this PTZ widget is used to control one content while bound to another.
            if (CurrentData is VideoContent videoContent)
            {
                //Get id of option
                var optionId = optionValue?.Id ?? -1;

                // Dispatches on which dependency property changed and stores the option id in the
                // matching VideoContent field. UpdatePtzOptions later reads these fields to
                // restore the selection; a null option would store -1.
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
                else if (dependencyProperty == PresetTourProperty)
                {
                    videoContent.PtzPresetTourId = optionId;
                }
            }
        }

        /// <summary>
        /// 订阅内容
        /// </summary>
        /// <param name="content">支持此功能的云台</param>
        private void SubscribeContent(IVideoContent content)
        {
            // Null content is ignored. Each subscription here has a matching removal in
            // UnsubscribeContent, so the two must stay paired.
            if (content != null)
            {
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.PtzLockOwnerChanged += OnPtzLockOwnerChanged;
            }
        }

        /// <summary>
        /// 退订内容
        /// </summary>
        /// <param name="content">支持此功能的云台</param>
        private void UnsubscribeContent(IVideoContent content)
        {
            // Called with the previous content before m_content is replaced, and from Dispose.
            if (content != null)
            {
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.PtzLockOwnerChanged -= OnPtzLockOwnerChanged;
            }
        }

        /// <summary>
        /// 更新选项
        /// </summary>
        private void UpdateAdvancedControls()
        {
            // A checked collapse toggle shows the up arrow with one localized tooltip; unchecked
            // shows the down arrow with another.
            if (m_btnCollapse.IsChecked == true)
            {
                m_imgCollapse.Source = ImageProvider.GetImageSource(Images.SmallImage.SmallUp);
                m_btnCollapse.ToolTip = TLanguage.GetString(1204);
            }
            else
            {
                m_imgCollapse.Source = ImageProvider.GetImageSource(Images.SmallImage.SmallDown);
                m_btnCollapse.ToolTip = TLanguage.GetString(1203);
            }
        }

        /// <summary>
        /// 更新全部
        /// </summary>
        private void UpdateAll()
        {
            // Any exception while resolving the camera or reading capabilities is swallowed.
            // UpdateLcdDisplay below still runs, so the LCD text is refreshed either way.
            try
            {
                // Every refresh resets the menu toggle and recording flag, so a newly shown
                // content starts with the menu unchecked and not recording.
                m_btnMenu.IsChecked = false;
                IsRecordingPattern = false;

                if (m_content != null)
                {
                    // Only live video shows the widget. Other modes set WidgetVisible to false,
                    // which collapses the margin and skips the capability refresh.
                    if (m_content.VideoMode == VideoMode.Live)
                    {
                        // GetValueOrDefault avoids the unboxing cast used elsewhere when
                        // "CameraGuid" is absent.
                        var guidCamera = m_content.GetValueOrDefault<Guid>("CameraGuid");
                        m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(guidCamera);

                        // Order: control enablement, then option lists and flags, then lock owner,
                        // and only then is the widget made visible.
                        UpdateControls();
                        UpdatePtzControlsAccordingToCapabilities();
                        UpdatePtzLockOwner();
                        WidgetVisible = true;
                    }
                    else
                    {
                        WidgetVisible = false;
                    }
                }
                else
                {
                    // With no content the camera reference is dropped, but WidgetVisible and the
                    // option lists keep their previous values.
                    m_boCamera = null;
                }
            }
            catch
            {
                // DO NOTHING
            }

            UpdateLcdDisplay();
        }

        /// <summary>
        /// 更新控件
        /// </summary>
        private void UpdateControls()
        {
            // Capabilities default to unsupported, while speed control defaults to supported.
            // Without capability data the four move flags stay false, so the slider is disabled
            // anyway.
            var panTiltSupported = false;
            var irisMoveSupported = false;
            var zoomSupported = false;
            var focusSupported = false;

            // able to control the camera?
            var canControlCamera = false;

            var speedControlSupported = true;
            if (m_content != null)
            {
                // All controls below also need the BasicPtzOperations privilege on the content's
                // camera.
                canControlCamera = Workspace.Privileges.HasPrivilege(m_content.Camera, Privilege.BasicPtzOperations);
                // The camera is looked up by m_content.Camera here, not by the "CameraGuid" value
                // used elsewhere.
                var camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
                if (camera != null)
                {
                    var ptzCapabilities = camera.PTZCapabilities;
                    if (ptzCapabilities != null)
                    {
                        focusSupported = ptzCapabilities.IsSupportedCommand(PtzCommandType.Focus);
                        panTiltSupported = ptzCapabilities.IsSupportedCommand(PtzCommandType.Pan);
                        zoomSupported = ptzCapabilities.IsSupportedCommand(PtzCommandType.Zoom);
                        irisMoveSupported = ptzCapabilities.IsSupportedCommand(PtzCommandType.Iris);
                        speedControlSupported = ptzCapabilities.PtzSpeedControlSupported;
                    }
                }
            }

            // For example, with the privilege, pan supported and speed control unsupported, the
            // slider is disabled but the wheel stays enabled.
            m_sliderSpeed.IsEnabled = canControlCamera && speedControlSupported && (focusSupported || panTiltSupported || zoomSupported || irisMoveSupported);
            // The wheel needs focus or pan-tilt; zoom or iris support alone does not enable it.
            m_ptzWheel.IsEnabled = canControlCamera && (focusSupported || panTiltSupported);

            // Also refreshes the collapse arrow to match the toggle.
            UpdateAdvancedControls();
        }

        private void UpdateLcdDisplay()
        {
            // The named text block may not exist yet, in which case nothing is shown.
            if (m_textblockPtzMode != null)
            {
                string newMode = string.Empty;
                // Precedence: the open menu message first, then the lock message, then the default
                // message.
                if (m_btnMenu.IsChecked == true)
                {
                    newMode = TLanguage.GetString(6691);
                }
                else if (IsPtzLocked)
                {
                    // When the owning application's name is known, the format gets both user and
                    // application; otherwise a shorter format gets only the user.
                    newMode = !string.IsNullOrEmpty(PtzLockOwnerApp) ? string.Format(TLanguage.GetString(7087), PtzLockOwner, PtzLockOwnerApp) : string.Format(TLanguage.GetString(6787), PtzLockOwner);
                }
                else
                {
                    newMode = TLanguage.GetString(3574);
                }

                m_textblockPtzMode.Text = newMode;
            }
        }

        /// <summary>
        /// 更新预置选项提示
        /// </summary>
        private void UpdatePresetButtonsTooltips()
        {
            // Only as many tooltips as there are both buttons and presets are considered. With no
            // presets, no tooltip is touched.
            var nbOfButtons = Math.Min(m_presetButtons.Count, m_presets.Count);

            if (nbOfButtons > 0)
            {
                //Some drivers start numbering at 1
                int indexOffset = m_presets[0].Id;
                // The loop maps the button at index k to the preset whose Id is k. With ids 1 to
                // 20 and eight buttons, buttons 1 to 7 get presets 1 to 7 and button 0 is left as
                // it is. With ids 0 to 5, buttons 0 to 5 get presets 0 to 5.
                for (int i = 0; i < nbOfButtons - indexOffset; i++)
                {
                    var presetButton = m_presetButtons[i + indexOffset];
                    var xmlPreset = m_presets[i];
                    presetButton.ToolTip = xmlPreset.Name;
                }
            }
        }

        /// <summary>
        /// 更新功能控制控件
        /// </summary>
        private void UpdatePtzControlsAccordingToCapabilities()
        {
            // Stays null unless a PTZ camera with capabilities is found. The block at the end keys
            // off that null to empty the lists.
            IPTZCapabilities ptzCapabilities = null;
            if (m_content != null)
            {
                //Get IBOCamera from the UI
                var guidCamera = (Guid)m_content["CameraGuid"];
                // Re-resolves the camera from the content's "CameraGuid", which must hold a Guid
                // because of the direct cast above.
                m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(guidCamera);

                if (m_boCamera != null)
                {
                    // Non-PTZ cameras fall through to the clearing path below.
                    if (m_boCamera.IsPtz)
                    {
                        ptzCapabilities = m_boCamera.PTZCapabilities;

                        if (ptzCapabilities != null)
                        {
                            //Update the UI based on the content (and drivers when offline) capabilities
                            m_auxiliaries.Clear();
                            // All four lists are emptied before refilling, so removed or
                            // renumbered items never linger.
                            m_patterns.Clear();
                            m_presets.Clear();
                            m_presetTours.Clear();

                            // The loop bound is the base plus the count. For example, AuxBase 1
                            // and NumberOfAux 4 give ids 1 to 4, each named by the camera entity.
                            // The same pattern is used for the other three lists.
                            var nbOfAuxiliaries = ptzCapabilities.AuxBase + ptzCapabilities.NumberOfAux;
                            for (var i = ptzCapabilities.AuxBase; i < nbOfAuxiliaries; i++)
                            {
                                var xmlNameAndId = new XmlPtzNameAndId { Name = m_boCamera.PtzGetAuxName(i), Id = i };
                                m_auxiliaries.Add(xmlNameAndId);
                            }

                            // Pattern ids run from PatternBase up to PatternBase + NumberOfPattern
                            // - 1, in ascending order.
                            var nbOfPatterns = ptzCapabilities.PatternBase + ptzCapabilities.NumberOfPattern;
                            for (var i = ptzCapabilities.PatternBase; i < nbOfPatterns; i++)
                            {
                                var xmlNameAndId = new XmlPtzNameAndId { Name = m_boCamera.PtzGetPatternName(i), Id = i };
                                m_patterns.Add(xmlNameAndId);
                            }

                            // Preset ids run from PresetBase upward. A base of 0 or 1 is what the
                            // preset tooltip mapping and RenamePreset expect.
                            var nbOfPresets = ptzCapabilities.PresetBase + ptzCapabilities.NumberOfPresets;
                            for (var i = ptzCapabilities.PresetBase; i < nbOfPresets; i++)
                            {
                                var xmlNameAndId = new XmlPtzNameAndId { Name = m_boCamera.PtzGetPresetName(i), Id = i };
                                m_presets.Add(xmlNameAndId);
                            }

                            // Tour ids run from PresetTourBase upward; RenamePresetTour guards its
                            // index for both bases.
                            var nbOfPresetTours = ptzCapabilities.PresetTourBase + ptzCapabilities.NumberOfPresetTours;
                            for (var i = ptzCapabilities.PresetTourBase; i < nbOfPresetTours; i++)
                            {
                                var xmlNameAndId = new XmlPtzNameAndId { Name = m_boCamera.PtzGetPresetTourName(i), Id = i };
                                m_presetTours.Add(xmlNameAndId);
                            }

                            // Tooltips are refreshed now that the presets list is rebuilt.
                            UpdatePresetButtonsTooltips();

                            // PTZ options
                            AuxiliarySupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.UsePtzAuxiliaries) &&
                                (ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineSetAux) || ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineClearAux));
                            // Each option flag requires IsSecurityCenterCompact to be false plus a
                            // camera privilege, and most also need at least one supporting
                            // capability. Presets additionally need NumberOfPresets above zero.
                            PresetSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.UsePtzPresets) &&
                                (ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineSetPreset) || ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineClearPreset)) && ptzCapabilities.NumberOfPresets > 0;
                            // Renaming auxiliaries depends only on the edition flag and the
                            // SetPtzAuxiliaries privilege, not on capabilities.
                            RenameAuxiliariesSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.SetPtzAuxiliaries);
                            // EditPtzPreset is also what EditPreset checks for long-press editing.
                            RenamePresetSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.EditPtzPreset);
                            PatternSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.UsePtzPatterns) &&
                                (ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineClearPattern) || ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineRunPattern) || ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineRecordPattern));
                            // Preset tours are gated by the UsePtzPatterns privilege, together
                            // with run or stop tour support.
                            PresetTourSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.UsePtzPatterns) &&
                                (ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineRunPresetTour) || ptzCapabilities.IsSupportedCommand(PtzCommandType.DefineStopPresetTour));
                            // Both the pattern and the preset tour rename flags rely on the
                            // SetPtzPattern privilege.
                            RenamePatternSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.SetPtzPattern);
                            RenamePresetTourSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.SetPtzPattern);
                            // Shows the specific-command button only when the camera reports
                            // support for Specific commands.
                            SpecificSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.UseSpecificCommands) &&
                                ptzCapabilities.IsSupportedCommand(PtzCommandType.Specific);
                            // The menu toggle needs the TogglePtzMenu privilege and open/close
                            // menu support.
                            MenuSupported = !FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && Workspace.Privileges.HasPrivilege(guidCamera, Privilege.TogglePtzMenu) &&
                                ptzCapabilities.IsSupportedCommand(PtzCommandType.MenuOpenClose);

                            // Must run after the flags above, because UpdatePtzOptions restores a
                            // selection only for supported option kinds.
                            UpdatePtzOptions();
                        }
                    }
                }
            }

            // This path is taken with no content, no camera, a non-PTZ camera or no capabilities.
            // The auxiliary, pattern and preset lists are then emptied.
            if (ptzCapabilities == null)
            {
                //UI must be cleared when there are no capabilities to inspect.
                m_auxiliaries.Clear();
                m_patterns.Clear();
                m_presets.Clear();
                UpdatePresetButtonsTooltips();
            }
        }

        /// <summary>
        /// 更新PTZ的所有者
        /// </summary>
        private void UpdatePtzLockOwner()
        {
            // Defaults describe an unlocked camera with no owner names. They are written even when
            // unlocked, so names from an earlier lock are cleared.
            bool isLocked = false;
            string ownerUser = String.Empty;
            string ownerApp = String.Empty;

            if (m_content != null && m_content.IsPtzLocked)
            {
                isLocked = true;
                // Resolves the lock owner's entity to get its name.
                IBOEntity ownerEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_content.PtzLockOwner);
                if (ownerEntity != null)
                {
                    ownerUser = ownerEntity.Name;
                }
                else
                {
                    // When the owner entity cannot be resolved, one of two localized placeholders
                    // is used, depending on whether the content's entity is federated.
                    IBOEntity contentEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_content.EntityGuid);
                    if (contentEntity != null && contentEntity.IsFederated)
                    {
                        ownerUser = TLanguage.GetString(10847);
                    }
                    else
                    {
                        ownerUser = TLanguage.GetString(7875);
                    }
                }

                // The application name is filled only when its entity resolves; an empty name
                // selects the shorter LCD message.
                IBOEntity ownerAppEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_content.PtzLockOwnerApp);
                if (ownerAppEntity != null)
                {
                    ownerApp = ownerAppEntity.Name;
                }
            }

            // All three values are written together at the end, so UpdateLcdDisplay never sees a
            // mix of old and new state.
            IsPtzLocked = isLocked;
            PtzLockOwner = ownerUser;
            PtzLockOwnerApp = ownerApp;
        }

        /// <summary>
        /// 更新云台选项
        /// </summary>
        private void UpdatePtzOptions()
        {
            // Only the content of the live video cell should be bound with Data property to the Ptz Toolbar
            if (CurrentData is VideoContent videoContent)
            {
                // Restores the selected auxiliary from the id stored in VideoContent. The item
                // must match both that id and the camera's current name for it; otherwise the
                // first item is used, or null for an empty list.
                if (AuxiliarySupported)
                {
                    var auxiliaryId = videoContent.PtzAuxiliaryId;
                    //Lookup the name of the current auxiliary
                    var name = m_boCamera.PtzGetAuxName(auxiliaryId);

                    //Lookup the XmlPtzNameAndId associated with the current auxiliary
                    var curXmlPtzNameAndId = m_auxiliaries.SingleOrDefault(item => item.Name == name && item.Id == auxiliaryId);

                    //Update the UI
                    Auxiliary = curXmlPtzNameAndId ?? m_auxiliaries.FirstOrDefault();
                }

                // Ids are unique in each list as built, so SingleOrDefault finds at most one
                // match. For example, a stored PtzPatternId of -1 matches nothing, and the first
                // pattern is selected.
                if (PatternSupported)
                {
                    var patternId = videoContent.PtzPatternId;
                    //Lookup the name of the current pattern
                    var name = m_boCamera.PtzGetPatternName(patternId);

                    //Lookup the XmlPtzNameAndId associated with the current pattern
                    var curXmlPtzNameAndId = m_patterns.SingleOrDefault(item => item.Name == name && item.Id == patternId);

                    //Update the UI
                    Pattern = curXmlPtzNameAndId ?? m_patterns.FirstOrDefault();
                }

                // Setting Preset triggers SetPtzOption, which writes the chosen id back. A stored
                // -1 with presets 1 to 8 therefore becomes 1 in VideoContent.
                if (PresetSupported)
                {
                    var presetId = videoContent.PtzPresetId;
                    //Lookup the name of the current preset
                    var name = m_boCamera.PtzGetPresetName(presetId);

                    //Lookup the XmlPtzNameAndId associated with the current preset
                    var curXmlPtzNameAndId = m_presets.SingleOrDefault(item => item.Name == name && item.Id == presetId);

                    //Update the UI
                    Preset = curXmlPtzNameAndId ?? m_presets.FirstOrDefault();
                }

                // Same restore logic for preset tours; a tour renamed elsewhere still matches,
                // since the camera supplies the current name.
                if (PresetTourSupported)
                {
                    var presetTourId = videoContent.PtzPresetTourId;
                    //Lookup the name of the current preset tour
                    var name = m_boCamera.PtzGetPresetTourName(presetTourId);

                    //Lookup the XmlPtzNameAndId associated with the current preset tour
                    var curXmlPtzNameAndId = m_presetTours.SingleOrDefault(item => item.Name == name && item.Id == presetTourId);

                    //Update the UI
                    PresetTour = curXmlPtzNameAndId ?? m_presetTours.FirstOrDefault();
                }
            }
        }
        #endregion
    }
}
