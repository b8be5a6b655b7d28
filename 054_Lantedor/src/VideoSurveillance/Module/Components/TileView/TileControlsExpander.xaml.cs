/*
 * Builds the control strip for a video tile. It tracks the tile's content and shows or hides each
 * button by what that content allows and by how much width is free. It turns clicks into workspace
 * commands or popups. Setting CurrentData detaches from the previous VideoContent, attaches to the
 * new one and recomputes visibility; later mode, speed and loop events queue the same
 * recomputation on the dispatcher. Initialize must run once, after construction and before the
 * buttons are used: it stores the workspace, builds the button-to-menu map that the layout pass
 * and animations read, and starts a timer that refreshes the time text. Buttons that do not fit
 * are collapsed and their paired menu items are shown instead, while Dispose stops that timer and
 * releases the quick archive browser.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Constants;
using Lantedor.Epsilon.Common.Interfaces.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Tiles;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Components.TileWidgets;
using Lantedor.Epsilon.Workspace.Instance.Core.Application;
using Lantedor.Epsilon.Workspace.Instance.Filters;
using Lantedor.Epsilon.Workspace.Instance.ModuleEssentials;
using Lantedor.Epsilon.Workspace.Instance.Services;
using Lantedor.Epsilon.Workspace.Instance.Services.Managers;
using Lantedor.Epsilon.Workspace.Instance.View;
using Lantedor.Epsilon.Workspace.Instance.Widgets;
using Lantedor.Platform.BusinessObjects.EntityAttributes.GData;
using Lantedor.Platform.Common;
using Lantedor.Platform.Windows;
using Lantedor.Platform.Windows.Commands;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Data;
using Lantedor.Platform.Windows.Entities;
using Lantedor.Sentinel.Common.Commands;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Diagnostics;
using Lantedor.Sentinel.Common.Properties;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Extensions;
using Lantedor.Synergis.Common.Interfaces.Helpers;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Tiles.Visuals;
using Lantedor.Synergis.Common.Interfaces.Tiles.Visuals.LayoutContent;
using Lantedor.Synergis.Common.Interfaces.VideoCommon.BusinessObjects;
using Lantedor.Synergis.Tiles.Components;
using Lantedor.Synergis.Tiles.Components.TileWidgets;
using Lantedor.Synergis.Tiles.Components.Visuals;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Tiles.Layouts;
using Lantedor.Synergis.VideoCommon.BusinessObjects;
using Lantedor.Synergis.VideoCommon.Hosting;
using Lantedor.Themes;
using Lantedor.VideoSurveillance.Windows.Controls.Archives;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    /// <summary>
    /// Interaction logic for TileControlsExpander.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public partial class TileControlsExpander : DockPanel, Lantedor.Workspace.IWorkspaceExtension, IDisposable
    {
        #region Constants

        /// <summary>
        /// Minimum width, in device-independent units, charged against the free width for each
        /// shown control; a control wider than this is charged its actual width plus its left and
        /// right margins instead.
        /// </summary>
        private const double ButtonSpaceNeeded = 24;
        /// <summary>
        /// Seconds between ticks of the timer that re-reads the bottom time text.
        /// </summary>
        private const int RelativeTimeRefreshRate = 3;
        /// <summary>
        /// Width held back from the free space: a control is shown only if the remaining width
        /// minus this gap is strictly greater than what the control needs.
        /// </summary>
        private const double WhiteSpaceGap = 20;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Set only by Initialize; the click handlers that check it for null do nothing before that
        /// call, while the play, pause and jump handlers use it directly.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Created on the first stream info click and reused afterwards.
        /// </summary>
        private StreamInfoPopup m_streamInfoPopup;

        #region Quick Archives

        /// <summary>
        /// Created lazily by OpenQuickArchives, with its selection handler attached once at
        /// creation; disposed and cleared in Dispose.
        /// </summary>
        private SimpleQuickArchiveBrowser m_quickArchives;
        /// <summary>
        /// One popup reused for both the time border and the archives button; its placement target
        /// is reset on every open.
        /// </summary>
        private BubblePopup m_popupQuickArchives;

        #endregion Quick Archives

        /// <summary>
        /// Created and started by InitializeRelativeTime; stopped, unhooked and cleared by Dispose.
        /// </summary>
        private DispatcherTimer m_timerRelativeTime;
        /// <summary>
        /// Maps a tile button to the menu item that stands in for it when the button has no room.
        /// It is filled by InitializeDictionary, so it is empty until Initialize runs. Listed
        /// controls absent from it simply collapse when they do not fit.
        /// </summary>
        private readonly Dictionary<FrameworkElement, MenuItem> m_commandsDictionary = new Dictionary<FrameworkElement, MenuItem>();
        private ITimeZoneService m_serviceTimeZone;
        /// <summary>
        /// Controls in the order they claim free width: earlier entries are placed first, so later
        /// ones are the first to be pushed out when the tile narrows.
        /// </summary>
        private readonly List<FrameworkElement> m_sortedControls = new List<FrameworkElement>();

        #endregion Fields

        #region Dependency Properties

        /// <summary>
        /// Changing this property is the only path that swaps the watched VideoContent and rewires
        /// its event handlers.
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty =
            DependencyProperty.Register("CurrentData",
                                        typeof(ITileContent),
                                        typeof(TileControlsExpander),
                                        new PropertyMetadata(null, OnCurrentDataPropertyChanged));

        public ITileContent CurrentData
        {
            get { return (ITileContent)GetValue(CurrentDataProperty); }
            set { SetValue(CurrentDataProperty, value); }
        }

        /// <summary>
        /// Derived from CurrentData in OnCurrentDataChanged: it holds CurrentData when that is a
        /// VideoContent and null otherwise, and every visibility rule reads it.
        /// </summary>
        public static readonly DependencyProperty CurrentVideoContentProperty =
           DependencyProperty.Register("CurrentVideoContent",
                                       typeof(VideoContent),
                                       typeof(TileControlsExpander),
                                       new PropertyMetadata(null));

        public VideoContent CurrentVideoContent
        {
            get { return (VideoContent)GetValue(CurrentVideoContentProperty); }
            set { SetValue(CurrentVideoContentProperty, value); }
        }

        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register("CurrentState", typeof(ControlStates), typeof(TileControlsExpander));

        public ControlStates CurrentState
        {
            get { return (ControlStates)GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }

        /// <summary>
        /// Set by OnPlaybackSpeedChanged; true while the playback speed is strictly between -1 and
        /// 1.
        /// </summary>
        public static readonly DependencyProperty IsInSlowMotionProperty =
           DependencyProperty.Register("IsInSlowMotion", typeof(bool), typeof(TileControlsExpander), new PropertyMetadata(false));

        public bool IsInSlowMotion
        {
            get { return (bool)GetValue(IsInSlowMotionProperty); }
            set { SetValue(IsInSlowMotionProperty, value); }
        }

        /// <summary>
        /// Mirrors the content's IsLooping; updated on mode change and looping change events.
        /// </summary>
        public static readonly DependencyProperty IsLoopingProperty =
          DependencyProperty.Register("IsLooping", typeof(bool), typeof(TileControlsExpander), new PropertyMetadata(false));

        public bool IsLooping
        {
            get { return (bool)GetValue(IsLoopingProperty); }
            set { SetValue(IsLoopingProperty, value); }
        }

        public static readonly DependencyProperty IsExpandedProperty =
          DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TileControlsExpander), new PropertyMetadata(false));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(ITileState), typeof(TileControlsExpander));

        public ITileState State
        {
            get { return (ITileState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        #endregion Dependency Properties

        #region Constructors

        public TileControlsExpander()
        {
            // Must run before the list is filled, since it assigns the named elements that the
            // list adds; before it they are null.
            InitializeComponent();

            // Add here all the button you want the TileControlsExpander to consider when trying to see if the buttons can fit on its actualWidth.
            m_sortedControls.Add(m_btnMoreOptions);
            // Play or pause comes right after the options button, so it keeps its place longer
            // than the buttons below it when width runs short.
            m_sortedControls.Add(m_btnPlayPause);
            m_sortedControls.Add(m_borderTime);
            m_sortedControls.Add(m_btnLive);
            m_sortedControls.Add(m_btnPtz);
            m_sortedControls.Add(m_btnRecord);
            m_sortedControls.Add(m_btnToggleExpand);
            m_sortedControls.Add(m_btnJumpBack);
            m_sortedControls.Add(m_btnJumpForward);
            m_sortedControls.Add(m_btnArchives);
            m_sortedControls.Add(m_btnToggleSlowMotion);
            m_sortedControls.Add(m_btnSpeed);
            m_sortedControls.Add(m_btnToggleLoop);
            m_sortedControls.Add(m_btnAddBookmark);
            m_sortedControls.Add(m_btnSaveSnapshot);
            m_sortedControls.Add(m_btnDigitalZoom);
            m_sortedControls.Add(m_btnStreamInfo);
            m_sortedControls.Add(m_btnExportVideo);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Expects to be called once: on a second call the dictionary Add calls throw
        /// ArgumentException because the keys already exist. The order matters, since
        /// InitializeAnimations walks the dictionary that InitializeDictionary fills, and
        /// InitializeRelativeTime uses the time zone service stored first.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = (IWorkspace)workspace;
            // Handed to the time converter in InitializeRelativeTime.
            m_serviceTimeZone = workspace.Services.Get<ITimeZoneService>();

            m_jogWheelPopup.Initialize(m_workspace);
            InitializeDictionary();
            InitializeAnimations();
            InitializeContextualActions();
            InitializeRelativeTime();
        }

        /// <summary>
        /// Shows each listed control that its content allows and that fits, in list order,
        /// subtracting what it uses from the width left. Example with ActualWidth 100 and 24-wide
        /// controls: the first passes because 100 - 20 = 80 &gt; 24 and leaves 76; the second
        /// passes (56 &gt; 24) and leaves 52; the third passes (32 &gt; 24) and leaves 28; a fourth
        /// fails because 8 is not greater than 24, so it collapses and its menu item is shown.
        /// </summary>
        public void RefreshControlsVisibility()
        {
            double availableWidth = ActualWidth;

            // The loop never stops early, so after a wide control fails, a later narrower one can
            // still take the remaining width.
            for (int i = 0; i < m_sortedControls.Count; ++i)
            {
                var control = m_sortedControls[i];

                if (control == null)
                {
                    continue;
                }

                MenuItem menuButton = null;
                if (m_commandsDictionary.ContainsKey(control))
                {
                    menuButton = m_commandsDictionary[control];
                }

                // Controls the content does not allow are collapsed along with their menu items
                // whatever the width, so they do not appear as overflow items either.
                if (!CanDisplayButton(control))
                {
                    control.Visibility = Visibility.Collapsed;
                    if (menuButton != null)
                    {
                        menuButton.Visibility = Visibility.Collapsed;
                    }
                }
                else if (availableWidth != 0)
                {
                    // This branch runs only when ActualWidth is not 0; before the first layout
                    // pass, allowed controls and their menu items keep whatever visibility they
                    // already had.
                    var buttonMinimalWidth = ButtonSpaceNeeded;
                    // A collapsed control reports an ActualWidth of 0, so it is charged the 24
                    // minimum; a visible 30-wide control with 3-unit margins on each side is
                    // charged 36.
                    if (control.ActualWidth > ButtonSpaceNeeded)
                    {
                        buttonMinimalWidth = control.ActualWidth + control.Margin.Left + control.Margin.Right;
                    }

                    // Strict comparison: with 44 left, 44 - 20 = 24 is not greater than 24, so a
                    // 24-wide control is pushed to its menu item.
                    if (availableWidth - WhiteSpaceGap > buttonMinimalWidth)
                    {
                        control.Visibility = Visibility.Visible;
                        if (menuButton != null)
                        {
                            menuButton.Visibility = Visibility.Collapsed;
                        }

                        // Only shown controls consume width; collapsed ones leave it for the rest
                        // of the list.
                        availableWidth -= buttonMinimalWidth;
                    }
                    else
                    {
                        control.Visibility = Visibility.Collapsed;
                        if (menuButton != null)
                        {
                            menuButton.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides from the current content's mode and state alone, without regard to width.
        /// Returns false for every control when there is no VideoContent, and true for controls not
        /// named below, such as the options, play or pause, expand, bookmark, snapshot, digital
        /// zoom and export buttons.
        /// </summary>
        private bool CanDisplayButton(FrameworkElement button)
        {
            if (CurrentVideoContent == null)
            {
                return false;
            }

            if (Equals(button, m_btnPtz))
            {
                // Only PTZ cameras in live mode get the PTZ button.
                return CurrentVideoContent.IsPtz && CurrentVideoContent.VideoMode == VideoMode.Live;
            }

            if (Equals(button, m_btnRecord))
            {
                return CurrentVideoContent.VideoMode == VideoMode.Live;
            }

            if (Equals(button, m_btnToggleSlowMotion))
            {
                return CurrentVideoContent.VideoMode != VideoMode.Live;
            }

            if (Equals(button, m_btnToggleLoop))
            {
                return CurrentVideoContent.VideoMode != VideoMode.Live;
            }

            if (Equals(button, m_btnLive))
            {
                // Going back to live is offered in non-live modes, but never for video file
                // content.
                return CurrentVideoContent.VideoMode != VideoMode.Live && !(CurrentVideoContent is IVideoFileContent);
            }

            if (Equals(button, m_btnArchives))
            {
                return CurrentVideoContent.VideoMode == VideoMode.Live;
            }

            if (Equals(button, m_borderTime))
            {
                return CurrentVideoContent.VideoMode != VideoMode.Live;
            }

            // Jump back is checked only against pause, so unlike jump forward it can show in live
            // mode.
            if (Equals(button, m_btnJumpBack))
            {
                return !CurrentVideoContent.IsPaused;
            }

            if (Equals(button, m_btnJumpForward))
            {
                return CurrentVideoContent.VideoMode != VideoMode.Live && !CurrentVideoContent.IsPaused;
            }

            if (Equals(button, m_btnSpeed))
            {
                return CurrentVideoContent.VideoMode != VideoMode.Live;
            }

            // Shown whenever the content reports it can show stream statistics, whatever the mode.
            if (Equals(button, m_btnStreamInfo))
            {
                return CurrentVideoContent.CanShowStreamStatistics;
            }

            return true;
        }

        /// <summary>
        /// On the current data changed.
        /// Updates values according to the new current data
        /// </summary>
        private static void OnCurrentDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var expander = d as TileControlsExpander;
            if (expander != null)
            {
                expander.OnCurrentDataChanged();
            }
        }

        private void OnCurrentDataChanged()
        {
            // Unsubscribing before CurrentVideoContent is replaced detaches the handlers from the
            // old content; doing it afterwards would leave the old content calling into this
            // control.
            UnsubscribeVideoContent();
            // Any content that is not a VideoContent leaves this null, which makes
            // CanDisplayButton reject every control.
            CurrentVideoContent = CurrentData as VideoContent;
            SubscribeVideoContent();

            #region Long Static bindings (not changing within this control)

            // These menu items run their commands against CurrentData, so each is repointed
            // whenever the tile content changes.
            m_menuToggleExpand.Context = CurrentData;
            m_menuAddBookmark.Context = CurrentData;
            m_menuExport.Context = CurrentData;
            m_menuSaveSnapshot.Context = CurrentData;
            // we pass this parameter so that the command IsChecked flag is properly updated
            m_menuDigitalZoom.Context = CurrentData;

            if (CurrentVideoContent != null)
            {
                // The digital zoom item also gets the content's tailing flag as its parameter;
                // with no VideoContent the previous parameter stays in place.
                m_menuDigitalZoom.Parameter = CurrentVideoContent.IsTailingActivated;
            }

            m_menuSlowMotion.Context = CurrentData;
            m_menuLoop.Context = CurrentData;
            m_menuClear.Context = CurrentData;

            #endregion Long Static bindings (not changing within this control)

            // Recomputes at once so the button set matches the new content without waiting for a
            // content event.
            RefreshControlsVisibility();
        }

        private void UnsubscribeVideoContent()
        {
            if (CurrentVideoContent != null)
            {
                CurrentVideoContent.VideoModeChanged -= OnVideoChanged;
                CurrentVideoContent.VideoTimeChanged -= OnVideoTimeChanged;
                CurrentVideoContent.PlaybackSpeedChanged -= OnPlaybackSpeedChanged;
                CurrentVideoContent.IsLoopingChanged -= OnVideoIsLoopingChanged;
            }
        }

        private void SubscribeVideoContent()
        {
            if (CurrentVideoContent != null)
            {
                CurrentVideoContent.VideoModeChanged += OnVideoChanged;
                CurrentVideoContent.VideoTimeChanged += OnVideoTimeChanged;
                CurrentVideoContent.PlaybackSpeedChanged += OnPlaybackSpeedChanged;
                CurrentVideoContent.IsLoopingChanged += OnVideoIsLoopingChanged;
            }
        }

        /// <summary>
        /// Example: speeds 0.5, 0 and -0.25 count as slow motion; 1, -1 and 2 do not.
        /// </summary>
        private void OnPlaybackSpeedChanged(object sender, EventArgs e)
        {
            IsInSlowMotion = CurrentVideoContent != null && CurrentVideoContent.PlaybackSpeed < 1 && CurrentVideoContent.PlaybackSpeed > -1;

            // Queued at Background priority rather than run at once, so it runs after pending
            // higher-priority dispatcher work such as layout, when control widths are current.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RefreshControlsVisibility));
        }

        private void OnVideoChanged(object sender, EventArgs e)
        {
            // Re-reads looping here as well as in OnVideoIsLoopingChanged, then queues the
            // visibility pass, since most visibility rules depend on the video mode.
            IsLooping = CurrentVideoContent != null && CurrentVideoContent.IsLooping;

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RefreshControlsVisibility));
        }

        private void OnVideoIsLoopingChanged(object sender, EventArgs e)
        {
            // The menu item's check mark and the IsLooping property are both kept in step with the
            // content.
            m_menuLoop.IsChecked = CurrentVideoContent != null && CurrentVideoContent.IsLooping;
            IsLooping = CurrentVideoContent != null && CurrentVideoContent.IsLooping;

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RefreshControlsVisibility));
        }

        /// <summary>
        /// Runs on every video time change; it only refreshes whether the slow motion menu item is
        /// enabled, from the state's slow motion button and the content's permission.
        /// </summary>
        private void OnVideoTimeChanged(object sender, Boolean e)
        {
            if (CurrentState == null || CurrentVideoContent == null)
            {
                return;
            }

            //Update the custom menu buttons
            m_menuSlowMotion.IsEnabled = CurrentState.ButtonSlowMotion.Enabled && CurrentVideoContent.IsSlowMotionAllowed;
        }

        /// <summary>
        /// Opens the context menu attached to the options button.
        /// </summary>
        private void OnBtnMoreClick(object sender, RoutedEventArgs e)
        {
            m_btnMoreOptions.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Each click builds a new popup and a new PTZ control; the popup is opened before its
        /// content is set.
        /// </summary>
        private void OnBtnPtzClick(object sender, RoutedEventArgs e)
        {
            var bubblePopup = new BubblePopup
            {
                DesiredPosition = BubblePosition.BottomLeft,
                PlacementTarget = (FrameworkElement)sender,
                IsOpen = true
            };

            var simpleVideoControl = new PtzSimpleVideoControl();
            simpleVideoControl.Initialize(m_workspace);

            bubblePopup.BubbleContent = simpleVideoControl;
        }

        /// <summary>
        /// The popup is reused, but Initialize is called on every click and the content and target
        /// are reassigned, so it always reflects the current tile. Handled is set so the click does
        /// not route further up.
        /// </summary>
        private void OnStreamInfoClick(object sender, RoutedEventArgs e)
        {
            if (m_streamInfoPopup == null)
            {
                m_streamInfoPopup = new StreamInfoPopup();
            }

            m_streamInfoPopup.Initialize(m_workspace);
            m_streamInfoPopup.PlacementTarget = sender as FrameworkElement;
            m_streamInfoPopup.VideoContent = CurrentVideoContent;
            m_streamInfoPopup.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// The digital zoom, slow motion, loop, record, snapshot and expand handlers follow one
        /// pattern: when a workspace has been set, run the matching command with CurrentData;
        /// before Initialize they do nothing.
        /// </summary>
        private void OnBtnDigitalZoomClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleDigitalZoom, CurrentData);
            }
        }

        /// <summary>
        /// Like the PTZ popup, a new bookmark popup is built per click; the control gets this
        /// tile's CurrentData so the bookmark applies to it.
        /// </summary>
        private void OnBtnAddBookmarkClick(object sender, RoutedEventArgs e)
        {
            var bubblePopup = new BubblePopup
            {
                DesiredPosition = BubblePosition.BottomLeft,
                PlacementTarget = (FrameworkElement)sender,
                IsOpen = true
            };

            var bookmarkControl = new BookmarkSimpleVideoControl();
            bookmarkControl.Initialize(m_workspace);
            bookmarkControl.CurrentData = CurrentData;
            bubblePopup.BubbleContent = bookmarkControl;
        }

        private void OnBtnToggleSlowMotionClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotion, CurrentData);
            }
        }

        private void OnBtnToggleLoopClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleLoop, CurrentData);
            }
        }

        private void OnButtonRecordClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, CurrentData);
            }
        }

        private void OnBtnSaveSnapshotClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SaveSnapshot, CurrentData);
            }
        }

        private void OnBtnToggleExpandClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleExpandTile, CurrentData);
            }
        }

        /// <summary>
        /// With Ctrl and Shift held, on either side, the click toggles playback of all tiles
        /// through a global command; otherwise only this tile's content is toggled. Relies on
        /// Initialize having set the workspace.
        /// </summary>
        private void OnButtonPlayPauseClick(object sender, RoutedEventArgs e)
        {
            //CTRL + SHIFT + SPACE to pause all tile playback.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPauseAll, null, CommandScope.Global);
            }
            else
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPause, new CommandContext(null), CurrentVideoContent);
            }

            // Marks the routed click handled so it does not bubble to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// Clicking the time text opens quick archives anchored on the time border.
        /// </summary>
        private void OnToggleTimePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenQuickArchives(m_borderTime);
        }

        /// <summary>
        /// Speed is changed through the jog wheel popup, which Initialize prepared.
        /// </summary>
        private void OnButtonSpeedMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_jogWheelPopup.IsOpen = true;
        }

        private void OnButtonJumpBackClick(object sender, RoutedEventArgs e)
        {
            // Jump commands pass an empty command context and the current content; Initialize must
            // have run first.
            m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpBackward, new CommandContext(null), CurrentVideoContent);
        }

        private void OnButtonJumpForwardClick(object sender, RoutedEventArgs e)
        {
            m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpForward, new CommandContext(null), CurrentVideoContent);
        }

        /// <summary>
        /// Switches the content itself to live rather than going through a command; nothing happens
        /// when there is no VideoContent.
        /// </summary>
        private void OnButtonGoToLiveClick(object sender, RoutedEventArgs e)
        {
            if (CurrentVideoContent != null)
            {
                CurrentVideoContent.VideoMode = VideoMode.Live;
            }
        }

        private void OnButtonGoToSpecificTimeClick(object sender, RoutedEventArgs e)
        {
            OpenQuickArchives(m_btnArchives);
        }

        /// <summary>
        /// Opens the quick archives.
        /// </summary>
        private void OpenQuickArchives(FrameworkElement origin)
        {
            // Nothing opens without a VideoContent, since the browser needs its time and camera.
            if (CurrentVideoContent == null)
            {
                return;
            }

            // Created once and kept; subscribing only here keeps the selection handler from being
            // attached more than once.
            if (m_quickArchives == null)
            {
                m_quickArchives = new SimpleQuickArchiveBrowser();
                m_quickArchives.Initialize(m_workspace);
                m_quickArchives.SelectionChanged += OnQuickArchiveSelectionChanged;
            }

            if (m_popupQuickArchives == null)
            {
                m_popupQuickArchives = new BubblePopup
                {
                    DesiredPosition = BubblePosition.BottomLeft,
                    PlacementTarget = origin,
                    BubbleContent = m_quickArchives
                };
            }

            // Reset on every call because the same popup serves both the time border and the
            // archives button.
            m_popupQuickArchives.PlacementTarget = origin;

            // The browser is kept on the calendar day of the current video time; the date is only
            // reassigned when it differs.
            DateTime videoDate = CurrentVideoContent.VideoTime.Date;

            if (m_quickArchives.SelectedDate.Date != videoDate)
            {
                m_quickArchives.SelectedDate = videoDate;
            }

            // A new camera is handed over; for the same camera the list is refreshed only if its
            // last refresh is more than 5 seconds old by UTC. Example: refreshed 3 seconds ago
            // means no refresh, 7 seconds ago means Refresh runs.
            if (m_quickArchives.Camera != CurrentVideoContent.Camera)
            {
                m_quickArchives.Camera = CurrentVideoContent.Camera;
            }
            else if (DateTime.UtcNow - m_quickArchives.LastRefreshTime > TimeSpan.FromSeconds(5))
            {
                m_quickArchives.Refresh();
            }

            m_popupQuickArchives.IsOpen = true;
            // Opening archives also sends StopCycling to the workspace.
            m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopCycling);
        }

        /// <summary>
        /// Applies a picked archive to this tile: it closes the popup, sets the timeline to the
        /// archive's span, adjusts looping and seeks.
        /// </summary>
        private void OnQuickArchiveSelectionChanged(object sender, QuickArchiveBrowserSelectionChangedEventArgs e)
        {
            var archive = e.ArchiveData;

            // A selection without archive data does nothing and leaves the popup open.
            if (archive == null)
            {
                return;
            }

            //If SeekTime is DateTime.MinValue, archive needs to be seeked to beginning 
            var seekTime = e.SeekTime == DateTime.MinValue ? archive.StartTimeUtc : e.SeekTime;

            if (m_popupQuickArchives != null)
            {
                m_popupQuickArchives.IsOpen = false;
            }

            CurrentVideoContent.BeginTime = archive.StartTimeUtc;
            CurrentVideoContent.EndTime = archive.EndTimeUtc;
            // BeginTime and EndTime are both set before the notification so listeners read the new
            // range.
            CurrentVideoContent.NotifyTimelineRangeChanged();

            // If Loop is enabled, check if the seek time is within our selection. If it is, leave loop enabled,
            // otherwise disable it
            if (CurrentVideoContent.IsLooping)
            {
                // Example: with a selection from 10:00 to 10:05, seeking to 10:03 keeps looping
                // and seeking to 10:07 turns it off; both bounds count as inside.
                if (seekTime < CurrentVideoContent.SelectionStart || seekTime > CurrentVideoContent.SelectionEnd)
                {
                    CurrentVideoContent.IsLooping = false;
                }
            }

            // Seek comes last, after the range and looping flag are updated.
            CurrentVideoContent.Seek(seekTime);
        }

        /// <summary>
        /// Gives every button in the dictionary an expand entrance and a shrink exit transition; it
        /// reads the dictionary, so it must follow InitializeDictionary.
        /// </summary>
        private void InitializeAnimations()
        {
            foreach (var control in m_commandsDictionary.Keys)
            {
                Transition.SetEntrance(control, EntranceTransitionType.Expand);
                Transition.SetExit(control, ExitTransitionType.Shrink);
            }
        }

        /// <summary>
        /// Binds each menu item to its workspace command; this needs m_workspace, so it runs after
        /// the workspace is stored.
        /// </summary>
        private void InitializeContextualActions()
        {
            m_menuJumpBack.Initialize(m_workspace, WorkspaceCommands.JumpBackward);
            m_menuJumpForward.Initialize(m_workspace, WorkspaceCommands.JumpForward);
            m_menuToggleExpand.Initialize(m_workspace, WorkspaceCommands.ToggleExpandTile);
            m_menuExport.Initialize(m_workspace, WorkspaceCommands.ExportVideo);
            m_menuAddBookmark.Initialize(m_workspace, WorkspaceCommands.AddBookmark);
            m_menuSaveSnapshot.Initialize(m_workspace, WorkspaceCommands.SaveSnapshot);
            m_menuDigitalZoom.Initialize(m_workspace, WorkspaceCommands.ToggleDigitalZoom);
            m_menuSlowMotion.Initialize(m_workspace, WorkspaceCommands.ToggleSlowMotion);
            m_menuLoop.Initialize(m_workspace, WorkspaceCommands.ToggleLoop);
            m_menuClear.Initialize(m_workspace, WorkspaceCommands.ClearTile);
        }

        /// <summary>
        /// Pairs each button with the menu item shown in its place when it does not fit; Add throws
        /// if this runs twice.
        /// </summary>
        private void InitializeDictionary()
        {
            m_commandsDictionary.Add(m_btnRecord, m_menuRecord);
            m_commandsDictionary.Add(m_btnPtz, m_menuPtz);
            m_commandsDictionary.Add(m_btnToggleSlowMotion, m_menuSlowMotion);
            m_commandsDictionary.Add(m_btnToggleLoop, m_menuLoop);
            m_commandsDictionary.Add(m_btnExportVideo, m_menuExport);
            m_commandsDictionary.Add(m_btnJumpBack, m_menuJumpBack);
            m_commandsDictionary.Add(m_btnJumpForward, m_menuJumpForward);
            m_commandsDictionary.Add(m_btnAddBookmark, m_menuAddBookmark);
            m_commandsDictionary.Add(m_btnSaveSnapshot, m_menuSaveSnapshot);
            m_commandsDictionary.Add(m_btnToggleExpand, m_menuToggleExpand);
            m_commandsDictionary.Add(m_btnDigitalZoom, m_menuDigitalZoom);
            m_commandsDictionary.Add(m_btnStreamInfo, m_menuStreamInfo);
        }

        /// <summary>
        /// Binds the bottom text to CurrentData.VideoTime with this control as the source, so the
        /// binding follows later CurrentData changes, and starts the refresh timer.
        /// </summary>
        private void InitializeRelativeTime()
        {
            var relativeTimeBinding = new Binding("CurrentData.VideoTime") { Source = this };
            var relativeTimeConverter = new RelativeTimeOrDateConverter();
            relativeTimeConverter.TimeZoneService = m_serviceTimeZone;
            // The converter is set up from whatever content is present when Initialize runs: file
            // contents supply their video file and collection, other video contents supply their
            // camera, and with no content neither branch runs and the converter keeps its
            // defaults.
            if (CurrentVideoContent is IVideoFileContent)
            {
                relativeTimeConverter.EntityGuid = Guid.Empty;
                relativeTimeConverter.VideoFile = ((IVideoFileContent)CurrentVideoContent).VideoFile;
                relativeTimeConverter.Collection = ((IVideoFileContent)CurrentVideoContent).Collection;
            }
            else if (CurrentVideoContent != null)
            {
                relativeTimeConverter.EntityGuid = CurrentVideoContent.Camera;
                relativeTimeConverter.VideoFile = null;
                relativeTimeConverter.Collection = Guid.Empty;
            }

            relativeTimeBinding.Converter = relativeTimeConverter;

            // With RelativeTimeRefreshRate at 3, this ticks every 3 seconds.
            m_timerRelativeTime = StartTimer(m_timerRelativeTime, new TimeSpan(0, 0, RelativeTimeRefreshRate), OnTimerRelativeTimeTick);
            m_textBottom.SetBinding(TextBlock.TextProperty, relativeTimeBinding);
        }

        /// <summary>
        /// A forced refresh happens only in playback and outside the Loading and LiveAndTailPaused
        /// states; otherwise the text changes only when the binding reacts to a VideoTime change.
        /// </summary>
        private void OnTimerRelativeTimeTick(object sender, EventArgs e)
        {
            if (CurrentVideoContent == null || CurrentVideoContent.VideoMode != VideoMode.Playback ||
                CurrentVideoContent.State == VideoState.Loading || CurrentVideoContent.State == VideoState.LiveAndTailPaused)
            {
                return;
            }

            var bindingExpression = m_textBottom.GetBindingExpression(TextBlock.TextProperty);

            //We refresh our bottom time
            if (bindingExpression != null)
            {
                // UpdateTarget re-reads the bound VideoTime and reruns the converter even if
                // VideoTime raised no change.
                bindingExpression.UpdateTarget();
            }
        }

        /// <summary>
        /// The DispatcherTimer constructor that takes a handler starts the timer itself, so a new
        /// timer runs at once; an existing stopped timer is restarted, and a running one is
        /// returned unchanged. For an existing timer the interval and handler arguments are not
        /// applied.
        /// </summary>
        private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler)
        {
            if (timer == null)
            {
                timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, this.Dispatcher);
            }
            else if (!timer.IsEnabled)
            {
                timer.Start();
            }

            return timer;
        }

        #region Disposable

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// With isDisposing true, disposes the quick archive browser and stops and unhooks the
        /// timer; with false, as from the finalizer, it releases nothing.
        /// </summary>
        protected void Dispose(Boolean isDisposing)
        {
            if (isDisposing)
            {
                if (m_quickArchives != null)
                {
                    m_quickArchives.Dispose();
                    m_quickArchives = null;
                }

                if (m_timerRelativeTime != null)
                {
                    // The handler is unhooked, the timer stopped and the field cleared, so a later
                    // StartTimer call would build a fresh timer.
                    m_timerRelativeTime.Tick -= OnTimerRelativeTimeTick;
                    m_timerRelativeTime.Stop();
                    m_timerRelativeTime = null;
                }
            }
        }

        ~TileControlsExpander()
        {
            Dispose(false);
        }

        #endregion Disposable

        #endregion Methods

        #region Contextual menu

        /// <summary>
        /// Called when Export button clicked.
        /// </summary>
        private void OnButtonExportVideoClick(object sender, RoutedEventArgs e)
        {
            // Without a workspace no export command can run.
            if (m_workspace == null)
            {
                return;
            }

            // This button is always visible for VideoFile and Playback.
            // If we are on VideoFile or Playback, we use the command with default context.
            if (CurrentData is IVideoFileContent)
            {
                // For video file content, export means converting the file, run only when the
                // workspace reports that ConvertVideo can execute.
                if (m_workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ConvertVideo, new object()).CanExecute)
                {
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ConvertVideo);
                }
            }
            else // This button is also visible for Live, if the given tile is not visible the commands will not be available.
            // If we are on Live, always evaluate if the current tile can export
            if (m_workspace.ActiveMonitor != null)
            {
                // Other tiles need the active page to host a tile layout with a displayed layout;
                // otherwise, or with no active monitor, the click does nothing.
                var tileLayoutHost = m_workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
                if (tileLayoutHost == null)
                {
                    return;
                }

                if (tileLayoutHost.DisplayedLayout == null)
                {
                    return;
                }

                // Both commands are evaluated with a throwaway object as context.
                bool canExportCurrentTile = m_workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ExportVideo, new object()).CanExecute;
                bool canExportOtherTiles = m_workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ExportVideoAllTiles, new object()).CanExecute;

                bool commandExecuted = false;

                // If Export current tile is no longer available and others tiles are available, or if ctrl+shift is pressed
                if (canExportOtherTiles || !canExportCurrentTile)
                {
                    // Ctrl+Shift picks all-tiles export only when other tiles can export or the
                    // current one cannot. Example: current true and others false, so holding
                    // Ctrl+Shift still runs the single-tile ExportVideo.
                    if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                        (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                    {
                        m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ExportVideoAllTiles, CurrentData);
                        commandExecuted = true;
                    }
                }

                if (!commandExecuted)
                {
                    // Runs whenever the all-tiles export was not chosen.
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ExportVideo);
                }
            }
        }

        #endregion Contextual app menu
    }
}
