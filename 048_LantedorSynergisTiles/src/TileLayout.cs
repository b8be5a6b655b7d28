/*
 * Hosts a grid of tile states on a WPF page. The tile pattern decides how many of the states in
 * m_states are visible, and content groups reach a tile through Show, ApplyContent or MoveContent,
 * which all end in SetStateContent. Every state is subscribed to this layout, so its content,
 * selection, expansion, tracking and arming changes feed SelectedState, SelectedContent,
 * ExpandedState, DisplayedEntities and IsAlarmArmed. Workspace commands are registered in
 * AddCommandHandlers as evaluate/execute pairs: most act on SelectedState, some act on the
 * selected state of a child layout built by UnpackGroup while a multi-content group is unpacked,
 * and the playback "All" commands fan out to each tile's current content. Unpack and Pack switch
 * between the packed and unpacked modes, and the UnpackedContentGroup callback creates or disposes
 * the child layout. Settings and states round-trip through the nested data-contract classes in
 * ApplySerializationData and FillSerializationData.
 */
namespace Lantedor.Synergis.Tiles
{
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Monitors;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.Pages;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Components;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.Remoting;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Routables.Actions;
    using Lantedor.Synergis.Routables.Actions.Application;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Synergis.Windows.Data.Layouts;
    using Lantedor.Synergis.Windows.Data.Remoting;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Commands;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// Derives from FieldLayout. m_states holds one ITileState per tile position, and only the
    /// first Pattern.Count entries are shown. The list can be longer than the pattern because
    /// shrinking the pattern never removes states, so hidden tiles keep their content until the
    /// pattern grows again.
    /// </summary>
    public class TileLayout : FieldLayout, ITileLayout, ITileLayoutHost, ICloneable
    {
        #region Constants

        /// <summary>
        /// Name passed to TelnetDebugConsole.CreateLogger once, in the static constructor.
        /// </summary>
        public const string LoggerName = "TileLayout";

        #endregion Constants

        #region Instance Fields

        /// <summary>
        /// Re-entrancy guard for OnStateIsSelectedChanged. It is true only while that handler
        /// clears IsSelected on the previously selected tile, so the callback raised by that change
        /// returns at once instead of touching SelectedState.
        /// </summary>
        private bool m_isSelectingState;

        /// <summary>
        /// Holds the SelectedState captured by SaveSelectedState, which Show and ShowInActiveTile
        /// call just before they apply new content; being protected, it is reachable from derived
        /// layouts.
        /// </summary>
        protected ITileState m_lastSelectedState;

        /// <summary>
        /// The index in this list is the 0-based tile position. OnSwapTile exchanges entries,
        /// States exposes a read-only wrapper over it, and Dispose unsubscribes and clears it.
        /// </summary>
        private readonly List<ITileState> m_states = new List<ITileState>();

        /// <summary>
        /// Pane composition and expansion of the selected tile, captured when full-screen video is
        /// entered; OnIsFullscreenVideoChanged writes both back when it is left.
        /// </summary>
        private bool m_formerShowTilesOnly;
        private bool m_formerSelectedTileExpanded;

        /// <summary>
        /// Starts true and can be overwritten once, by the static constructor, from the UI
        /// configuration. MoveContent reads it: after OnSwapTile the source index holds the former
        /// destination state, so clearing it leaves the moved content at the destination and an
        /// empty tile behind. When false, the two tiles simply trade contents.
        /// </summary>
        private static readonly bool ClearSwappedTile = true;

        #endregion Instance Fields

        #region Static Fields

        #region DependencyProperties

        #region DisplayedEntities

        /// <summary>
        /// Read-only: only the private DisplayedEntities setter, used by UpdateHighlightedItems,
        /// can write through this key. The value is the list of distinct entity GUIDs shown in
        /// visible tiles.
        /// </summary>
        private static readonly DependencyPropertyKey DisplayedEntitiesPropertyKey =
            DependencyProperty.RegisterReadOnly("DisplayedEntities", typeof(IList<Guid>), typeof(TileLayout), null);

        /// <summary>
        /// Public identifier for binding to DisplayedEntities; writes still need the private key.
        /// </summary>
        public static readonly DependencyProperty DisplayedEntitiesProperty = DisplayedEntitiesPropertyKey.DependencyProperty;

        #endregion DisplayedEntities

        #region DisplayedLayout

        /// <summary>
        /// The constructor sets this to the layout itself. EvaluateCommand and ExecuteCommand
        /// forward a command to it first only when it is a different layout, so the default value
        /// adds no extra routing.
        /// </summary>
        protected static readonly DependencyProperty DisplayedLayoutProperty =
            DependencyProperty.Register("DisplayedLayout", typeof(ITileLayout), typeof(TileLayout));

        #endregion DisplayedLayout

        #region IsFullscreenVideo

        /// <summary>
        /// Default false. Changes run OnIsFullscreenVideoChanged, which expands the selected tile
        /// and switches to tiles-only mode on entry, and restores both on exit.
        /// </summary>
        public static readonly DependencyProperty IsFullscreenVideoProperty =
            DependencyProperty.Register("IsFullscreenVideo", typeof(bool), typeof(TileLayout), new PropertyMetadata(false, OnPropertyIsFullscreenVideoChanged));

        #endregion IsFullscreenVideo

        #region IsPropertiesPaneVisible

        /// <summary>
        /// Default true, but Init overwrites it from the compact-mode flag; any change only marks
        /// the layout dirty through OnSerializedPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsPropertiesPaneVisibleProperty =
            DependencyProperty.Register("IsPropertiesPaneVisible", typeof(bool), typeof(TileLayout), new PropertyMetadata(true, OnPropertyIsPropertiesPaneVisibleChanged));

        #endregion IsPropertiesPaneVisible

        #region Pattern

        /// <summary>
        /// Identifies the <see cref="Pattern"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PatternProperty =
            DependencyProperty.Register("Pattern", typeof(ITilePattern), typeof(TileLayout), new PropertyMetadata(TilePattern.GetDefaultPattern(4), OnPropertyPatternChanged));

        #endregion Pattern

        #region SelectedContent

        /// <summary>
        /// Read-only key for SelectedContent. OnSelectedStateChanged and OnStateContentChanged
        /// write it to mirror the selected tile; Unpack points it at the group being unpacked, and
        /// UnpackGroup sets it on a child layout.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedContentPropertyKey =
            DependencyProperty.RegisterReadOnly("SelectedContent", typeof(ITileContentGroup), typeof(TileLayout), null);

        /// <summary>
        /// Public identifier for SelectedContent; writes go through the key.
        /// </summary>
        public static readonly DependencyProperty SelectedContentProperty = SelectedContentPropertyKey.DependencyProperty;

        #endregion SelectedContent

        #region SelectedState

        /// <summary>
        /// Identifies the <see cref="SelectedState"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedStatePropertyKey =
            DependencyProperty.RegisterReadOnly("SelectedState", typeof(ITileState), typeof(TileLayout), new PropertyMetadata(null, OnPropertySelectedStateChanged));

        /// <summary>
        /// Public identifier for SelectedState. Its change callback runs OnSelectedStateChanged, so
        /// every change of value, including those made by the selection handlers, refreshes
        /// SelectedContent and raises SelectedStateChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedStateProperty = SelectedStatePropertyKey.DependencyProperty;

        #endregion SelectedState

        #region ShowTilesOnly

        /// <summary>
        /// Default false; changes only mark the layout dirty. Entering full-screen video forces it
        /// to true, and leaving restores the saved value.
        /// </summary>
        public static readonly DependencyProperty ShowTilesOnlyProperty =
            DependencyProperty.Register("ShowTilesOnly", typeof(bool), typeof(TileLayout), new PropertyMetadata(false, OnPropertyShowTilesOnlyChanged));

        #endregion ShowTilesOnly

        #region SupportsTiles

        /// <summary>
        /// Default true, with no change callback; its only use in this class is to gate
        /// ToggleShowTilesOnly in that command's evaluate handler.
        /// </summary>
        public static readonly DependencyProperty SupportsTilesProperty =
            DependencyProperty.Register("SupportsTiles", typeof(bool), typeof(TileLayout), new UIPropertyMetadata(true));

        #endregion SupportsTiles

        #region SynchronizeVideo

        /// <summary>
        /// Identifies the <see cref="SynchronizeVideo"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SynchronizeVideoProperty =
            DependencyProperty.Register("SynchronizeVideo", typeof(bool), typeof(TileLayout), new PropertyMetadata(false, OnPropertySynchronizeVideoChanged));

        #endregion SynchronizeVideo

        #region TileLayoutPaneView

        /// <summary>
        /// Default ReportAndCanvas. In ReportOnly, ApplyContent first issues
        /// ShowCanvasAndReportPane with this page as target, so the tile area is shown. Any change
        /// marks the layout dirty, and the value is saved with the other settings.
        /// </summary>
        public static readonly DependencyProperty TileLayoutPaneViewProperty =
            DependencyProperty.Register("TileLayoutPaneView", typeof(TileLayoutPaneViews), typeof(TileLayout), new PropertyMetadata(TileLayoutPaneViews.ReportAndCanvas, OnPropertyTileLayoutPaneViewChanged));

        #endregion TileLayoutPaneView

        #region CanvasHeight

        /// <summary>
        /// Default -1.0, the same value TileLayoutSerializationData assigns before deserializing,
        /// so data without a canvas height leaves it at -1. Changes mark the layout dirty.
        /// </summary>
        public static readonly DependencyProperty CanvasHeightProperty = DependencyProperty.Register("CanvasHeight", typeof(double), typeof(TileLayout), new PropertyMetadata(-1.0, OnPropertyCanvasHeightChanged));

        #endregion CanvasHeight

        #region ReportHeight

        /// <summary>
        /// Same rules as CanvasHeight: default -1.0, restored from serialization data, and any
        /// change marks the layout dirty.
        /// </summary>
        public static readonly DependencyProperty ReportHeightProperty = DependencyProperty.Register("ReportHeight", typeof(double), typeof(TileLayout), new PropertyMetadata(-1.0, OnPropertyReportHeightChanged));

        #endregion ReportHeight

        #region IsTileTrackingEnabled

        /// <summary>
        /// Default false. After initialization, a change copies the value into IsTracking of every
        /// state and raises IsTileTrackingEnabledChanged; CreateStates also gives new states this
        /// value.
        /// </summary>
        public static readonly DependencyProperty IsTileTrackingEnabledProperty =
            DependencyProperty.Register("IsTileTrackingEnabled", typeof(bool), typeof(TileLayout), new PropertyMetadata(false, OnPropertyIsTileTrackingEnabledChanged));

        #endregion IsTileTrackingEnabled

        /// <summary>
        /// Identifies the <see cref="UnpackedContentGroup"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey UnpackedContentGroupPropertyKey =
            DependencyProperty.RegisterReadOnly("UnpackedContentGroup", typeof(ITileContentGroup), typeof(TileLayout), new PropertyMetadata(null, OnPropertyUnpackedContentGroupChanged));

        /// <summary>
        /// Public identifier for UnpackedContentGroup. The property setter is public and writes
        /// through the key. The change callback builds the child layout for a non-null group and
        /// disposes it for null.
        /// </summary>
        public static readonly DependencyProperty UnpackedContentGroupProperty = UnpackedContentGroupPropertyKey.DependencyProperty;

        /// <summary>
        /// Holds the child TileLayout built by UnpackGroup while a group is unpacked. Its change
        /// callback calls PerformLayout, so UpdateLayout fires both when the child appears and when
        /// it is removed.
        /// </summary>
        private static readonly DependencyPropertyKey UnpackedLayoutPropertyKey =
            DependencyProperty.RegisterReadOnly("UnpackedLayout", typeof(ITileLayout), typeof(TileLayout), new PropertyMetadata(null, OnPropertyUnpackedLayoutChanged));

        #region IsAlarmTrackingEnabled
        /// <summary>
        /// Default false. After initialization, a change copies the value into IsAlarmArmed of
        /// every state and then recomputes IsAlarmArmed; CreateStates also uses it when arming new
        /// states.
        /// </summary>
        public static readonly DependencyProperty IsAlarmTrackingEnabledProperty =
            DependencyProperty.Register("IsAlarmTrackingEnabled", typeof(bool), typeof(TileLayout), new PropertyMetadata(false, OnPropertyIsAlarmTrackingEnabledChanged));
        #endregion IsAlarmTrackingEnabled

        #region IsAlarmArmed
        /// <summary>
        /// Aggregate kept by EvaluateArmedStatus: true when at least one state, visible or hidden,
        /// is armed. It has no callback, and in this class only EvaluateArmedStatus writes it.
        /// </summary>
        public static readonly DependencyProperty IsAlarmArmedProperty =
            DependencyProperty.Register("IsAlarmArmed", typeof(bool), typeof(TileLayout), new PropertyMetadata(false));
        #endregion IsAlarmArmed

        #region IsLayoutPaused
        /// <summary>
        /// Set to true by SaveArmingStates and back to false by LoadArmingStates; nothing else in
        /// this class writes it.
        /// </summary>
        public static readonly DependencyProperty IsLayoutPausedProperty =
            DependencyProperty.Register("IsLayoutPaused", typeof(bool), typeof(TileLayout), new PropertyMetadata(false));
        #endregion IsLayoutPaused

        #region EntitiesMonitored
        /// <summary>
        /// Default false. A change invalidates the ToggleTracking command for the selected state,
        /// so that command's enabled state is evaluated again.
        /// </summary>
        public static readonly DependencyProperty EntitiesMonitoredProperty =
            DependencyProperty.Register("EntitiesMonitored", typeof(bool), typeof(TileLayout), new PropertyMetadata(false, OnPropertyEntitiesMonitoredChanged));
        #endregion EntitiesMonitored

        #endregion DependencyProperties

        #endregion Static Fields

        #region Constructors and Destructors

        /// <summary>
        /// Runs once, before the type is first used. It registers the logger and, when the current
        /// configuration is a UI configuration, takes ClearSwappedTile from its tile settings; with
        /// any other configuration the field stays true.
        /// </summary>
        static TileLayout()
        {
            TelnetDebugConsole.CreateLogger(LoggerName);

            var uiConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (uiConfig != null)
            {
                ClearSwappedTile = uiConfig.Tiles.ClearSwappedTile;
            }
        }

        /// <summary>
        /// Sets DisplayedLayout to the layout itself before Init, so the forwarding in
        /// EvaluateCommand and ExecuteCommand finds no other layout to call. Init then creates
        /// states for the default pattern and sets properties-pane visibility.
        /// </summary>
        public TileLayout()
        {
            DisplayedLayout = this;
            Init();
        }

        #endregion Constructors and Destructors

        #region Events

        /// <summary>
        /// The ModifyPattern and pane-view commands are not decided here. Their handlers raise
        /// these events and leave CanExecute, Handled and the action itself to whoever subscribes;
        /// with no subscriber the args are returned unchanged.
        /// </summary>
        public event PageWorkspaceCommandCanExecuteHandler ModifyPatternCanExecute;

        public event PageWorkspaceCommandExecuteHandler ModifyPatternExecute;

        public event PageWorkspaceCommandCanExecuteHandler ShowOnlyCanvasPaneCanExecute;

        public event PageWorkspaceCommandExecuteHandler ShowOnlyCanvasPaneExecute;

        public event PageWorkspaceCommandCanExecuteHandler ShowOnlyReportPaneCanExecute;

        public event PageWorkspaceCommandExecuteHandler ShowOnlyReportPaneExecute;

        public event PageWorkspaceCommandCanExecuteHandler ShowReportAndCanvasPaneCanExecute;

        public event PageWorkspaceCommandExecuteHandler ShowReportAndCanvasPaneExecute;

        /// <summary>
        /// Raised by the PuzzleMoi execute handler, which marks the command handled whether or not
        /// anyone subscribed.
        /// </summary>
        public event PageWorkspaceCommandExecuteHandler PuzzleMoiExecute;

        #endregion Events

        #region Command Handlers

        #region ClearAllTiles

        /// <summary>
        /// Blocked when connected without ChangeTileContext; offline, the privilege is not checked.
        /// Otherwise the command is allowed only while no tile content is unpacked.
        /// </summary>
        void OnClearAllTilesCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (Workspace.IsConnected && !Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
            {
                args.CanExecute = false;
            }
            else
            {
                args.CanExecute = !IsUnpacked;
            }

            args.Handled = true;
        }

        /// <summary>
        /// CanClearTile returns false for every tile while a group is unpacked. In that case Clear
        /// empties nothing, and the command only toggles the layout back to packed.
        /// </summary>
        void OnClearAllTilesCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            Clear();
            if (IsUnpacked)
            {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.TogglePack);
            }

            args.Handled = true;
        }

        #endregion ClearAllTiles

        #region PuzzleMoi

        /// <summary>
        /// Same privilege rule as ClearAllTiles, and Caps Lock must report exactly
        /// KeyStates.Toggled. KeyStates is a flag set, so if Caps Lock is held down at that moment
        /// (Down and Toggled together), the equality fails.
        /// </summary>
        void OnPuzzleMoiCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (Workspace.IsConnected && !Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
            {
                args.CanExecute = false;
            }
            else
            {
                args.CanExecute = !IsUnpacked && Keyboard.GetKeyStates(Key.Capital) == KeyStates.Toggled;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Only raises PuzzleMoiExecute; nothing else in this layout changes.
        /// </summary>
        void OnPuzzleMoiCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            PuzzleMoiExecute?.Invoke(args);

            args.Handled = true;
        }

        #endregion PuzzleMoi

        #region ClearTile

        /// <summary>
        /// Looks at the child layout's selected tile when one exists. If the user is permitted but
        /// there is no tile, CanExecute is left as it came; otherwise CanClearTile decides.
        /// </summary>
        void OnClearTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, true);
            if (Workspace.IsConnected && !Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
            {
                args.CanExecute = false;
            }
            else if (state != null)
            {
                args.CanExecute = CanClearTile(state);
            }

            args.Handled = true;
        }

        /// <summary>
        /// Acts on this layout's SelectedState even while unpacked. When the parameter is the
        /// unpacked group, clearing UnpackedContentGroup first disposes the child layout through
        /// the property callback. The tile is then emptied, and IsDirty is set only if the tile
        /// held content.
        /// </summary>
        void OnClearTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = SelectedState;
            if (state == null)
            {
                return;
            }

            var contentGroup = args.Parameter as ITileContentGroup;
            if ((contentGroup != null) && contentGroup.IsUnpacked)
            {
                UnpackedContentGroup = null;
            }

            if (state.Content != null)
            {
                state.Content = null;
                IsDirty = true;
            }

            args.Handled = true;
        }

        #endregion ClearTile

        #region CyclePatternNext

        /// <summary>
        /// Blocked while a child layout exists. Operator precedence groups the rest as (proxy
        /// present and not logged on) or the ChangeTilePattern privilege, so a session that is not
        /// logged on can cycle patterns without the privilege.
        /// </summary>
        void OnCyclePatternNextCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = UnpackedLayout == null && (Workspace.Proxy != null && !((IConnectionHandler)Workspace.Proxy).IsLoggedOn ||
                                                         Workspace.Privileges.HasPrivilege(Privilege.ChangeTilePattern));
            args.Handled = true;
        }

        /// <summary>
        /// The parameter encodes the request. Zero, or null (Convert.ToInt32 turns null into 0),
        /// moves to the next pattern in TilePattern.Patterns without wrapping. If the current
        /// pattern is not in the list, IndexOf gives -1 and the first pattern is chosen. Any other
        /// value must be a boxed int for the casts below.
        /// </summary>
        void OnCyclePatternNextCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var patterns = TilePattern.Patterns;
            int indexOfCurrentPattern = patterns.IndexOf(Pattern);
            if (Convert.ToInt32(args.Parameter) == 0)
            {
                if (indexOfCurrentPattern < (patterns.Count - 1))
                {
                    Pattern = patterns[indexOfCurrentPattern + 1];
                }
            }
            else
            {
                // Values of 1000 and above carry a code in their last three digits; for example,
                // 1004 becomes 4. Codes 0, 2, 4 and 6 map to a tile count and an exclusive upper
                // bound: 1 below 4, 4 below 9, 9 below 16, and 16 below 200. Other codes keep
                // their value and get a bound of 0.
                var count = (int)args.Parameter;
                int maxCount = 0;
                if ((int)args.Parameter >= 1000)
                {
                    count -= 1000;
                }

                if (count == 0)
                {
                    count = 1;
                    maxCount = 4;
                }
                else if (count == 2)
                {
                    count = 4;
                    maxCount = 9;
                }
                else if (count == 4)
                {
                    count = 9;
                    maxCount = 16;
                }
                else if (count == 6)
                {
                    count = 16;
                    maxCount = 200;
                }

                // Values of 2000 and above skip the pattern search entirely and toggle full-screen
                // video instead.
                if ((int)args.Parameter >= 2000)
                {
                    OnToggleFullscreenTileCommandExecuted(command, args);
                }
                else
                {
                    // Below 1000 the mapped count must match exactly and only square patterns
                    // qualify. For example, code 4 maps to 9, so the first square nine-tile
                    // pattern is chosen.
                    if ((int)args.Parameter < 1000)
                    {
                        for (int i = 0; i < (patterns.Count - 1); i++)
                        {
                            if ((patterns[i].Count == count) && (patterns[i].Rows == patterns[i].Columns))
                            {
                                Pattern = patterns[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // From 1000 to 1999 the search cycles. It first scans forward from the
                        // pattern after the current one, then from the start up to the current
                        // one, and takes the first pattern whose count lies in [count, maxCount).
                        // Example: 1004 accepts 9 to 15 tiles, so repeated presses step through
                        // patterns of that size in list order.
                        bool found = false;
                        for (int i = indexOfCurrentPattern + 1; i < (patterns.Count - 1); i++)
                        {
                            if ((patterns[i].Count >= count) && (patterns[i].Count < maxCount))
                            {
                                Pattern = patterns[i];
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            for (int i = 0; i < indexOfCurrentPattern; i++)
                            {
                                if ((patterns[i].Count >= count) && (patterns[i].Count < maxCount))
                                {
                                    Pattern = patterns[i];
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            args.Handled = true;
        }

        #endregion CyclePatternNext

        #region CyclePatternPrevious

        /// <summary>
        /// Moves one entry back in TilePattern.Patterns and stops at the first. When the current
        /// pattern is not in the list, IndexOf returns -1 and nothing changes.
        /// </summary>
        void OnCyclePatternPreviousCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var patterns = TilePattern.Patterns;
            int indexOfCurrentPattern = patterns.IndexOf(Pattern);
            if (indexOfCurrentPattern > 0)
            {
                Pattern = patterns[indexOfCurrentPattern - 1];
            }

            args.Handled = true;
        }

        /// <summary>
        /// Same rule as the CyclePatternNext evaluation: no child layout, and either a proxy that
        /// is not logged on or the ChangeTilePattern privilege.
        /// </summary>
        void OnCyclePatternPreviousEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = UnpackedLayout == null && (Workspace.Proxy != null && !((IConnectionHandler)Workspace.Proxy).IsLoggedOn ||
                                                         Workspace.Privileges.HasPrivilege(Privilege.ChangeTilePattern));
            args.Handled = true;
        }

        #endregion CyclePatternPrevious

        #region SelectTilePattern

        /// <summary>
        /// Always enabled; the execute handler ignores a parameter that matches no pattern.
        /// </summary>
        void OnSelectTilePatternEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// The parameter is a total tile count, and only square patterns are candidates, compared
        /// through Rows times Columns. For example, 9 selects the first 3x3 pattern, while 8
        /// matches nothing and leaves the pattern as it is.
        /// </summary>
        void OnSelectTilePatternCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var availablePatterns = TilePattern.Patterns;

            int patternTileCount = Convert.ToInt32(args.Parameter);
            var selectedPattern = availablePatterns.FirstOrDefault(p => p.Rows == p.Columns && p.Rows * p.Columns == patternTileCount);
            if (selectedPattern != null)
            {
                Pattern = selectedPattern;
            }
            args.Handled = true;
        }

        #endregion SelectTilePattern

        #region DisplayContent

        /// <summary>
        /// Needs ChangeTileContext only when connected. When a tile is expanded, the content goes
        /// into that tile and selects it. Otherwise Show picks an empty tile or, failing that, the
        /// oldest one.
        /// </summary>
        void OnDisplayContentCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (!Workspace.IsConnected || Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
            {
                var contentGroup = args.Parameter as ITileContentGroup;
                if (contentGroup != null)
                {
                    if (ExpandedState == null)
                    {
                        Show(contentGroup);
                    }
                    else
                    {
                        Show(contentGroup, (TileState)ExpandedState, true);
                    }
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Decides only when the parameter is a content group, and leaves CanExecute untouched
        /// otherwise. A registered tile viewer must support the content, and the user must hold
        /// ChangeTileContext, which is checked here whether connected or not.
        /// </summary>
        void OnDisplayContentEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var contentGroup = args.Parameter as ITileContentGroup;
            if (contentGroup != null)
            {
                args.CanExecute = IsContentSupported(contentGroup) && Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext);
            }

            args.Handled = true;
        }

        #endregion DisplayContent

        #region GotoNextContentInCycle

        /// <summary>
        /// Uses the parameter or this layout's selected tile, never the child's. Manual stepping is
        /// allowed only while that tile is not cycling by itself, nothing is unpacked, and the user
        /// has both ChangeTileContext and StartStopSequence.
        /// </summary>
        void OnGotoNextContentInCycleCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, false);
            var isContentCycling = state != null && state.IsContentCycling;

            args.CanExecute = !IsUnpacked && Workspace.Privileges.HasPrivileges(Privilege.ChangeTileContext, Privilege.StartStopSequence) && !isContentCycling;
            args.Handled = true;
        }

        /// <summary>
        /// Steps the selected tile to the next content in its cycle; with no selection, the command
        /// is still marked handled.
        /// </summary>
        void OnGotoNextContentInCycleCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = SelectedState;
            if (state != null)
            {
                state.GotoNextContentInTileCycle();
            }


            args.Handled = true;
        }

        #endregion GotoNextContentInCycle

        #region GotoNextContentInCycleAll

        /// <summary>
        /// Enabled when at least one non-null state, including tiles hidden by the current pattern,
        /// is not cycling.
        /// </summary>
        void OnGotoNextContentInCycleAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = !IsUnpacked &&
                              Workspace.Privileges.HasPrivileges(Privilege.ChangeTileContext, Privilege.StartStopSequence) && (m_states.Any(x => x != null && !x.IsContentCycling));
            args.Handled = true;
        }

        /// <summary>
        /// Steps every non-null, non-cycling state in the list, hidden ones included; tiles that
        /// are cycling are skipped.
        /// </summary>
        void OnGotoNextContentInCycleAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            foreach (var state in m_states)
            {
                if ((state != null) && !state.IsContentCycling)
                {
                    state.GotoNextContentInTileCycle();
                }
            }

            args.Handled = true;
        }

        #endregion GotoNextContentInCycleAll

        #region GotoPrevContentInCycle

        /// <summary>
        /// Mirror of the GotoNextContentInCycle evaluation, for the backward step.
        /// </summary>
        void OnGotoPrevContentInCycleCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, false);
            var isContentCycling = state != null && state.IsContentCycling;

            args.CanExecute = !IsUnpacked && Workspace.Privileges.HasPrivileges(Privilege.ChangeTileContext, Privilege.StartStopSequence) && !isContentCycling;
            args.Handled = true;
        }

        /// <summary>
        /// Steps the selected tile back one content in its cycle; does nothing without a selection.
        /// </summary>
        void OnGotoPrevContentInCycleCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = SelectedState;
            if (state != null)
            {
                state.GotoPrevContentInTileCycle();
            }

            args.Handled = true;
        }

        #endregion GotoPrevContentInCycle

        #region GotoPrevContentInCycleAll

        /// <summary>
        /// Same conditions as the forward "all" evaluation: some visible or hidden tile must be
        /// paused.
        /// </summary>
        void OnGotoPrevContentInCycleAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = !IsUnpacked && Workspace.Privileges.HasPrivileges(Privilege.ChangeTileContext, Privilege.StartStopSequence) &&
                              (m_states.Any(x => x != null && !x.IsContentCycling));
            args.Handled = true;
        }

        /// <summary>
        /// Steps every non-null, non-cycling state back once, hidden tiles included.
        /// </summary>
        void OnGotoPrevContentInCycleAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            foreach (ITileState state in m_states)
            {
                if ((state != null) && !state.IsContentCycling)
                {
                    state.GotoPrevContentInTileCycle();
                }
            }

            args.Handled = true;
        }

        #endregion GotoPrevContentInCycleAll

        #region ModifyPattern

        /// <summary>
        /// The decision and the action are delegated to the ModifyPatternCanExecute and
        /// ModifyPatternExecute subscribers; Handled is not set here.
        /// </summary>
        void OnModifyPatternCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            ModifyPatternCanExecute?.Invoke(args);
        }

        void OnModifyPatternCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ModifyPatternExecute?.Invoke(args);
        }

        #endregion ModifyPattern

        #region NavigateBackTile

        /// <summary>
        /// Uses the child layout's selected tile while unpacked, though IsUnpacked is then true and
        /// the command is disabled anyway. Armed alarm content and a missing ChangeTileContext
        /// privilege also disable it. Web content with a URL defers to the browser's own back
        /// history.
        /// </summary>
        void OnNavigateBackTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, true);

            if (state != null)
            {
                if (!Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext) || (state.Content is IAlarmContent && state.IsAlarmArmed) || IsUnpacked)
                {
                    args.CanExecute = false;
                }
                else if (state.Content != null && state.Content.Current != null && state.Content.Current is IWebContent &&
                         ((IWebContent)state.Content.Current).HasUrl)
                {
                    args.CanExecute = ((IWebContent)state.Content.Current).CanGoBackward;
                }
                else if (state.IsHistoryEnabled)
                {
                    // Enabled when the current content is not in a non-empty history (going back
                    // then returns to the last entry), or when it sits after the first entry. With
                    // history [A, B, C]: current B gives index 1 and enables; current A gives
                    // index 0 and disables; current X gives -1 and enables. A tile with no history
                    // that isn't web content leaves CanExecute untouched.
                    var history = state.History;
                    args.CanExecute = history.Count > 0 && history.IndexOf(state.Content) == -1 ||
                                           history.IndexOf(state.Content) > 0;
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Acts on this layout's SelectedState. Web content with a URL steps its browser back; any
        /// other content is resolved against the tile's own history.
        /// </summary>
        void OnNavigateBackTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (SelectedState != null)
            {
                if (SelectedState.Content != null && SelectedState.Content.Current is IWebContent && ((IWebContent)SelectedState.Content.Current).HasUrl)
                {
                    ((IWebContent)SelectedState.Content.Current).GoBackward();
                }
                else
                {
                    // While a group is unpacked, repacks first and passes the tile's current
                    // content, so it becomes the group's current item.
                    if (UnpackedContentGroup != null && SelectedState.Content != null)
                    {
                        Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.TogglePack, SelectedState.Content.Current);
                    }

                    // Target priority: the previous history entry; else the saved previous event
                    // content; else the saved previous content; else the last history entry. The
                    // two saved values are used once: the tile state is cleared, the value is
                    // taken, and the field is reset to null, so a second back moves on to the next
                    // option.
                    ITileContentGroup contentGroup = null;
                    if (SelectedState.History.IndexOf(SelectedState.Content) > 0)
                    {
                        contentGroup = SelectedState.History[SelectedState.History.IndexOf(SelectedState.Content) - 1];
                    }
                    else if (SelectedState.PreviousEventContent != null)
                    {
                        SelectedState.ClearTileState();
                        contentGroup = SelectedState.PreviousEventContent;
                        SelectedState.PreviousEventContent = null;
                    }
                    else if (SelectedState.PreviousContent != null)
                    {
                        SelectedState.ClearTileState();
                        contentGroup = SelectedState.PreviousContent;
                        SelectedState.PreviousContent = null;
                    }
                    else
                    {
                        // returning to the last state because the current content is not the last one
                        contentGroup = SelectedState.History[SelectedState.History.Count - 1];
                    }

                    // A target group that is flagged unpacked is unpacked again before it is
                    // re-applied, so returning to it restores that mode.
                    if (contentGroup != null)
                    {
                        if (contentGroup.IsUnpacked)
                        {
                            Unpack(contentGroup);
                        }

                        ApplyContent(contentGroup, SelectedState);
                    }
                }
            }

            args.Handled = true;
        }

        #endregion NavigateBackTile

        #region NavigateForwardTile

        /// <summary>
        /// Disabled for alarm pages, while unpacked, and without ChangeTileContext, before the tile
        /// is even examined.
        /// </summary>
        void OnNavigateForwardTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, true);
            if (!Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext) || this is IAlarmPage || IsUnpacked)
            {
                args.CanExecute = false;
            }
            else if (state != null)
            {
                // Web content with a URL defers to the browser's forward history. Otherwise
                // forward is possible only when the current content is in the history and is not
                // its last entry. With history [A, B, C]: current B (index 1 < 2) enables, current
                // C disables, and content not in the history (index -1) disables.
                if (state.Content != null && state.Content.Current != null && state.Content.Current is IWebContent && ((IWebContent)state.Content.Current).HasUrl)
                {
                    args.CanExecute = ((IWebContent)state.Content.Current).CanGoForward;
                }
                else if (state.IsHistoryEnabled)
                {
                    // Only make forward enabled in the history
                    args.CanExecute = state.History.IndexOf(state.Content) < state.History.Count - 1 &&
                                           state.History.IndexOf(state.Content) > -1;
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Applies the history entry right after the current content, the one the evaluate rule
        /// found. Like the back command, it repacks first while a group is unpacked.
        /// </summary>
        void OnNavigateForwardTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (SelectedState != null)
            {
                if (SelectedState.Content != null && SelectedState.Content.Current is IWebContent && ((IWebContent)SelectedState.Content.Current).HasUrl)
                {
                    ((IWebContent)SelectedState.Content.Current).GoForward();
                }
                else
                {
                    if (UnpackedContentGroup != null && SelectedState.Content != null)
                    {
                        Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.TogglePack, SelectedState.Content.Current);
                    }

                    ApplyContent(SelectedState.History[SelectedState.History.IndexOf(SelectedState.Content) + 1], SelectedState);
                }
            }

            args.Handled = true;
        }

        #endregion NavigateForwardTile

        #region NavigateHomeTile

        /// <summary>
        /// Same blocking rules as back. Web content with a URL is always allowed; a history tile
        /// needs at least one entry.
        /// </summary>
        void OnNavigateHomeTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, true);

            if (state != null)
            {
                if (!Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext) || (state.Content is IAlarmContent && state.IsAlarmArmed) || IsUnpacked)
                {
                    args.CanExecute = false;
                }
                else if (state.Content != null && state.Content.Current != null && state.Content.Current is IWebContent && ((IWebContent)state.Content.Current).HasUrl)
                {
                    args.CanExecute = true;
                }
                else if (state.IsHistoryEnabled)
                {
                    args.CanExecute = state.History.Count > 0;
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Web content goes to its browser's home page; any other content is rebuilt from
        /// HomeContent.
        /// </summary>
        void OnNavigateHomeTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (SelectedState != null)
            {
                if (SelectedState.Content != null && SelectedState.Content.Current is IWebContent && ((IWebContent)SelectedState.Content.Current).HasUrl)
                {
                    ((IWebContent)SelectedState.Content.Current).Home();
                }
                else
                {
                    // Decides whether the tile already shows its home content. Event contents
                    // compare their Key; entity groups compare their EntityGuid; single-content
                    // groups whose current item is an entity compare that entity's GUID. Mixed or
                    // other types count as not home.
                    var isHome = false;
                    if ((SelectedState.Content != null) && (SelectedState.HomeContent != null))
                    {
                        if (SelectedState.Content is IEventContent && SelectedState.HomeContent is IEventContent)
                        {
                            isHome = ((IEventContent)SelectedState.Content).Key == ((IEventContent)SelectedState.HomeContent).Key;
                        }
                        else if (SelectedState.Content is IEntityContentGroup && SelectedState.HomeContent is IEntityContentGroup)
                        {
                            isHome = ((IEntityContentGroup)SelectedState.Content).EntityGuid == ((IEntityContentGroup)SelectedState.HomeContent).EntityGuid;
                        }
                        else if ((SelectedState.Content.Current != null) && (SelectedState.HomeContent.Current != null)
                            && (SelectedState.Content.Current is IEntityContent) && (SelectedState.Content.Contents.Count == 1)
                            && (SelectedState.HomeContent.Current is IEntityContent) && (SelectedState.HomeContent.Contents.Count == 1))
                        {
                            isHome = ((IEntityContent)SelectedState.Content.Current).EntityGuid == ((IEntityContent)SelectedState.HomeContent.Current).EntityGuid;
                        }
                    }

                    // Create new instance to force content reload
                    var content = BuildContent(SelectedState.HomeContent);
                    // BuildContent returns null for types it cannot rebuild or when no builder
                    // service is registered; then nothing happens, not even repacking.
                    if (content != null)
                    {
                        if (UnpackedContentGroup != null && SelectedState.Content != null)
                        {
                            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.TogglePack, SelectedState.Content.Current);
                        }

                        // If the tile is already home, the fresh instance goes through
                        // ReloadContent; otherwise ApplyContent applies it as new content.
                        if (isHome)
                        {
                            SelectedState.ReloadContent(content);
                        }
                        else
                        {
                            ApplyContent(content, SelectedState);
                        }
                    }
                }
            }

            args.Handled = true;
        }

        #endregion NavigateHomeTile

        #region RecordIncident

        /// <summary>
        /// Enabled only with a tile, a connected workspace, the CreateIncidents privilege, and a
        /// feature flag checked by its GUID through FeatureAvailabilityManager. The icon and text
        /// show whether the tile is recording.
        /// </summary>
        void OnRecordIncidentCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, false);
            if (state != null && Workspace != null && Workspace.IsConnected
                && Workspace.Privileges.HasPrivilege(Privilege.CreateIncidents)
                && FeatureAvailabilityManager.Instance.IsAvailable("B4011CF8-00BA-4B93-90F6-C6EE4026EB03"))
            {
                args.CanExecute = true;

                if (state.IsRecordingIncident)
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallRecordIncidentOn);
                    args.OverridenName = TLanguage.GetString(10105);
                }
                else
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallRecordIncidentOff);
                    args.OverridenName = TLanguage.GetString(10104);
                }
            }
            else
            {
                args.CanExecute = false;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Targets the child layout's selected tile while unpacked. When recording is switched off,
        /// CompleteIncidentRecording is queued with Dispatcher.BeginInvoke, so it runs after this
        /// handler has returned.
        /// </summary>
        void OnRecordIncidentCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = UnpackedLayout == null ? SelectedState : UnpackedLayout.SelectedState;
            if (state != null)
            {
                state.IsRecordingIncident = !state.IsRecordingIncident;


                if (!state.IsRecordingIncident)
                {
                    Dispatcher.BeginInvoke(new System.Action(state.CompleteIncidentRecording));
                }
            }

            args.Handled = true;
        }

        #endregion RecordIncident

        #region ReloadTile

        /// <summary>
        /// Uses the child's tile while unpacked, but IsUnpacked then disables the command. Alarm
        /// content is never reloadable, armed or not; web content with a URL always is; a history
        /// tile needs content.
        /// </summary>
        void OnReloadTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, true);

            if (state != null)
            {
                if ((state.Content is IAlarmContent) || IsUnpacked)
                {
                    args.CanExecute = false;
                }
                else
                {
                    if (state.Content != null && state.Content.Current != null && state.Content.Current is IWebContent && ((IWebContent)state.Content.Current).HasUrl)
                    {
                        args.CanExecute = true;
                    }
                    else if (state.IsHistoryEnabled)
                    {
                        args.CanExecute = state.Content != null;
                    }
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Web content refreshes its page. Other content is rebuilt by BuildContent into a new
        /// instance. Content that is neither event content, an entity group, nor a group holding
        /// exactly one entity content yields null, and the command then does nothing.
        /// </summary>
        void OnReloadTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (SelectedState != null)
            {
                if (SelectedState.Content != null && SelectedState.Content.Current is IWebContent && ((IWebContent)SelectedState.Content.Current).HasUrl)
                {
                    ((IWebContent)SelectedState.Content.Current).Refresh();
                }
                else
                {
                    // Create new instance to force content reload
                    var content = BuildContent(SelectedState.Content);
                    if (content != null)
                    {
                        if (UnpackedContentGroup != null && SelectedState.Content != null)
                        {
                            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.TogglePack, SelectedState.Content.Current);
                        }

                        SelectedState.ReloadContent(content);
                    }
                }
            }

            args.Handled = true;
        }

        #endregion

        #region SelectNextTile

        /// <summary>
        /// Counts every state in the list, not just the visible ones, so a one-tile pattern over a
        /// longer list still enables it.
        /// </summary>
        void OnSelectNextTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_states.Count > 1;
            args.Handled = true;
        }

        /// <summary>
        /// With no selection, the first state becomes SelectedState before IsSelected is set, so
        /// the selection handler then treats it as the current one. Otherwise the next index wraps
        /// at Pattern.Count: with four visible tiles, index 3 moves to 0. Setting IsSelected lets
        /// OnStateIsSelectedChanged deselect the old tile and update SelectedState.
        /// </summary>
        void OnSelectNextTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (SelectedState == null)
            {
                // let's go to the first tile
                SelectedState = m_states[0];
                SelectedState.IsSelected = true;
            }
            else
            {
                int indexNewTile = m_states.IndexOf(SelectedState) + 1;
                if (indexNewTile >= Pattern.Count)
                {
                    indexNewTile = 0;
                }

                m_states[indexNewTile].IsSelected = true;
            }

            args.Handled = true;
        }

        #endregion SelectNextTile

        #region SelectPreviousTile

        void OnSelectPreviousTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_states.Count > 1;
            args.Handled = true;
        }

        /// <summary>
        /// Same as next, in reverse: index 0 wraps to Pattern.Count - 1, so with four visible tiles
        /// it goes to 3.
        /// </summary>
        void OnSelectPreviousTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (SelectedState == null)
            {
                // let's go to the first tile
                SelectedState = m_states[0];
                SelectedState.IsSelected = true;
            }
            else
            {
                int indexNewTile = m_states.IndexOf(SelectedState) - 1;
                if (indexNewTile < 0)
                {
                    indexNewTile = Pattern.Count - 1;
                }

                m_states[indexNewTile].IsSelected = true;
            }

            args.Handled = true;
        }

        #endregion SelectPreviousTile

        #region SelectTile

        /// <summary>
        /// Only an int parameter is handled; anything else stays unhandled for other handlers.
        /// Negative numbers pass this check, and SelectTile then ignores them.
        /// </summary>
        void OnSelectTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (args.Parameter is int)
            {
                var tileIndex = (int)args.Parameter;
                args.CanExecute = tileIndex < m_states.Count;
                args.Handled = true;
            }
        }

        /// <summary>
        /// SelectTile repeats the bounds check, so an out-of-range index is marked handled but
        /// changes nothing.
        /// </summary>
        void OnSelectTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (args.Parameter is int)
            {
                SelectTile((int)args.Parameter);
                args.Handled = true;
            }
        }

        #endregion SelectTile

        #region ShowCanvasAndReportPane

        /// <summary>
        /// Like ModifyPattern, the three pane-view commands are forwarded to their event pairs;
        /// with no subscriber the args are left untouched.
        /// </summary>
        void OnShowCanvasAndReportPaneCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            ShowReportAndCanvasPaneCanExecute?.Invoke(args);
        }

        void OnShowCanvasAndReportPaneCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ShowReportAndCanvasPaneExecute?.Invoke(args);
        }

        #endregion ShowCanvasAndReportPane

        #region ShowOnlyCanvasPane

        void OnShowOnlyCanvasPaneCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            ShowOnlyCanvasPaneCanExecute?.Invoke(args);
        }

        void OnShowOnlyCanvasPaneCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ShowOnlyCanvasPaneExecute?.Invoke(args);
        }

        #endregion ShowOnlyCanvasPane

        #region ShowOnlyReportPane

        void OnShowOnlyReportPaneCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            ShowOnlyReportPaneCanExecute?.Invoke(args);
        }

        void OnShowOnlyReportPaneCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ShowOnlyReportPaneExecute?.Invoke(args);
        }

        #endregion ShowOnlyReportPane

        #region StopCycling

        /// <summary>
        /// Only the StartStopSequence privilege matters. The command is enabled even with no
        /// selected tile, in which case the execute handler does nothing.
        /// </summary>
        void OnStopCyclingCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = Workspace.Privileges.HasPrivilege(Privilege.StartStopSequence);
            args.Handled = true;
        }

        void OnStopCyclingCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = SelectedState;
            state?.StopTileCycling();

            args.Handled = true;
        }

        #endregion StopCycling

        #region StopCyclingAll

        void OnStopCyclingAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = Workspace.Privileges.HasPrivilege(Privilege.StartStopSequence);
            args.Handled = true;
        }

        /// <summary>
        /// Stops every state in the list, hidden tiles included, and skips null entries.
        /// </summary>
        void OnStopCyclingAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            foreach (ITileState state in m_states)
            {
                state?.StopTileCycling();
            }

            args.Handled = true;
        }

        #endregion StopCyclingAll

        #region SynchronizeVideo

        /// <summary>
        /// The icon and text show the current synchronization setting. Enabled when a proxy is
        /// present but not logged on, or when the user may play back video.
        /// </summary>
        void OnSynchronizeVideoCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (SynchronizeVideo)
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallVideoSynchronized);
                args.OverridenName = TLanguage.GetString(6770);
            }
            else
            {
                args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallVideoNotSynchronized);
                args.OverridenName = TLanguage.GetString(5211);
            }

            args.CanExecute = Workspace.Proxy != null && !((IConnectionHandler)Workspace.Proxy).IsLoggedOn ||
                              Workspace.Privileges.HasPrivilege(Privilege.AllowPlaybackVideo);

            args.Handled = true;
        }

        /// <summary>
        /// Flipping the property runs OnSynchronizeVideoChanged, which refreshes this command and
        /// pushes the setting to the tiles' videos.
        /// </summary>
        void OnSynchronizeVideoCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            SynchronizeVideo = !SynchronizeVideo;

            args.Handled = true;
        }

        #endregion SynchronizeVideo

        #region ToggleExpandTile

        /// <summary>
        /// Uses the parameter or this layout's selected tile, never the child's. Allowed offline or
        /// with ChangeWorkspace, and only for a tile with content outside full-screen video; the
        /// icon and text follow the tile's IsExpanded.
        /// </summary>
        void OnToggleExpandTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, false);

            if ((state != null) && (Workspace != null))
            {
                if (!Workspace.IsConnected || Workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace))
                {
                    var stateContentIsNotNull = state.Content != null;

                    args.CanExecute = !IsFullscreenVideo && stateContentIsNotNull;

                    if (state.IsExpanded)
                    {
                        args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallShowBig);
                        args.OverridenName = TLanguage.GetString(1408);
                    }
                    else
                    {
                        args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallShowNormal);
                        args.OverridenName = TLanguage.GetString(1246);
                    }
                }
                else
                {
                    args.CanExecute = false;
                }
            }
            else
            {
                args.CanExecute = false;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Targets the child's selected tile while unpacked. The IsExpanded change reaches the
        /// owning layout's OnStateIsExpandedChanged, which collapses any other expanded tile there.
        /// </summary>
        void OnToggleExpandTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = UnpackedLayout == null ? SelectedState : UnpackedLayout.SelectedState;
            if (state != null)
            {
                state.IsExpanded = !state.IsExpanded;
            }

            args.Handled = true;
        }

        #endregion ToggleExpandTile

        #region ToggleFullscreenTile

        /// <summary>
        /// Needs a tile with content and, when connected, the ChangeWorkspace privilege. The icon
        /// and text follow this layout's IsFullscreenVideo.
        /// </summary>
        void OnToggleFullscreenTileCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, false);
            if (state != null)
            {
                var stateContentIsNotNull = state.Content != null;

                args.CanExecute = Workspace != null &&
                                  (!Workspace.IsConnected || Workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace)) &&
                                   stateContentIsNotNull;

                if (IsFullscreenVideo)
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallExitFullscreen);
                    args.OverridenName = TLanguage.GetString(4105);
                }
                else
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallFullscreen);
                    args.OverridenName = TLanguage.GetString(3860);
                }
            }
            else
            {
                args.CanExecute = false;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Flips this layout's flag and, if a child layout exists, flips the child's own flag too.
        /// Each is negated separately, so the two keep whatever relation they had. CyclePatternNext
        /// also calls this handler for parameters of 2000 and above.
        /// </summary>
        void OnToggleFullscreenTileCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            IsFullscreenVideo = !IsFullscreenVideo;
            if (UnpackedLayout is TileLayout)
            {
                var tileLayout = (TileLayout)UnpackedLayout;
                tileLayout.IsFullscreenVideo = !tileLayout.IsFullscreenVideo;
            }

            args.Handled = true;
        }

        #endregion ToggleFullscreenTile

        #region TogglePack

        /// <summary>
        /// Requires StartStopSequence; without it CanExecute stays false. The icon and text follow
        /// IsUnpacked.
        /// </summary>
        void OnTogglePackCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var canExecute = false;
            var state = GetCurrentTileState(args, false);

            if (Workspace.Privileges.HasPrivilege(Privilege.StartStopSequence))
            {
                if (IsUnpacked)
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallPageUnpack);
                    args.OverridenName = TLanguage.GetString(3902);
                }
                else
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallPagePack);
                    args.OverridenName = TLanguage.GetString(3903);
                }

                // While a group is unpacked, packing is allowed only outside full-screen video.
                // While packed, the selected tile must hold a group of more than one content that
                // is not remote sequenceable content.
                if (UnpackedContentGroup != null)
                {
                    // while unpacked, we can unpack only if we are in fullscreen mode
                    canExecute = !IsFullscreenVideo;
                }
                else if (state != null && state.Content != null && !(state.Content is IRemoteSequenceableContent))
                {
                    canExecute = state.Content.Contents.Count > 1;
                }
            }

            args.CanExecute = canExecute;
            args.Handled = true;
        }

        /// <summary>
        /// Whether UnpackedContentGroup is set chooses the direction. Packing takes the parameter
        /// as the content to make current; unpacking takes it as the group. A parameter of another
        /// type becomes null, and Pack or Unpack then falls back to the selected tile.
        /// </summary>
        void OnTogglePackCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (UnpackedContentGroup != null)
            {
                var parameter = args.Parameter as ITileContent;
                Pack(parameter);
            }
            else
            {
                var parameter = args.Parameter as ITileContentGroup;
                Unpack(parameter);
            }

            args.Handled = true;
        }

        #endregion TogglePack

        #region TogglePropertiesPane

        /// <summary>
        /// Acts on whichever TileLayout is the active page of the active monitor, which need not be
        /// this instance; other page types are ignored.
        /// </summary>
        void OnTogglePropertiesPaneCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (Workspace.ActiveMonitor.ActivePage is TileLayout tileLayout)
            {
                tileLayout.IsPropertiesPaneVisible = !tileLayout.IsPropertiesPaneVisible;
            }

            args.Handled = true;
        }

        /// <summary>
        /// Decides only when the active page is a TileLayout and a properties pane component is
        /// registered. It is disabled in tiles-only mode or when the pane is unavailable.
        /// </summary>
        void OnTogglePropertiesPaneEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var currentPage = Workspace.ActiveMonitor.ActivePage as TileLayout;
            var propertiesPane = Workspace.ActiveMonitor.SharedComponents[SharedComponents.PropertiesPane].FirstOrDefault();
            if ((currentPage != null) && propertiesPane != null)
            {
                args.CanExecute = !currentPage.ShowTilesOnly && propertiesPane.IsAvailable;
            }

            args.Handled = true;
        }

        #endregion TogglePropertiesPane

        #region ToggleShowTilesOnly

        /// <summary>
        /// Disabled in full-screen video, which manages ShowTilesOnly itself, when SupportsTiles is
        /// false, and without ChangeTilePattern.
        /// </summary>
        void OnToggleShowTilesOnlyCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = !IsFullscreenVideo && SupportsTiles && Workspace.Privileges.HasPrivilege(Privilege.ChangeTilePattern);
            args.Handled = true;
        }

        void OnToggleShowTilesOnlyCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ShowTilesOnly = !ShowTilesOnly;

            args.Handled = true;
        }

        #endregion ToggleShowTilesOnly

        #region ToggleStartStopCycling

        /// <summary>
        /// The icon and text reflect whether the tile is cycling. Enablement ignores the tile: it
        /// needs only a packed layout and StartStopSequence.
        /// </summary>
        void OnToggleStartStopCyclingCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            var state = GetCurrentTileState(args, false);

            if (state != null)
            {
                if (state.IsContentCycling)
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallPlayback);
                    args.OverridenName = TLanguage.GetString(5155);
                }
                else
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.SmallTileCyclingPause);
                    args.OverridenName = TLanguage.GetString(5154);
                }
            }

            args.CanExecute = !IsUnpacked && Workspace.Privileges.HasPrivilege(Privilege.StartStopSequence);
            args.Handled = true;
        }

        /// <summary>
        /// Toggles only the selected tile; without one nothing happens.
        /// </summary>
        void OnToggleStartStopCyclingCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            var state = SelectedState;
            state?.ToggleStartStopTileCycling();

            args.Handled = true;
        }

        #endregion ToggleStartStopCycling

        #region ToggleStartStopCyclingAll

        void OnToggleStartStopCyclingAllCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = !IsUnpacked && Workspace.Privileges.HasPrivilege(Privilege.StartStopSequence);
            args.Handled = true;
        }

        /// <summary>
        /// With a selected tile that has content, every state is set to the opposite of that tile's
        /// cycling, so mixed tiles end up alike: if the selected tile is cycling, all stop. Without
        /// such a tile, each state flips on its own. Hidden tiles are included.
        /// </summary>
        void OnToggleStartStopCyclingAllCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            bool? newValue = null;

            // Blindly take the opposite of current selected tile
            if (SelectedState != null && SelectedState.Content != null)
            {
                newValue = !SelectedState.IsContentCycling;
            }

            foreach (ITileState state in m_states)
            {
                state.IsContentCycling = newValue ?? !state.IsContentCycling;
            }

            args.Handled = true;
        }

        #endregion ToggleStartStopCyclingAll

        #region Synchronized

        /// <summary>
        /// Shared evaluation for the playback "All" commands. It asks each tile's current content
        /// (the child's tiles while unpacked) and stops at the first content that enables the
        /// command. Tiles without content are skipped; if no content enables it, CanExecute stays
        /// false.
        /// </summary>
        void OnSynchronizedCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            args.CanExecute = false;

            var states = UnpackedLayout != null ? UnpackedLayout.States : States;

            foreach (var state in states)
            {
                if (state.Content != null)
                {
                    var content = state.Content.Current;
                    if (content != null)
                    {
                        content.EvaluateCommand(command, args);
                        if (args.CanExecute)
                        {
                            break;
                        }
                    }
                }
            }

            args.Handled = true;
        }

        /// <summary>
        /// Without a parameter, a clone of the selected tile's current content becomes the
        /// parameter of a fresh args object, so every tile receives the same reference content; a
        /// given parameter passes through unchanged. Handled is reset before each tile so every
        /// content runs the command, and only the original args is finally marked handled.
        /// </summary>
        void OnSynchronizedCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ExecuteCommandEventArgs localArgs;
            if (args.Parameter == null && SelectedContent != null)
            {
                localArgs = new ExecuteCommandEventArgs((SelectedContent.Current).Clone());
            }
            else
            {
                localArgs = args;
            }

            var states = UnpackedLayout != null ? UnpackedLayout.States : States;

            foreach (var state in states)
            {
                if (state.Content != null)
                {
                    var content = state.Content.Current;
                    if (content != null)
                    {
                        localArgs.Handled = false;

                        content.ExecuteCommand(command, localArgs);
                    }
                }
            }

            args.Handled = true;
        }

        #endregion Synchronized

        /// <summary>
        /// Starts from a state passed as the parameter, or else SelectedState. When
        /// checkUnpackedLayout is set and a child layout exists, the child's selected state
        /// replaces it even if a parameter was given.
        /// </summary>
        ITileState GetCurrentTileState(EvaluateCommandEventArgs args, bool checkUnpackedLayout)
        {
            var state = args.Parameter as ITileState ?? SelectedState;

            if (checkUnpackedLayout && UnpackedLayout != null)
            {
                state = UnpackedLayout.SelectedState;
            }

            return state;
        }

        #endregion Command Handlers

        #region Interfaces Impl.

        /// <summary>
        /// A multi-tile content with more than one item is split into one copy per item. The
        /// pattern is enlarged to the default for that count when too small, and Show(list) spreads
        /// the copies over free tiles, ignoring state, selectTile and unpack. Example: six items on
        /// a four-tile pattern switch to the default six-item pattern first. Otherwise the content
        /// goes into the given state if that state supports it; false means it did not.
        /// </summary>
        public bool Show(ITileContentGroup content, TileState state, bool selectTile, bool unpack)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            var showSuccess = false;

            var multiTileContent = content as IMultiTileContent;
            if ((multiTileContent != null) && (multiTileContent.Contents.Count > 1))
            {
                int contentCount = multiTileContent.Contents.Count;
                var contentToShow = new List<ITileContentGroup>(contentCount);

                foreach (var media in multiTileContent.Contents)
                {
                    // Each tile gets its own copy of the multi-content, merged with exactly one of
                    // its items.
                    var copy = multiTileContent.Clone(false);
                    copy.Merge(media);
                    contentToShow.Add(copy);
                }

                if (Pattern.Count < contentCount)
                {
                    Pattern = TilePattern.GetDefaultPattern(contentCount);
                }

                Show(contentToShow);

                showSuccess = true;
            }
            else
            {
                if (state.IsContentSupported(content))
                {
                    // Saved before the tile is selected, so m_lastSelectedState keeps whichever
                    // tile was selected before this call.
                    SaveSelectedState();

                    // Selection is skipped while unpacked, so the packed layout's selection does
                    // not move.
                    if (selectTile && !IsUnpacked)
                    {
                        state.IsSelected = true;
                    }

                    ApplyContent(content, state);

                    // And unpack
                    if (unpack)
                    {
                        Unpack(content);
                    }

                    showSuccess = true;
                }
            }

            return showSuccess;
        }

        /// <summary>
        /// Same as the four-argument overload without unpacking.
        /// </summary>
        public bool Show(ITileContentGroup content, TileState state, bool selectTile)
        {
            return Show(content, state, selectTile, false);
        }

        /// <summary>
        /// Unpacks a content group.
        /// </summary>
        /// <param name="contentGroup">ITileContentGroup to unpack</param>
        public void Unpack(ITileContentGroup contentGroup)
        {
            // A null group means the selected tile's content; if that is missing too,
            // UnpackedContentGroup becomes null.
            if (contentGroup == null && SelectedState != null)
            {
                contentGroup = SelectedState.Content;
            }

            if (contentGroup != null)
            {
                // The flag is set before UnpackedContentGroup is assigned. IsUnpacked is therefore
                // already true when the property callback builds the child layout and raises
                // Unpacked for its tiles, and when UpdateVideoSynchronization runs.
                contentGroup.IsUnpacked = true;
            }

            SelectedContent = contentGroup;
            UnpackedContentGroup = contentGroup;

            UpdateVideoSynchronization();

            // The final Unpacked event names the selected tile or, with none selected, the tile
            // that holds the group; it can still be null.
            var state = SelectedState;
            if (state == null)
            {
                var index = FindState(contentGroup);
                if (index > -1)
                {
                    state = m_states[index];
                }
            }

            OnUnpacked(state);
        }

        /// <summary>
        /// Rebuilds DisplayedEntities from the visible tiles. An EntityContentGroup contributes its
        /// GUID; otherwise a current EntityContent contributes its GUID. The HashSet drops
        /// duplicates, so two tiles showing the same entity give one entry.
        /// </summary>
        public void UpdateHighlightedItems()
        {
            ITilePattern currentPattern = Pattern;
            var entityGuids = new HashSet<Guid>();

            foreach (var state in m_states)
            {
                var indexOfTile = m_states.IndexOf(state);
                // States past Pattern.Count are hidden and contribute nothing.
                if (indexOfTile > (currentPattern.Count - 1))
                {
                    continue;
                }

                var content = state.Content;

                if (content is EntityContentGroup)
                {
                    var entityGuid = ((EntityContentGroup)content).EntityGuid;
                    entityGuids.Add(entityGuid);
                }
                else if (content?.Current is EntityContent)
                {
                    var entityGuid = ((EntityContent)content.Current).EntityGuid;
                    entityGuids.Add(entityGuid);
                }
            }

            // A new list object is assigned on every call, so a property change is raised even
            // when the GUIDs are unchanged.
            DisplayedEntities = new List<Guid>(entityGuids);
        }

        #endregion

        #region Public Members

        public Guid Guid { get; protected set; }

        /// <summary>
        /// Redeclares the base Name only to attach the remoting attribute; reads and writes pass
        /// straight through to base.Name.
        /// </summary>
        [RemoteProperty("{7822FEA5-2CD4-451A-B00A-76097309F7F0}")]
        public new string Name
        {
            get => base.Name;

            set => base.Name = value;
        }

        public bool IsLayoutPaused
        {
            get => (bool)GetValue(IsLayoutPausedProperty);
            set => SetValue(IsLayoutPausedProperty, value);
        }

        public bool IsAlarmArmed
        {
            get => (bool)GetValue(IsAlarmArmedProperty);
            set => SetValue(IsAlarmArmedProperty, value);
        }

        public bool IsAlarmTrackingEnabled
        {
            get => (bool)GetValue(IsAlarmTrackingEnabledProperty);
            set => SetValue(IsAlarmTrackingEnabledProperty, value);
        }

        /// <summary>
        /// Defaults for derived layouts: the base layout reports no carousel, shows the tile
        /// widget, and reports false for FixedWidthDashboard.
        /// </summary>
        public virtual bool CanUseCarousel => false;

        public virtual bool ShowTileWidget => true;

        public virtual bool FixedWidthDashboard => false;

        /// <summary>
        /// The base always reports CameraEvents and ignores writes. CreateStates arms new tiles
        /// when the mode differs from CameraEvents, which only an override can cause.
        /// </summary>
        public virtual AlarmMonitoredMode AlarmMonitoredMode
        {
            get => AlarmMonitoredMode.CameraEvents;
            set { }
        }

        public double CanvasHeight
        {
            get => (double)GetValue(CanvasHeightProperty);
            set => SetValue(CanvasHeightProperty, value);
        }

        public IList<Guid> DisplayedEntities
        {
            get => (IList<Guid>)GetValue(DisplayedEntitiesProperty);
            private set => SetValue(DisplayedEntitiesPropertyKey, value);
        }

        public ITileLayout DisplayedLayout
        {
            get => (ITileLayout)GetValue(DisplayedLayoutProperty);
            protected set => SetValue(DisplayedLayoutProperty, value);
        }

        /// <summary>
        /// Set and cleared by OnStateIsExpandedChanged, which keeps at most one tile expanded at a
        /// time; DisplayContent puts new content into this tile when it is set.
        /// </summary>
        public ITileState ExpandedState { get; private set; }

        /// <summary>
        /// Checks only visible tiles, and stops early if the list is shorter than the pattern.
        /// Locked tiles count as free here, so FindEmptyTile can still return null after this
        /// returns true.
        /// </summary>
        public bool HasFreeTile
        {
            get
            {
                for (var index = 0; index < Pattern.Count; index++)
                {
                    if (index >= m_states.Count)
                    {
                        break;
                    }

                    if (((TileState)m_states[index]).Content == null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsDisarmingAllStates { get; set; }

        /// <summary>
        /// Derived from the tiles, not from UnpackedContentGroup: true when any state in the list,
        /// hidden or not, holds a group flagged IsUnpacked. Unpack sets that flag, and Pack clears
        /// it together with the property.
        /// </summary>
        public bool IsUnpacked
        {
            get
            {
                foreach (ITileState state in States)
                {
                    if (state.Content != null && state.Content.IsUnpacked)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsUpdatingStateIsExpanded { get; set; }

        [RemoteProperty("{F6964A1D-3377-4A0D-8880-C6A9984A3ED4}")]
        public bool IsFullscreenVideo
        {
            get => (bool)GetValue(IsFullscreenVideoProperty);

            set => SetValue(IsFullscreenVideoProperty, value);
        }

        [RemoteProperty("{7051EB6B-B7C3-43AF-AF31-C26272F808C0}")]
        public bool IsPropertiesPaneVisible
        {
            get => (bool)GetValue(IsPropertiesPaneVisibleProperty);

            set => SetValue(IsPropertiesPaneVisibleProperty, value);
        }

        /// <summary>
        /// When true, EvaluateCommand and ExecuteCommand answer every command themselves: disabled,
        /// handled, and with no result.
        /// </summary>
        public bool IsReadOnly { get; set; }

        [RemoteProperty("{56CD17AB-6250-423D-B627-343050278A41}")]
        public bool IsTileTrackingEnabled
        {
            get => (bool)GetValue(IsTileTrackingEnabledProperty);

            set => SetValue(IsTileTrackingEnabledProperty, value);
        }

        /// <summary>
        /// When set, RetrieveActiveContent returns it instead of SelectedContent.
        /// </summary>
        public ITileContentGroup OverridenActiveContent { get; set; }

        [RemoteProperty("{1A47422C-14C2-4B33-9B94-A2E8577D4C66}")]
        public ITilePattern Pattern
        {
            get => (ITilePattern)GetValue(PatternProperty);

            set => SetValue(PatternProperty, value);
        }

        /// <summary>
        /// The interface setter casts to TilePattern, so any other ITilePattern implementation is
        /// stored as null.
        /// </summary>
        ITilePattern ITileLayout.Pattern
        {
            get => Pattern;

            set
            {
                var pattern = value as TilePattern;
                Pattern = pattern;
            }
        }

        public double ReportHeight
        {
            get => (double)GetValue(ReportHeightProperty);
            set => SetValue(ReportHeightProperty, value);
        }

        public ITileContentGroup SelectedContent
        {
            get => (ITileContentGroup)GetValue(SelectedContentProperty);

            protected set => SetValue(SelectedContentPropertyKey, value);
        }

        public ITileState SelectedState
        {
            get => (ITileState)GetValue(SelectedStateProperty);

            protected set => SetValue(SelectedStatePropertyKey, value);
        }

        public bool ShowTilesOnly
        {
            get => (bool)GetValue(ShowTilesOnlyProperty);

            set => SetValue(ShowTilesOnlyProperty, value);
        }

        public bool SupportsTiles
        {
            get => (bool)GetValue(SupportsTilesProperty);

            set => SetValue(SupportsTilesProperty, value);
        }

        [RemoteProperty("{41732C0E-1C74-449B-9F68-C9B2A63269AA}")]
        public bool SynchronizeVideo
        {
            get => (bool)GetValue(SynchronizeVideoProperty);

            set => SetValue(SynchronizeVideoProperty, value);
        }

        /// <summary>
        /// The getter wraps the live list in a new ReadOnlyCollection, which reflects later changes
        /// but cannot make them. The internal setter copies states in without subscribing or
        /// unsubscribing them, which is why CloneCore subscribes the clones before assigning them.
        /// </summary>
        public IList<ITileState> States
        {
            get => new ReadOnlyCollection<ITileState>(m_states);
            internal set
            {
                m_states.Clear();
                foreach (var state in value)
                {
                    m_states.Add(state);
                }
            }
        }

        public TileLayoutPaneViews TileLayoutPaneView
        {
            get => (TileLayoutPaneViews)GetValue(TileLayoutPaneViewProperty);

            set => SetValue(TileLayoutPaneViewProperty, value);
        }

        /// <summary>
        /// Written through the read-only key, but the setter is public. Pack and Unpack set it, and
        /// the change callback builds or disposes the child layout.
        /// </summary>
        public ITileContentGroup UnpackedContentGroup
        {
            get => (ITileContentGroup)GetValue(UnpackedContentGroupPropertyKey.DependencyProperty);
            set => SetValue(UnpackedContentGroupPropertyKey, value);
        }

        /// <summary>
        /// Only OnUnpackedContentGroupChanged and Dispose set it.
        /// </summary>
        public ITileLayout UnpackedLayout
        {
            get => (ITileLayout)GetValue(UnpackedLayoutPropertyKey.DependencyProperty);
            private set => SetValue(UnpackedLayoutPropertyKey, value);
        }

        /// <summary>
        /// Raised with the layout as sender and the same args each time any state raises its
        /// CoerceContent. IsTileTrackingEnabledChanged follows the layout-wide tracking switch, and
        /// PatternChanged is raised at the end of OnPatternChanged, after states are topped up.
        /// </summary>
        public event EventHandler<CoerceContentEventArgs> CoerceContent;

        public event EventHandler IsTileTrackingEnabledChanged;

        public event EventHandler PatternChanged;

        /// <summary>
        /// Raised by OnSwapTile with both indexes, after the states have traded places.
        /// </summary>
        public event EventHandler<SwapTileEventArgs> SwapTile;

        /// <summary>
        /// Raised from OnPacked, which runs at the end of Pack and also in the UnpackedContentGroup
        /// callback when the child layout is disposed; subscribers can receive it more than once
        /// for a single Pack.
        /// </summary>
        public event EventHandler<PackedEventArgs> Packed;

        /// <summary>
        /// Occurs when a active ITileState contains content is unpacked.
        /// </summary>
        public event EventHandler<UnpackedEventArgs> Unpacked;

        /// <summary>
        /// Raised by PerformLayout, which also runs whenever UnpackedLayout changes.
        /// </summary>
        public event EventHandler UpdateLayout;

        /// <summary>
        /// Raised by OnSelectedStateChanged, with null event args, after SelectedContent has been
        /// refreshed.
        /// </summary>
        public event EventHandler SelectedStateChanged;

        #endregion

        #region Public Functions

        /// <summary>
        /// After the base initialization, each state and its content receive the workspace. Content
        /// that reports itself invalid is removed from its tile without marking the layout dirty.
        /// The multi-monitor subscription made here is removed in Dispose, and the armed aggregate
        /// is computed last, once the states are set up.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            foreach (var state in m_states)
            {
                ((IWorkspaceExtension)state).Initialize(Workspace);
                var content = state.Content;
                if (content != null)
                {
                    content.Initialize(Workspace);
                    if (!content.IsValid)
                    {
                        // content will not be valid if file has been deleted outside of SC
                        SetStateContent(state, null);
                    }
                }
            }

            if (Workspace != null)
            {
                Workspace.IsMultipleMonitorPropertyChanged += OnWorkspaceIsMultipleMonitorPropertyChanged;
            }

            EvaluateArmedStatus();
        }

        /// <summary>
        /// Allows to activate the page instance in its parent monitor.
        /// </summary>
        public bool Activate()
        {
            // Finds the first monitor whose pages contain this layout, makes it the active
            // monitor, and makes this its active page. Returns false when there is no workspace or
            // no such monitor.
            if (Workspace != null)
            {
                foreach (var monitor in Workspace.Monitors)
                {
                    if (monitor.Pages.Contains(this))
                    {
                        Workspace.ActiveMonitor = monitor;
                        monitor.ActivePage = this;
                        return true;
                    }
                }
            }

            return false;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// CreateInstanceCore makes an object of the same runtime type; if that fails the result is
        /// null and nothing is copied.
        /// </summary>
        public ITileLayout Clone()
        {
            var clone = CreateInstanceCore() as TileLayout;
            if (clone != null)
            {
                CloneCore(clone);
            }

            return clone;
        }

        /// <summary>
        /// Each state is cloned and subscribed to the new layout before the list is installed.
        /// States are assigned before Pattern, so the pattern change's CreateStates adds states
        /// only when the cloned list is shorter than the pattern. Initialization with this layout's
        /// workspace comes last.
        /// </summary>
        protected virtual void CloneCore(ITileLayout clone)
        {
            var newTileLayout = clone as TileLayout;
            if (newTileLayout != null)
            {
                var newStates = new List<ITileState>();
                foreach (var state in m_states)
                {
                    var clonedState = state.Clone();
                    newTileLayout.SubscribeState(clonedState);
                    newStates.Add(clonedState);
                }

                newTileLayout.States = newStates;
                newTileLayout.Pattern = Pattern;
                newTileLayout.IsSelectorPaneVisible = IsSelectorPaneVisible;
                newTileLayout.SelectorPaneWidth = SelectorPaneWidth;
                newTileLayout.IsPropertiesPaneVisible = IsPropertiesPaneVisible;

                newTileLayout.Initialize(Workspace);
            }
        }

        /// <summary>
        /// Creates an instance of a tile layout.
        /// </summary>
        /// <returns>A new tile layout instance or null if creation fails for any reason</returns>
        /// <remarks>
        /// <para>It is assumed that derived classes always have a constructor with zero parameters.</para>
        /// </remarks>
        protected virtual ITileLayout CreateInstanceCore()
        {
            var type = GetType();
            ITileLayout instance = null;

            try
            {
                // Passing true allows a non-public parameterless constructor; any exception is
                // swallowed and null is returned.
                instance = Activator.CreateInstance(type, true) as ITileLayout;
            }
            catch
            {
            }

            return instance;
        }

        /// <summary>
        /// A read-only layout disables everything. Otherwise a different DisplayedLayout gets the
        /// first chance, and the base handlers run only if it left the command unhandled.
        /// </summary>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (IsReadOnly)
            {
                // read only => ignore all commands
                args.CanExecute = false;
                args.Handled = true;

                return;
            }

            var displayedLayout = DisplayedLayout;
            if ((displayedLayout != null) && (displayedLayout != this))
            {
                // Give a chance to this instance to deal with command first
                displayedLayout.EvaluateCommand(command, args);
            }

            if (!args.Handled)
            {
                base.EvaluateCommand(command, args);
            }
        }

        /// <summary>
        /// Same routing as EvaluateCommand; a read-only layout clears Result and marks the command
        /// handled without running it.
        /// </summary>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (IsReadOnly)
            {
                // read only => ignore all commands
                args.Result = null;
                args.Handled = true;

                return;
            }

            // Give a chance to current layout to handle the command first
            var displayedLayout = DisplayedLayout;
            if ((displayedLayout != null) && (displayedLayout != this))
            {
                // Give a chance to this instance to deal with command first.
                // Note: If the command is not two-phase. This will force the command to be immediately executed
                displayedLayout.ExecuteCommand(command, args);
            }

            // If it's not handled, it must be dealt by the base (Input binding driven commands)
            if (!args.Handled)
            {
                base.ExecuteCommand(command, args);
            }
        }

        /// <summary>
        /// Collects prefetch queries from the content of every state in the list, hidden tiles
        /// included; tiles without content or without queries add nothing.
        /// </summary>
        public override ICollection<PrefetchQueryData> Prefetch()
        {
            var prefetchQueries = new List<PrefetchQueryData>(m_states.Count);

            foreach (var state in m_states)
            {
                var content = state.Content;
                if (content != null)
                {
                    var results = ((IContent)content).Prefetch();
                    if (results != null)
                    {
                        prefetchQueries.AddRange(results);
                    }
                }
            }

            return prefetchQueries;
        }

        /// <summary>
        /// Empties every state that CanClearTile allows, hidden ones included. IsDirty is OR-ed, so
        /// one changed tile makes the layout dirty, and an already dirty layout stays dirty.
        /// </summary>
        public void Clear()
        {
            foreach (TileState state in m_states)
            {
                if (state.Content != null && CanClearTile(state))
                {
                    IsDirty |= SetStateContent(state, null);
                }
            }
        }

        public void ApplyContent(ITileContentGroup content, int tile)
        {
            ApplyContent(content, tile, true);
        }

        /// <summary>
        /// Only the upper bound is checked here; a negative index reaches the list indexer, which
        /// throws the same exception type.
        /// </summary>
        public void ApplyContent(ITileContentGroup content, int tile, bool copySelectedTileInfo)
        {
            if (tile >= m_states.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var state = m_states[tile];

            ApplyContent(content, state, copySelectedTileInfo);
        }

        public void ApplyContent(ITileContentGroup content, ITileState state)
        {
            ApplyContent(content, state, true);
        }

        /// <remarks>
        /// This method cannot be private since it's called by serialization and reflection to recreate objects
        /// </remarks>
        public virtual void ApplyContent(ITileContentGroup content, ITileState state, bool copySelectedTileInfo)
        {
            // A null state throws; null content is allowed and empties the tile. This
            // implementation does not read copySelectedTileInfo.
            if (state == null)
            {
                throw new ArgumentNullException();
            }

            // In ReportOnly view, the workspace is asked to show both panes, with this page as the
            // target, so the tile that receives the content is visible.
            if (TileLayoutPaneView == TileLayoutPaneViews.ReportOnly)
            {
                var commandContext = new CommandContext(null)
                {
                    TargetPage = this
                };

                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ShowCanvasAndReportPane, commandContext);
            }

            // IsDirty is assigned, not OR-ed, so it becomes true only if this tile's content
            // reference changed; re-applying the same content sets it to false.
            IsDirty = SetStateContent(state, content);
        }

        /// <summary>
        /// Like ApplyContent, but not virtual and without the ReportOnly pane switch.
        /// </summary>
        public void ApplyCarouselContent(ITileContentGroup content, int tile)
        {
            if (tile >= m_states.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var state = m_states[tile];

            IsDirty = SetStateContent(state, content);
        }

        /// <summary>
        /// FindState locates the source tile by reference; content not shown in any tile makes this
        /// a no-op.
        /// </summary>
        public void MoveContent(ITileContentGroup content, int tile)
        {
            if (tile >= m_states.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var sourceTile = FindState(content);

            if (sourceTile < 0)
            {
                return;
            }

            MoveContent(sourceTile, tile);
        }

        /// <summary>
        /// Recover arming states from a previously saved list of states
        /// </summary>
        /// <param name="savedStates"></param>
        public void LoadArmingStates(List<ITileState> savedStates)
        {
            // When the saved list is shorter than the pattern, saved values fill the first tiles,
            // and the remaining visible tiles are disarmed and untracked. Example: two saved
            // states and a four-tile pattern copy tiles 0 and 1 and reset tiles 2 and 3. Otherwise
            // the first Pattern.Count saved states are copied and any extra ones are ignored.
            // IsLayoutPaused is cleared in both cases.
            if (Pattern.Count > savedStates.Count)
            {
                // Default pattern is probably used ! (alarmTileCount > savedStates.Count)
                // We have to check if we have enough tile to consider the number of saved tiles.
                // 1-We update the first alarmStates.Count states separatly from default configuration.
                // 2-Then we disarm remaining tile (because some of them wasn't define in previous configuration)
                var i = 0;
                for (; i < savedStates.Count; i++)
                {
                    States[i].IsAlarmArmed = savedStates[i].IsAlarmArmed;
                    States[i].IsTracking = savedStates[i].IsTracking;
                }

                // Remaining tiles of the default pattern are disarmed and not tracking
                for (; i < Pattern.Count; i++)
                {
                    States[i].IsAlarmArmed = false;
                    States[i].IsTracking = false;
                }
            }
            else
            {
                for (var i = 0; i < Pattern.Count; i++)
                {
                    States[i].IsAlarmArmed = savedStates[i].IsAlarmArmed;
                    States[i].IsTracking = savedStates[i].IsTracking;
                }
            }

            IsLayoutPaused = false;
        }

        /// <summary>
        /// Save alarm tile arming states in case of the need to be reloaded
        /// </summary>
        /// <returns></returns>
        public List<ITileState> SaveArmingStates()
        {
            // Clones every state, hidden ones included, so later changes to the live states do not
            // alter the snapshot, then marks the layout paused until LoadArmingStates runs.
            var savedStates = new List<ITileState>();
            // Copy elements because what's in States go change with LoadState
            var curList = new List<ITileState>(States);
            foreach (var state in curList)
            {
                var clone = state.Clone();
                savedStates.Add(clone);
            }

            IsLayoutPaused = true;

            return savedStates;
        }

        /// <summary>
        /// Only the upper side of each index is checked; equal indexes do nothing.
        /// </summary>
        public void MoveContent(int tileSourceId, int tileDestinationId)
        {
            if (tileSourceId >= m_states.Count || tileDestinationId >= m_states.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (tileSourceId != tileDestinationId)
            {
                OnSwapTile(tileSourceId, tileDestinationId);
                if (ClearSwappedTile)
                {
                    m_states[tileSourceId].Content = null;
                    m_states[tileSourceId].ResetHistory(null);
                }
            }
        }

        /// <summary>
        /// Packs the unpacked content group.
        /// </summary>
        /// <param name="content">The content to make current in the packed group</param>
        public void Pack(ITileContent content)
        {
            // With no content given, the selected tile's current content becomes the group's
            // current item.
            if (content == null && SelectedState != null && SelectedState.Content != null)
            {
                content = SelectedState.Content.Current;
            }

            // Each member is handed the group again through UpdateParentGroup before the chosen
            // content becomes current.
            if (UnpackedContentGroup != null)
            {
                foreach (var member in UnpackedContentGroup.Contents)
                {
                    member.UpdateParentGroup(UnpackedContentGroup);
                }

                if (content != null)
                {
                    UnpackedContentGroup.Current = content;
                }

                // The flag is cleared before the property, so IsUnpacked is false by the time the
                // callback disposes the child layout and raises Packed. Video synchronization is
                // then recomputed for packed mode.
                UnpackedContentGroup.IsUnpacked = false;
                UnpackedContentGroup = null;
            }

            UpdateVideoSynchronization();

            OnPacked();
        }

        public virtual ITileContentGroup RetrieveActiveContent()
        {
            return OverridenActiveContent ?? SelectedContent;
        }

        /// <summary>
        /// Out-of-range numbers are ignored; setting IsSelected lets OnStateIsSelectedChanged
        /// update SelectedState.
        /// </summary>
        public virtual void SelectTile(int tileNumber)
        {
            // Select the first tile in non edit mode
            if ((tileNumber >= 0) && (tileNumber < m_states.Count))
            {
                ((TileState)m_states[tileNumber]).IsSelected = true;
            }
        }

        /// <summary>
        /// Save the current selected state
        /// </summary>
        public void SaveSelectedState()
        {
            m_lastSelectedState = SelectedState;
        }

        /// <summary>
        /// Figure out if the given content is supported (&lt;==&gt; there is a plugin able to handle it).
        /// </summary>
        /// <param name="content">ITileContentGroup to display</param>
        /// <returns>True if the content is supported</returns>
        /// <remarks>
        /// <para>Call this method to know if the content is supported and adapt the behavior as needed (e.g. Create a completely new layout containing more or less than 4 tiles to display multiple content instead of one)</para>
        /// </remarks>
        public virtual bool IsContentSupported(ITileContentGroup content)
        {
            // An empty layout supports nothing. Otherwise a plugin context with the selected state
            // is offered to each TileViewBuilder component, and the first component that accepts
            // it settles the answer.
            if (m_states.Count <= 0)
            {
                return false;
            }

            var context = new TilePluginContext(this, SelectedState, content, null);

            foreach (var component in Workspace.Components[Components.TileViewBuilder])
            {
                if (((ITileViewer)component).IsSupported(context))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The cast yields null if the built action is of another type.
        /// </summary>
        public virtual UpdateCurrentTileContextAction GetCurrentTileContext()
        {
            // Just creating a new context to make sure the return type is the same as the next overrides
            return ActionBuilder.Build(ActionType.UpdateCurrentTileContext) as UpdateCurrentTileContextAction;
        }


        /// <summary>
        /// Displays content in a specific tile state.
        /// </summary>
        /// <param name="content">ITileContentGroup.</param>
        /// <param name="tile">The index of the tile.</param>
        public void Show(ITileContentGroup content, int tile)
        {
            // Shorthand with copySelectedTileInfo set to true.
            Show(content, tile, true);
        }

        /// <summary>
        /// Displays content in a specific tile state.
        /// </summary>
        /// <param name="content">ITileContentGroup.</param>
        /// <param name="tile">The index of the tile.</param>
        /// <param name="copySelectedTileInfo"></param>
        public void Show(ITileContentGroup content, int tile, bool copySelectedTileInfo)
        {
            // Goes straight to ApplyContent by index. Unlike the state-based Show, it does no
            // support check, changes no selection and saves no selection.
            ApplyContent(content, tile, copySelectedTileInfo);
        }

        /// <summary>
        /// Displays content in a tile state.
        /// </summary>
        /// <param name="content">ITileContentGroup.</param>
        /// <param name="selectTile"></param>
        /// <param name="showInFreeTileOnly"></param>
        /// <returns>True if the content can be displayed in this layout.</returns>
        /// <remarks>
        /// <para>You MAY not want to overwrite any existing tile ! In this case set <c>showInFreeTileOnly</c> to true. The method then does not show the content if there is no free tile (or if the content does not fit in any tile).</para>
        /// </remarks>
        public virtual bool Show(ITileContentGroup content, bool selectTile, bool showInFreeTileOnly)
        {
            // An unlocked empty tile is preferred. If none exists and overwriting is allowed, the
            // oldest unlocked tile with content is reused, whether tracked or not, skipping armed
            // alarm tiles. Returns false when neither exists.
            var tileState = FindEmptyTile() as TileState;
            if (tileState == null)
            {
                if (showInFreeTileOnly)
                {
                    return false;
                }

                // no free tile found, we choose the oldest one.
                tileState = FindOldestTile(true) as TileState;
                if (tileState == null)
                {
                    return false;
                }
            }

            return Show(content, tileState, selectTile);
        }

        /// <summary>
        /// Alarm content only takes empty tiles that are not armed, while other content may fill an
        /// armed empty tile. After the same oldest-tile fallback, the content is shown and, if
        /// requested, unpacked.
        /// </summary>
        public virtual bool Show(ITileContentGroup content, bool selectTile, bool showInFreeTileOnly, bool unpack)
        {
            // Don't show alarms on empty tile if there are some armed to not hide them
            var tileState = content is IAlarmContent ? FindEmptyTile(false) as TileState : FindEmptyTile() as TileState;

            if (tileState == null)
            {
                if (showInFreeTileOnly)
                {
                    return false;
                }

                // no free tile found, we choose the oldest one.
                tileState = FindOldestTile(true) as TileState;
                if (tileState == null)
                {
                    return false;
                }
            }

            return Show(content, tileState, selectTile, unpack);
        }

        /// <summary>
        /// Overwrites the oldest tile when no tile is free.
        /// </summary>
        public virtual bool Show(ITileContentGroup content, bool selectTile)
        {
            return Show(content, selectTile, false);
        }

        /// <summary>
        /// Also selects the tile that receives the content.
        /// </summary>
        public virtual bool Show(ITileContentGroup content)
        {
            return Show(content, true);
        }

        /// <summary>
        /// Displays many contents at once
        /// </summary>
        /// <param name="contents">List of content</param>
        /// <remarks>If thare are not enough tiles, an error is displayed</remarks>
        public virtual void Show(IEnumerable<ITileContentGroup> contents)
        {
            // A null sequence throws.
            if (contents == null)
            {
                throw new ArgumentNullException();
            }

            // Count free tiles
            int freeTileCount = 0;
            // Free tiles are counted among visible tiles only, and locked empty tiles count too.
            for (int index = 0; index < Pattern.Count; index++)
            {
                if (((TileState)m_states[index]).Content == null)
                {
                    freeTileCount++;
                }
            }

            int count = 0;
            // Only the first content selects its tile. When there are more contents than free
            // tiles, the earlier ones stay shown, an error text is queued, and the rest are
            // dropped; for example, three free tiles and five contents show three.
            foreach (ITileContentGroup content in contents)
            {
                // forbid to show more than the pattern size !
                if (count >= freeTileCount)
                {
                    DisplayError(TLanguage.GetString(3595), EmoMessageBoxImage.Error);
                    return;
                }

                Show(content, count == 0);
                count++;
            }
        }

        /// <summary>
        /// Never changes which tile is selected: only the selected tile is considered. Returns
        /// false when nothing is selected or the content is unsupported.
        /// </summary>
        public virtual bool ShowInActiveTile(ITileContentGroup content)
        {
            // When sending GIS events over tag channel, only the selected tile should be shown
            var selectedTile = SelectedState as TileState;

            if (selectedTile == null)
            {
                return false;
            }

            if (selectedTile.IsContentSupported(content))
            {
                SaveSelectedState();

                ApplyContent(content, selectedTile);

                return true;
            }

            return false;
        }

        #endregion Public Functions

        #region Methods

        /// <summary>
        /// Raises UpdateLayout through OnUpdateLayout.
        /// </summary>
        public void PerformLayout()
        {
            OnUpdateLayout();
        }

        /// <summary>
        /// Restarts the tile's history from its current content and invalidates the back and
        /// forward commands, so their enabled state is evaluated again. Invalidation is skipped
        /// without a workspace or command manager.
        /// </summary>
        public void ResetTileHistory(ITileState state)
        {
            if (state == null)
            {
                return;
            }

            state.ResetHistory(state.Content);
            if ((Workspace != null) && (Workspace.CommandManager != null))
            {
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.NavigateBackTile, state.Content);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.NavigateForwardTile, state.Content);
            }
        }

        /// <summary>
        /// A tile can be cleared only when it has content, full-screen video is off, it is not an
        /// armed alarm tile whose alarm is active, and nothing is unpacked.
        /// </summary>
        public bool CanClearTile(ITileState tileState)
        {
            if ((tileState == null) || (tileState.Content == null))
            {
                return false;
            }

            if (IsFullscreenVideo)
            {
                return false;
            }

            if (tileState.IsAlarmArmed && tileState.Content is IAlarmContent && ((IAlarmContent)tileState.Content).State.IsActive())
            {
                return false;
            }

            return !IsUnpacked;
        }

        #endregion Methods

        #region Subscribing/Unsubscribing States

        /// <summary>
        /// Attaches this layout's handlers to nine state events. CreateState,
        /// ApplySerializationData and CloneCore pass new states through here; the States setter
        /// does not.
        /// </summary>
        private void SubscribeState(ITileState state)
        {
            if (state != null)
            {
                state.CoerceContent += OnStateCoerceContent;
                state.ContentChanged += OnStateContentChanged;
                state.IsExpandedChanged += OnStateIsExpandedChanged;
                state.IsSelectedChanged += OnStateIsSelectedChanged;
                state.IsTailingChanged += OnStateIsTailingChanged;
                state.IsTrackingChanged += OnStateIsTrackingChanged;
                state.IsAlarmArmedChanged += OnStateIsAlarmArmedChanged;
                state.CommandExecuted += OnStateCommandExecuted;
                state.Modified += OnStateModified;
            }
        }

        /// <summary>
        /// Exact mirror of SubscribeState, used by Dispose.
        /// </summary>
        private void UnsubscribeState(ITileState state)
        {
            if (state != null)
            {
                state.CoerceContent -= OnStateCoerceContent;
                state.ContentChanged -= OnStateContentChanged;
                state.IsExpandedChanged -= OnStateIsExpandedChanged;
                state.IsSelectedChanged -= OnStateIsSelectedChanged;
                state.IsTailingChanged -= OnStateIsTailingChanged;
                state.IsTrackingChanged -= OnStateIsTrackingChanged;
                state.IsAlarmArmedChanged -= OnStateIsAlarmArmedChanged;
                state.CommandExecuted -= OnStateCommandExecuted;
                state.Modified -= OnStateModified;
            }
        }

        #endregion Subscribing/Unsubscribing States

        #region Private Functions

        /// <summary>
        /// Creates states for the current default pattern, then hides the properties pane when the
        /// compact-mode flag is set.
        /// </summary>
        void Init()
        {
            CreateStates();
            IsPropertiesPaneVisible = !FeatureAvailabilityManager.IsSecurityCenterCompact;
        }

        /// <summary>
        /// Registers evaluate/execute pairs after the base handlers. The synchronized playback
        /// commands named "...All", such as PlayPauseAll, RewindAll and ToggleTalkAll, share
        /// OnSynchronizedCommandEvaluated and OnSynchronizedCommandExecuted; the cycling "All"
        /// commands have their own handlers.
        /// </summary>
        protected override void AddCommandHandlers()
        {
            base.AddCommandHandlers();

            this.AddCommandHandler(WorkspaceCommands.ClearAllTiles, OnClearAllTilesCommandEvaluated, OnClearAllTilesCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ClearTile, OnClearTileCommandEvaluated, OnClearTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.DisplayContent, OnDisplayContentEvaluated, OnDisplayContentCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.CyclePatternNext, OnCyclePatternNextCommandEvaluated, OnCyclePatternNextCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.CyclePatternPrevious, OnCyclePatternPreviousEvaluated, OnCyclePatternPreviousCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SelectTilePattern, OnSelectTilePatternEvaluated, OnSelectTilePatternCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ForwardAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.GotoNextContentInCycle, OnGotoNextContentInCycleCommandEvaluated, OnGotoNextContentInCycleCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.GotoNextContentInCycleAll, OnGotoNextContentInCycleAllCommandEvaluated, OnGotoNextContentInCycleAllCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.GotoPrevContentInCycle, OnGotoPrevContentInCycleCommandEvaluated, OnGotoPrevContentInCycleCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.GotoPrevContentInCycleAll, OnGotoPrevContentInCycleAllCommandEvaluated, OnGotoPrevContentInCycleAllCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.JumpBackwardAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.JumpForwardAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ModifyPattern, OnModifyPatternCommandEvaluated, OnModifyPatternCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.NavigateBackTile, OnNavigateBackTileCommandEvaluated, OnNavigateBackTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.NavigateForwardTile, OnNavigateForwardTileCommandEvaluated, OnNavigateForwardTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.NavigateHomeTile, OnNavigateHomeTileCommandEvaluated, OnNavigateHomeTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.NextFrameAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.PlayPauseAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.PreviousFrameAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ReloadTile, OnReloadTileCommandEvaluated, OnReloadTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.PuzzleMoi, OnPuzzleMoiCommandEvaluated, OnPuzzleMoiCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.RecordIncident, OnRecordIncidentCommandEvaluated, OnRecordIncidentCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.RewindAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SaveSnapshotAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SelectNextTile, OnSelectNextTileCommandEvaluated, OnSelectNextTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SelectPreviousTile, OnSelectPreviousTileCommandEvaluated, OnSelectPreviousTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SelectTile, OnSelectTileCommandEvaluated, OnSelectTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SetPlaybackSpeedAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ShowCanvasAndReportPane, OnShowCanvasAndReportPaneCommandEvaluated, OnShowCanvasAndReportPaneCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ShowOnlyCanvasPane, OnShowOnlyCanvasPaneCommandEvaluated, OnShowOnlyCanvasPaneCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ShowOnlyReportPane, OnShowOnlyReportPaneCommandEvaluated, OnShowOnlyReportPaneCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.StartTalkAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.StopCycling, OnStopCyclingCommandEvaluated, OnStopCyclingCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.StopCyclingAll, OnStopCyclingAllCommandEvaluated, OnStopCyclingAllCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.StopTalkAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SwitchLiveVideoAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.SynchronizeVideo, OnSynchronizeVideoCommandEvaluated, OnSynchronizeVideoCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleExpandTile, OnToggleExpandTileCommandEvaluated, OnToggleExpandTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleFullscreenTile, OnToggleFullscreenTileCommandEvaluated, OnToggleFullscreenTileCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleListenAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.TogglePropertiesPane, OnTogglePropertiesPaneEvaluated, OnTogglePropertiesPaneCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.TogglePack, OnTogglePackCommandEvaluated, OnTogglePackCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleRecordingAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleShowTilesOnly, OnToggleShowTilesOnlyCommandEvaluated, OnToggleShowTilesOnlyCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleSlowMotionAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleStartStopCycling, OnToggleStartStopCyclingCommandEvaluated, OnToggleStartStopCyclingCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleStartStopCyclingAll, OnToggleStartStopCyclingAllCommandEvaluated, OnToggleStartStopCyclingAllCommandExecuted);

            this.AddCommandHandler(WorkspaceCommands.ToggleTalkAll, OnSynchronizedCommandEvaluated, OnSynchronizedCommandExecuted);
        }

        /// <summary>
        /// After the base settings, a stored pattern brings its pane view with it; without one, the
        /// single-tile pattern and the ReportAndCanvas view are used. Setting Pattern runs
        /// OnPatternChanged on the old list, which is then cleared and rebuilt.
        /// </summary>
        protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            base.ApplySerializationData(data);

            var tileLayoutSerializationData = data as TileLayoutSerializationData;
            if (tileLayoutSerializationData != null)
            {
                if (tileLayoutSerializationData.Pattern != null)
                {
                    Pattern = tileLayoutSerializationData.Pattern;
                    TileLayoutPaneView = tileLayoutSerializationData.TileLayoutPaneView;
                }
                else
                {
                    Pattern = TilePattern.SinglePattern;
                    TileLayoutPaneView = TileLayoutPaneViews.ReportAndCanvas;
                }

                CanvasHeight = tileLayoutSerializationData.CanvasHeight;
                ReportHeight = tileLayoutSerializationData.ReportHeight;

                SynchronizeVideo = tileLayoutSerializationData.SynchronizeVideo;

                bool isAlarmPage = this is IAlarmPage;

                // States are rebuilt in stored order, so indexes keep their tile positions, and a
                // null entry becomes a fresh state that holds its place. Non-alarm pages enable
                // history and restart it from the stored content.
                m_states.Clear();
                if (tileLayoutSerializationData.States != null)
                {
                    foreach (TileState state in tileLayoutSerializationData.States)
                    {
                        if (state != null)
                        {
                            if (!isAlarmPage)
                            {
                                state.IsHistoryEnabled = true;
                                ResetTileHistory(state);
                            }

                            SubscribeState(state);

                            m_states.Add(state);
                        }
                        else
                        {
                            m_states.Add(CreateState());
                        }
                    }
                }

                // This is weird ! We have to save a minimum amount of TileState to position each tile of the pattern !
                // In SC, the expected amount is 16, but minimum pattern tile now have only 4 tile... And we save only what is in m_states
                var patternCount = Pattern.Count;
                // The list is topped up to the pattern size; for example, four stored states and a
                // nine-tile pattern add five fresh states.
                if (m_states.Count < patternCount)
                {
                    var tileToCreateCount = patternCount - m_states.Count;
                    for (var index = 0; index < tileToCreateCount; index++)
                    {
                        m_states.Add(CreateState());
                    }
                }

                IsPropertiesPaneVisible = tileLayoutSerializationData.IsPropertiesPaneVisible;

                ShowTilesOnly = tileLayoutSerializationData.ShowTilesOnly;
            }

            // Runs even when the data is not tile data, so DisplayedEntities matches the tiles
            // after loading.
            UpdateHighlightedItems();
        }

        /// <summary>
        /// Writes the settings and the states that report IsSerializable, in list order, hidden
        /// tiles included. Pattern is cast to TilePattern, so another implementation is written as
        /// null and reads back as the single-tile pattern.
        /// </summary>
        protected override void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            base.FillSerializationData(data);

            var tileLayoutSerializationData = data as TileLayoutSerializationData;
            if (tileLayoutSerializationData != null)
            {
                tileLayoutSerializationData.Pattern = Pattern as TilePattern;
                tileLayoutSerializationData.CanvasHeight = CanvasHeight;
                tileLayoutSerializationData.ReportHeight = ReportHeight;
                tileLayoutSerializationData.TileLayoutPaneView = TileLayoutPaneView;
                tileLayoutSerializationData.SynchronizeVideo = SynchronizeVideo;

                var statesToSerialize = new List<ITileState>(); //Copying the list via new instance
                foreach (ITileState state in m_states)
                {
                    // Check if the state is ready to be saved
                    if (state.IsSerializable)
                    {
                        statesToSerialize.Add(state);
                    }
                }

                tileLayoutSerializationData.States = new TileStateCollection(statesToSerialize);
                tileLayoutSerializationData.IsPropertiesPaneVisible = IsPropertiesPaneVisible;
                tileLayoutSerializationData.ShowTilesOnly = ShowTilesOnly;
            }
        }

        /// <summary>
        /// Closing is questioned only when some tile is recording an incident. The warning offers
        /// two choices, and the method returns true only for the first.
        /// </summary>
        protected bool CanClose()
        {
            var containsIncidentRecordedTile = false;
            foreach (var tileState in m_states)
            {
                if (tileState.IsRecordingIncident)
                {
                    containsIncidentRecordedTile = true;
                    break;
                }
            }

            if (containsIncidentRecordedTile)
            {
                var messageBoxResult = EmoMessageBox.Show(TLanguage.GetString(10156), string.Empty,
                                                    TLanguage.GetString(305),
                                                    TLanguage.GetString(1967),
                                                    String.Empty, EmoMessageBoxImage.Warning);
                return messageBoxResult.Input == EmoMessageBoxInput.FirstChoice;
            }

            return true;
        }

        /// <summary>
        /// Makes a fresh content instance through ITileContentBuilderService. Event content is
        /// rebuilt from its fields; an entity group, or a group holding exactly one entity content,
        /// is rebuilt from the entity GUID. Anything else, or a missing service, gives null. The
        /// event test comes first, so content that is both is rebuilt as an event.
        /// </summary>
        private ITileContentGroup BuildContent(ITileContentGroup content)
        {
            if (content == null)
            {
                return null;
            }

            var service = Workspace.Services.Get<ITileContentBuilderService>();
            if (service == null)
            {
                return null;
            }

            ITileContentGroup newContent = null;
            if (content is IEventContent)
            {
                newContent = service.Build(((IEventContent)content).Fields, ContentTypes.Event);
            }
            else if (content is IEntityContentGroup)
            {
                var entityGuid = ((IEntityContentGroup)content).EntityGuid;
                newContent = service.Build(entityGuid);
            }
            else if (content.Current is IEntityContent && content.Contents.Count == 1)
            {
                var entityGuid = ((IEntityContent)content.Current).EntityGuid;
                newContent = service.Build(entityGuid);
            }

            return newContent;
        }

        /// <summary>
        /// A new tile gets the current workspace and this layout's subscriptions, and, outside
        /// alarm pages, history.
        /// </summary>
        ITileState CreateState()
        {
            var tileState = new TileState();
            tileState.Initialize(Workspace);

            SubscribeState(tileState);

            if (this is not IAlarmPage)
            {
                tileState.IsHistoryEnabled = true;
            }

            return tileState;
        }

        /// <summary>
        /// Only tops the list up to Pattern.Count and never removes states: four states with a
        /// nine-tile pattern gain five, while with a one-tile pattern they stay at four. Only the
        /// new states take the layout-wide tracking and arming values. If reading
        /// AlarmMonitoredMode throws, arming falls back to IsAlarmTrackingEnabled alone.
        /// </summary>
        void CreateStates()
        {
            if (Pattern == null)
            {
                return;
            }

            var list = new List<ITileState>();

            var tileToCreateCount = Pattern.Count - m_states.Count;

            for (var index = 0; index < tileToCreateCount; index++)
            {
                list.Add(CreateState());
            }

            m_states.AddRange(list);

            foreach (ITileState state in list)
            {
                state.IsTracking = IsTileTrackingEnabled;
                try
                {
                    state.IsAlarmArmed = IsAlarmTrackingEnabled || (AlarmMonitoredMode != AlarmMonitoredMode.CameraEvents);
                }
                catch (Exception)
                {
                    state.IsAlarmArmed = IsAlarmTrackingEnabled;
                }
            }
        }

        /// <summary>
        /// Queued on the dispatcher, so callers return at once; the active monitor's window is
        /// focused before the message box opens.
        /// </summary>
        private void DisplayError(string error, EmoMessageBoxImage image)
        {
            System.Action displayError = () =>
                {
                    if (Workspace != null)
                    {
                        Workspace.ActiveMonitor.Window.Focus();
                    }

                    EmoMessageBox.Show(error, string.Empty, TLanguage.GetString(19), image);
                };
            Dispatcher.BeginInvoke(displayError);
        }

        /// <summary>
        /// HasFreeTile is checked first; then the first unlocked empty state in list order is
        /// returned. With ignoreAlarmArmed set to false, armed empty tiles are skipped too.
        /// </summary>
        protected ITileState FindEmptyTile(bool ignoreAlarmArmed = true)
        {
            if (HasFreeTile)
            {
                if (ignoreAlarmArmed)
                {
                    return m_states.Find(state => !state.IsLocked && state.Content == null);
                }

                return m_states.Find(state => !state.IsLocked && state.Content == null && !state.IsAlarmArmed);
            }

            return null;
        }


        /// <summary>
        /// Finds a free tile, it can be the tile 16 in a 4x4 for instance (as long as it exists)
        /// </summary>
        protected internal ITileState FindFreeTile()
        {
            // Takes the first empty, tracking, visible tile; locks are not considered here.
            if (HasFreeTile)
            {
                return m_states.Find(state => state.Content == null && state.IsTracking && (m_states.IndexOf(state) < Pattern.Count));
            }

            return null;
        }

        /// <summary>
        /// Excluded tiles are given as 1-based numbers: excluding {1, 3} skips indexes 0 and 2.
        /// </summary>
        protected internal ITileState FindFreeTile(IList<int> excludedTiles)
        {
            if (HasFreeTile)
            {
                return m_states.Find(state =>
                    state.Content == null && state.IsTracking && (m_states.IndexOf(state) < Pattern.Count) &&
                            !excludedTiles.Contains(m_states.IndexOf(state) + 1));
            }
            return null;
        }

        /// <summary>
        /// Returns the first visible tracking tile, whether empty or not.
        /// </summary>
        protected internal ITileState FindTrackingTile()
        {
            return m_states.Find(state => state.IsTracking && (m_states.IndexOf(state) < Pattern.Count));
        }

        /// <summary>
        /// Finds the tile where the contant has benn updated last time. (tracked tile only)
        /// </summary>
        protected internal ITileState FindOldestTile(bool ignoreTracking)
        {
            // Keeps the smallest Timestamp among the candidates. A state whose Timestamp is null
            // never wins, because a lifted comparison with null is false; if every candidate's
            // Timestamp is null, the result is null.
            ITileState oldestState = null;
            DateTime oldestTime = DateTime.MaxValue;

            for (int i = 0; i < Pattern.Count; i++)
            {
                if (i >= m_states.Count)
                {
                    break;
                }

                var state = m_states[i];

                if (state.IsLocked)
                {
                    continue;
                }

                if (!ignoreTracking && !state.IsTracking)
                {
                    continue;
                }

                if (state.Content == null)
                {
                    continue;
                }

                if ((state.Content is IAlarmContent) && state.IsAlarmArmed)
                {
                    continue;
                }

                if (state.Timestamp < oldestTime)
                {
                    oldestState = state;
                    oldestTime = state.Timestamp.GetValueOrDefault();
                }
            }

            return oldestState;
        }

        /// <summary>
        /// Defaults to considering tracked tiles only.
        /// </summary>
        protected internal ITileState FindOldestTile()
        {
            return FindOldestTile(false);
        }

        /// <summary>
        /// Variant with exclusions: untracked tiles, empty tiles and any alarm tiles, armed or not,
        /// are skipped. Locks are not checked, and excluded numbers are 1-based, as in
        /// FindFreeTile.
        /// </summary>
        protected internal ITileState FindOldestTile(IList<int> excludedTiles)
        {
            ITileState oldestState = null;
            DateTime oldestTime = DateTime.MaxValue;
            for (int i = 0; i < Pattern.Count; i++)
            {
                var state = m_states[i];
                if (!state.IsTracking)
                {
                    continue;
                }

                if (state.Content == null)
                {
                    continue;
                }

                if (state.Content is IAlarmContent)
                {
                    continue;
                }

                if (state.Timestamp < oldestTime && !excludedTiles.Contains(m_states.IndexOf(state) + 1))
                {
                    oldestState = state;
                    oldestTime = state.Timestamp.GetValueOrDefault();
                }
            }

            return oldestState;
        }

        /// <summary>
        /// Compares by reference over the whole list, hidden tiles included; returns the first
        /// matching index, or -1.
        /// </summary>
        protected virtual int FindState(ITileContentGroup contentToFind)
        {
            for (int index = 0; index < m_states.Count; index++)
            {
                var state = (TileState)m_states[index];
                if (state.Content == contentToFind)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// On activation, the tile context is refreshed from the selected tile.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                TryUpdateCurrentTileContext(SelectedState);
            }
        }

        /// <summary>
        /// Tops up the states, marks the layout dirty, and deselects a selected tile that is now
        /// hidden; through the selection handler this sets SelectedState to null. Example:
        /// shrinking nine tiles to four while tile 6 is selected leaves no selection, and tiles 4
        /// to 8 keep their content, hidden. Highlights, the tile context and PatternChanged follow.
        /// </summary>
        protected void OnPatternChanged()
        {
            CreateStates();

            IsDirty = true;

            // When tiles are destroyed, the selected one should be adjusted.
            if ((SelectedState != null) && (m_states.IndexOf(SelectedState) >= Pattern.Count))
            {
                SelectedState.IsSelected = false;
            }

            UpdateHighlightedItems();

            TryUpdateCurrentTileContext(SelectedState);
            PatternChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Without a selected tile nothing happens at all, not even the window update. Entering
        /// saves ShowTilesOnly and the tile's expansion, then expands the tile and hides the panes;
        /// leaving restores both and clears ShouldExpand.
        /// </summary>
        protected void OnIsFullscreenVideoChanged()
        {
            if (SelectedState == null)
            {
                return;
            }

            // if entering fullscreen mode, expand tile show tiles only :
            if (IsFullscreenVideo)
            {
                m_formerShowTilesOnly = ShowTilesOnly;
                m_formerSelectedTileExpanded = SelectedState.IsExpanded;
                SelectedState.IsExpanded = true;
                ShowTilesOnly = true;
            }
            else
            {
                // if exiting, restore previous pane composition and unexpand tile.
                ShowTilesOnly = m_formerShowTilesOnly;
                SelectedState.IsExpanded = m_formerSelectedTileExpanded;
                SelectedState.ShouldExpand = false;
            }

            // Update window
            var monitorWindow = Workspace.ActiveMonitor.Window as IMonitorWindow;
            // The monitor window is updated only in single-monitor mode.
            if ((monitorWindow != null) && !Workspace.IsMultipleMonitor)
            {
                // Only update the window if necessary (corner case in single monitor when showing tileLayout from the canvas icon button)
                monitorWindow.IsFullscreenVideo = IsFullscreenVideo;
            }

            // Reflect changes in command extent
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleFullscreenTile, SelectedContent);
        }

        /// <summary>
        /// SelectedContent follows the new selection, and is null when nothing is selected.
        /// </summary>
        protected void OnSelectedStateChanged()
        {
            ITileContentGroup content = null;
            if (SelectedState != null)
            {
                content = SelectedState.Content;
            }

            SelectedContent = content;

            SelectedStateChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Refreshes the command's icon, pushes the setting to the tiles' videos, and marks the
        /// setting for saving.
        /// </summary>
        private void OnSynchronizeVideoChanged()
        {
            if (Workspace != null)
            {
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SynchronizeVideo, this);
            }

            UpdateVideoSynchronization();

            IsDirty = true;
        }

        /// <summary>
        /// Assigns unconditionally and reports whether the reference changed; callers fold that
        /// result into IsDirty.
        /// </summary>
        private bool SetStateContent(ITileState state, ITileContentGroup content)
        {
            var contentChanged = state.Content != content;

            state.Content = content;

            return contentChanged;
        }

        /// <summary>
        /// Unpacked: the selected video and every member of the unpacked group take
        /// SynchronizeVideo as is. Packed: each tile's current video takes it only when the tile
        /// holds neither alarm nor event content and the video is in neither a live sequence nor a
        /// sequential playback. Example: with SynchronizeVideo true, a tile showing an alarm gets
        /// false.
        /// </summary>
        private void UpdateVideoSynchronization()
        {
            IVideoContent video = null;
            if ((SelectedState != null) && (SelectedState.Content != null))
            {
                video = SelectedState.Content.Current as IVideoContent;
            }

            if (IsUnpacked && (UnpackedContentGroup != null))
            {
                if (video != null)
                {
                    video.SynchronizeVideo = SynchronizeVideo;
                }

                // While unpack, we want to sync videos of all tiles
                foreach (var content in UnpackedContentGroup.Contents)
                {
                    var contentVideo = content as IVideoContent;
                    if (contentVideo != null)
                    {
                        contentVideo.SynchronizeVideo = SynchronizeVideo;
                    }
                }
            }
            else
            {
                // While packed, only the visible tile is synchronizable (Except when it's an alarm)
                if (video != null)
                {
                    video.SynchronizeVideo = SynchronizeVideo && !(SelectedState.Content is IAlarmContent) && !(SelectedState.Content is IEventContent) && !video.IsPartOfALiveSequence && !video.IsPartOfASequentialPlayback;
                }

                // Others are not
                foreach (TileState state in m_states)
                {
                    if (state.Content != null)
                    {
                        var stateVideo = state.Content.Current as IVideoContent;
                        if (stateVideo != null)
                        {
                            stateVideo.SynchronizeVideo = SynchronizeVideo && !(state.Content is IAlarmContent) && !(state.Content is IEventContent) && !stateVideo.IsPartOfALiveSequence && !stateVideo.IsPartOfASequentialPlayback;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the other handlers below, this only marks the layout dirty, so the value is saved.
        /// </summary>
        private void OnTileLayoutPaneViewChanged()
        {
            IsDirty = true;
        }

        private void OnCanvasHeightChanged()
        {
            IsDirty = true;
        }

        private void OnReportHeightChanged()
        {
            IsDirty = true;
        }

        private void OnShowTilesOnlyChanged()
        {
            IsDirty = true;
        }

        /// <summary>
        /// Ignored without a workspace, before initialization, and while the active monitor is
        /// loading pages, so per-tile values loaded then are not overwritten by the layout-wide
        /// flag. The loop runs over a copy of States, so handlers can change the list while it
        /// runs.
        /// </summary>
        private void OnIsTileTrackingEnabledChanged()
        {
            if ((Workspace != null) && !Workspace.ActiveMonitor.IsLoadingPages && IsInitialized)
            {
                foreach (ITileState state in new List<ITileState>(States))
                {
                    state.IsTracking = IsTileTrackingEnabled;
                }

                if (IsTileTrackingEnabledChanged != null)
                {
                    IsTileTrackingEnabledChanged(this, EventArgs.Empty);
                }

                EvaluateArmedStatus();
            }
        }

        /// <summary>
        /// Same guards as tile tracking. Every state, hidden ones included, gets the layout-wide
        /// arming value before the aggregate is recomputed.
        /// </summary>
        private void OnIsAlarmTrackingEnabledChanged()
        {
            if ((Workspace != null) && !Workspace.ActiveMonitor.IsLoadingPages && IsInitialized)
            {
                foreach (ITileState state in new List<ITileState>(States))
                {
                    state.IsAlarmArmed = IsAlarmTrackingEnabled;
                }

                EvaluateArmedStatus();
            }
        }

        private void OnEntitiesMonitoredChanged()
        {
            // Needs to reevaluate commands that involve entities
            if (Workspace != null)
            {
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleTracking, SelectedState);
            }
        }

        /// <summary>
        /// True as soon as any state is armed, false otherwise; the loop runs over a copy of
        /// States.
        /// </summary>
        private void EvaluateArmedStatus()
        {
            foreach (ITileState state in new List<ITileState>(States))
            {
                if (state.IsAlarmArmed)
                {
                    IsAlarmArmed = true;
                    return;
                }
            }

            IsAlarmArmed = false;
        }

        /// <summary>
        /// Empty hooks for derived layouts.
        /// </summary>
        protected virtual void OnStateIsExpandedChanged(ITileState state)
        {
        }

        protected virtual void OnStateIsTrackingChanged(ITileState state)
        {
        }

        /// <summary>
        /// Keeps IsAlarmArmed in step with the individual tiles.
        /// </summary>
        protected virtual void OnStateIsAlarmArmedChanged(ITileState sender)
        {
            EvaluateArmedStatus();
        }

        [RemoteCommand("{70ADCD1C-BDE3-4BEA-9F34-E96BD22B5480}")]
        protected void OnSwapTile(int source, int destination)
        {
            // Swaps the list positions, then exchanges tracking and arming, so those flags stay
            // with the tile position while the content moves. Example: tile 0 is armed showing A
            // and tile 2 is unarmed showing B; afterwards position 0 shows B and is armed, and
            // position 2 shows A and is not.
            var sourceState = m_states[source];
            var destinationState = m_states[destination];

            m_states[source] = destinationState;
            m_states[destination] = sourceState;

            // Preserve each tile's tracking and arming statuses after a tile swap was performed
            var sourceStateTracking = sourceState.IsTracking;
            var destinationStateTracking = destinationState.IsTracking;

            var sourceStateArming = sourceState.IsAlarmArmed;
            var destinationStateArming = destinationState.IsAlarmArmed;

            destinationState.IsAlarmArmed = sourceStateArming;
            destinationState.IsTracking = sourceStateTracking;

            sourceState.IsAlarmArmed = destinationStateArming;
            sourceState.IsTracking = destinationStateTracking;

            IsDirty = true;

            // The swap is reported through SwapTile and then as a command-executed notification
            // carrying both indexes, the GUID from this method's RemoteCommand attribute, and the
            // self-only remoting scope.
            if (SwapTile != null)
            {
                SwapTile(this, new SwapTileEventArgs(source, destination));
            }

            OnCommandExecuted(this, new CommandExecutedEventArgs(this, new Guid("{70ADCD1C-BDE3-4BEA-9F34-E96BD22B5480}"), new object[] { source, destination }, RemotingScope.SelfOnly));
        }

        /// <summary>
        /// Refreshes the commands whose state depends on packing, then raises Packed.
        /// </summary>
        protected void OnPacked()
        {
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SynchronizeVideo, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ClearAllTiles, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ModifyPattern, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.TogglePack, null);

            Packed?.Invoke(this, new PackedEventArgs());
        }

        /// <summary>
        /// A non-null group builds the child layout, stops cycling on each child tile, and raises
        /// Unpacked for each. Null, with a child present, disposes the child and raises Packed.
        /// </summary>
        protected void OnUnpackedContentGroupChanged()
        {
            if (UnpackedContentGroup != null)
            {
                UnpackedLayout = UnpackGroup(UnpackedContentGroup);

                if (UnpackedLayout != null && UnpackedLayout.States != null)
                {
                    foreach (var state in UnpackedLayout.States)
                    {
                        state.IsContentCycling = false;
                        OnUnpacked(state);
                    }
                }
            }
            else if (UnpackedLayout != null)
            {
                // Must stop cycling to avoid the UpdateSource thrown by too fast content change.
                // StopSequence realised in Dispose() (Too late for call virtual Stop()
                UnpackedLayout.Dispose();
                // Cleared after Dispose; the UnpackedLayout callback then raises UpdateLayout.
                UnpackedLayout = null;
                OnPacked();
            }
        }

        protected void OnUnpackedLayoutChanged()
        {
            PerformLayout();
        }

        /// <summary>
        /// Same invalidations as OnPacked, then raises Unpacked with the given state, which may be
        /// null.
        /// </summary>
        protected void OnUnpacked(ITileState state)
        {
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SynchronizeVideo, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ClearAllTiles, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ModifyPattern, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.TogglePack, null);

            Unpacked?.Invoke(this, new UnpackedEventArgs(state));
        }

        protected void OnUpdateLayout()
        {
            UpdateLayout?.Invoke(this, EventArgs.Empty);
        }

        private void TryUpdateContext()
        {
            // Update context only for self, don't want to update the context for unpacked layout for instance.
            if ((Workspace != null) && (Workspace.ActiveMonitor.ActivePage == this))
            {
                Workspace.CommandManager.Context.UpdateContext();
            }
        }

        /// <summary>
        /// Builds the child layout for an unpacked group. Its pattern is the default for the member
        /// count, and its SelectedContent is the group. Each member goes, in order, into its own
        /// copy of the group, which carries the member's title, path, image and logical id and is
        /// flagged as a member of an unpacked group. If the pattern has fewer tiles than members,
        /// an error is queued and the rest are dropped; a null clone skips its member without using
        /// a tile.
        /// </summary>
        private TileLayout UnpackGroup(ITileContentGroup group)
        {
            var tileLayout = new TileLayout();
            tileLayout.Initialize(Workspace);
            tileLayout.Pattern = TilePattern.GetDefaultPattern(group.Contents.Count);
            tileLayout.SelectedContent = group;

            int index = 0;
            foreach (var content in group.Contents)
            {
                if (index >= tileLayout.Pattern.Count)
                {
                    DisplayError(TLanguage.GetString(3595), EmoMessageBoxImage.Error);
                    break;
                }

                // Use cloning to make sure tile content group is an actual instance of ITileContentGroup (ContentProxy cloning makes this possible)
                var newContent = group.Clone(false);
                if (newContent != null)
                {
                    // Copy title and other metrics.
                    newContent.Title = content.Title;
                    newContent.FullPathTitle = content.FullPathTitle;
                    newContent.ImageSource = content.ImageSource;
                    newContent.LogicalId = content.LogicalId;

                    newContent.Initialize(Workspace);

                    newContent.IsMemberOfUnpackedGroup = true;

                    // Copy cloned content
                    newContent.Merge(content);

                    tileLayout.ApplyContent(newContent, index++);
                }
            }

            return tileLayout;
        }

        private void OnSerializedPropertyChanged()
        {
            IsDirty = true;
        }

        /// <summary>
        /// When CanClose returns false, true is returned directly and base.OnClosing is not called.
        /// </summary>
        protected override bool OnClosing()
        {
            return !CanClose() || base.OnClosing();
        }

        /// <summary>
        /// Static change callbacks registered in the property metadata above. Each casts the sender
        /// and calls the matching instance method, ignoring other types.
        /// </summary>
        static void OnPropertyPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnPatternChanged();
            }
        }

        static void OnPropertyIsFullscreenVideoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnIsFullscreenVideoChanged();
            }
        }

        static void OnPropertySelectedStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnSelectedStateChanged();
            }
        }

        static void OnPropertySynchronizeVideoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnSynchronizeVideoChanged();
            }
        }

        static void OnPropertyShowTilesOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnShowTilesOnlyChanged();
            }
        }

        private static void OnPropertyTileLayoutPaneViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            tileLayout?.OnTileLayoutPaneViewChanged();
        }

        private static void OnPropertyCanvasHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            tileLayout?.OnCanvasHeightChanged();
        }

        private static void OnPropertyReportHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            tileLayout?.OnReportHeightChanged();
        }

        private static void OnPropertyIsTileTrackingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dependencyObject = d as TileLayout;
            dependencyObject?.OnIsTileTrackingEnabledChanged();
        }

        private static void OnPropertyIsAlarmTrackingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dependencyObject = d as TileLayout;
            dependencyObject?.OnIsAlarmTrackingEnabledChanged();
        }

        private static void OnPropertyEntitiesMonitoredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dependencyObject = d as TileLayout;
            dependencyObject?.OnEntitiesMonitoredChanged();
        }

        private static void OnPropertyUnpackedContentGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnUnpackedContentGroupChanged();
            }
        }

        static void OnPropertyUnpackedLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnUnpackedLayoutChanged();
            }
        }

        /// <summary>
        /// IsPropertiesPaneVisible has no dedicated handler and only marks the layout dirty.
        /// </summary>
        static void OnPropertyIsPropertiesPaneVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tileLayout = d as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.OnSerializedPropertyChanged();
            }
        }

        /// <summary>
        /// Re-raises the state's request with the layout as sender and the same args object.
        /// </summary>
        protected virtual void OnStateCoerceContent(object sender, CoerceContentEventArgs e)
        {
            if (CoerceContent != null)
            {
                CoerceContent(this, e);
            }
        }

        /// <summary>
        /// For the selected tile, the tile context, SelectedContent and the command context are
        /// refreshed. For every tile, the virtual hook then updates the highlighted entities.
        /// </summary>
        void OnStateContentChanged(object sender, EventArgs e)
        {
            var state = sender as ITileState;
            if (state != null)
            {
                if (state == SelectedState)
                {
                    TryUpdateCurrentTileContext(state);

                    SelectedContent = state.Content;
                    TryUpdateContext();
                }


                OnStateContentChanged(state);
            }
        }

        /// <summary>
        /// Adds the tile's list index into e.Index with a bitwise OR before re-raising the event as
        /// the layout's own; with an incoming Index of 0, this simply stores the index.
        /// </summary>
        void OnStateCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            if (sender is ITileState)
            {
                var index = m_states.IndexOf((ITileState)sender);

                e.Index |= index;
            }

            OnCommandExecuted(this, e);
        }

        /// <summary>
        /// Same index tagging, for Modified notifications.
        /// </summary>
        void OnStateModified(object sender, ModifiedEventArgs e)
        {
            if (sender is ITileState)
            {
                var index = m_states.IndexOf((ITileState)sender);

                e.Index |= index;
            }

            OnModified(this, e);
        }

        /// <summary>
        /// Keeps a single tile expanded. Expanding B while A is expanded collapses A; A's own
        /// callback then clears ExpandedState, and B becomes ExpandedState when control returns
        /// here. The ToggleExpandTile command is then refreshed for the selected content.
        /// </summary>
        void OnStateIsExpandedChanged(object sender, EventArgs e)
        {
            var state = sender as ITileState;
            if (state == null)
            {
                return;
            }

            if (state.IsExpanded)
            {
                if ((state != ExpandedState) && (ExpandedState != null))
                {
                    ExpandedState.IsExpanded = false;
                }

                ExpandedState = state;
            }
            else if (state == ExpandedState)
            {
                ExpandedState = null;
            }

            ITileContentGroup content = null;
            if (SelectedState != null)
            {
                content = SelectedState.Content;
            }

            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleExpandTile, content);

            OnStateIsExpandedChanged(state);
        }

        /// <summary>
        /// Selecting a tile deselects the previous one under the guard, then records the new
        /// SelectedState and updates the tile context. Deselecting the current tile leaves no
        /// selection. The command context is refreshed whenever the handler gets past its early
        /// returns.
        /// </summary>
        void OnStateIsSelectedChanged(object sender, EventArgs e)
        {
            var state = sender as ITileState;
            if (state == null)
            {
                return;
            }

            if (m_isSelectingState)
            {
                return;
            }

            if (state.IsSelected)
            {
                if ((state != SelectedState) && (SelectedState != null))
                {
                    // Work around the infinite recursive loop caused by this strange mechanism.
                    m_isSelectingState = true;
                    SelectedState.IsSelected = false;
                    m_isSelectingState = false;
                }

                SelectedState = state;

                TryUpdateCurrentTileContext(state);
            }
            else if (state == SelectedState)
            {
                SelectedState = null;
            }

            TryUpdateContext();
        }

        /// <summary>
        /// Hook for derived layouts, called through TryUpdateCurrentTileContext only when this
        /// layout owns the contextual region.
        /// </summary>
        protected virtual void UpdateCurrentTileContext(ITileState state)
        {

        }

        /// <summary>
        /// The region belongs to this layout when it is the active page, or when the active page is
        /// a remoting page whose DisplayedLayout is this layout. The remoting test runs second and
        /// wins, so an active page that is itself a remoting page also needs DisplayedLayout to be
        /// this, which the constructor sets.
        /// </summary>
        protected void TryUpdateCurrentTileContext(ITileState state)
        {
            if (Workspace != null)
            {
                var hasContextualRegion = false;
                var currentPage = Workspace.ActiveMonitor.ActivePage;

                if (currentPage == this)
                {
                    hasContextualRegion = true;
                }

                if (currentPage is IRemotingPage page)
                {
                    hasContextualRegion = page.DisplayedLayout == this;
                }

                if (hasContextualRegion)
                {
                    UpdateCurrentTileContext(state);
                }
            }
        }

        /// <summary>
        /// Refreshes ToggleTailing for the selected tile, whichever tile changed.
        /// </summary>
        void OnStateIsTailingChanged(object sender, EventArgs e)
        {
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleTailing, SelectedState);
        }

        protected virtual void OnStateContentChanged(ITileState state)
        {
            UpdateHighlightedItems();
        }

        /// <summary>
        /// Passes the typed state on to the virtual hook; the arming bridge below works the same
        /// way.
        /// </summary>
        protected void OnStateIsTrackingChanged(object sender, EventArgs e)
        {
            var state = sender as ITileState;
            if (state != null)
            {
                OnStateIsTrackingChanged(state);
            }
        }

        void OnStateIsAlarmArmedChanged(object sender, EventArgs e)
        {
            var state = sender as ITileState;
            if (state != null)
            {
                OnStateIsAlarmArmedChanged(state);
            }
        }

        /// <summary>
        /// Leaving multi-monitor mode turns full-screen video off, both on the window and on this
        /// layout.
        /// </summary>
        void OnWorkspaceIsMultipleMonitorPropertyChanged(object sender, EventArgs e)
        {
            var monitorWindow = Workspace.ActiveMonitor.Window as IMonitorWindow;
            if ((monitorWindow != null) && !Workspace.IsMultipleMonitor)
            {
                // Only update the window if necessary (corner case in single monitor when showing tileLayout from the canvas icon button)
                monitorWindow.IsFullscreenVideo = false;

                IsFullscreenVideo = false;
            }
        }

        /// <summary>
        /// Unsubscribes from the workspace, disposes any child layout, detaches and drops every
        /// state, then lets the base class dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Workspace != null)
                {
                    Workspace.IsMultipleMonitorPropertyChanged -= OnWorkspaceIsMultipleMonitorPropertyChanged;
                }

                if (UnpackedLayout != null)
                {
                    // Must stop cycling to avoid the UpdateSource thrown by too fast content change.
                    // StopSequence realised in Dispose() (Too late for call virtual Stop()
                    UnpackedLayout.Dispose();
                    UnpackedLayout = null;
                }

                foreach (ITileState state in m_states)
                {
                    UnsubscribeState(state);
                }

                m_states.Clear();
            }

            base.Dispose(disposing);
        }

        #endregion Methods

        /// <summary>
        /// Explicit interface pass-through to the inherited IsSelectorPaneVisible.
        /// </summary>
        bool ITileLayout.IsSelectorPaneVisible
        {
            get => IsSelectorPaneVisible;

            set => IsSelectorPaneVisible = value;
        }

        #region TileStateCollection Class

        /// <summary>
        /// Serialized with each element named State; the parameterless constructor lets the
        /// data-contract serializer create the collection.
        /// </summary>
        [CollectionDataContract(ItemName = "State")]
        protected class TileStateCollection : List<ITileState>
        {
            #region Constructors and Destructors

            public TileStateCollection()
            {
            }

            public TileStateCollection(IEnumerable<ITileState> states)
                : base(states)
            {
            }

            #endregion Constructors and Destructors
        }

        #endregion TileStateCollection Class

        #region TileLayoutSerializationData Class

        /// <summary>
        /// Adds the tile-specific settings to the field layout data. The stored names come from the
        /// DataMember attributes, not from the property names.
        /// </summary>
        [DataContract(Name = "TileLayoutSerializationData")]
        protected class TileLayoutSerializationData : FieldLayoutSerializationData
        {
            [DataMember(Name = "Pattern")]
            public TilePattern Pattern { get; set; }

            /// <remarks>
            /// This needs to conserve the <c>static</c> states for backward compatibility (These states don't exist any more)
            /// </remarks>
            [DataMember(Name = "States")]
            public TileStateCollection States { get; set; }

            [DataMember(Name = "CanvasHeight")]
            public double CanvasHeight { get; set; }


            [DataMember(Name = "ReportHeight")]
            public double ReportHeight { get; set; }

            [DataMember(Name = "TileLayoutPaneView")]
            public TileLayoutPaneViews TileLayoutPaneView { get; set; }

            /// <summary>
            /// Use this to synchronize video all (external display in multiple monitor). Is not the expand the tile in main monitor.
            /// </summary>
            [DataMember(Name = "SynchronizeVideo")]
            public bool SynchronizeVideo { get; set; }


            [DataMember(Name = "IsPropertiesPaneVisible")]
            public bool IsPropertiesPaneVisible { get; set; }

            [DataMember(Name = "ShowTilesOnly")]
            public bool ShowTilesOnly { get; set; }

            /// <summary>
            /// Reset all not-serializing properties to default values
            /// </summary>
            /// <param name="context"></param>
            [OnDeserializing]
            void OnDeserializing(StreamingContext context)
            {
                // The data-contract serializer does not run constructors, so defaults are set here
                // before members are read. Data that lacks these members keeps true and -1 instead
                // of false and 0.
                AssignDefaultValues();
            }

            /// <summary>
            /// Reset all not-serializing properties to default values
            /// </summary>
            void AssignDefaultValues()
            {
                IsPropertiesPaneVisible = true;
                CanvasHeight = -1;
                ReportHeight = -1;
            }
        }

        #endregion TileLayoutSerializationData Class

        /// <summary>
        /// Signatures for the forwarded command events; subscribers set CanExecute and Handled, or
        /// run the command, on the args they receive.
        /// </summary>
        public delegate void PageWorkspaceCommandCanExecuteHandler(EvaluateCommandEventArgs args);

        public delegate void PageWorkspaceCommandExecuteHandler(ExecuteCommandEventArgs args);
    }
}
