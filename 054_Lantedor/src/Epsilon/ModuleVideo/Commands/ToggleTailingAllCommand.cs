using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace.Pages.PageHost;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;
using Lantedor.Platform.Common.Core.Actions;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command that toggles tailing for all tiles.
    /// </summary>
    /// <seealso cref="WorkspaceCommand" />
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    [FeatureAvailability(FeatureAvailabilityGuids.HasLicenseAutomaticConsolePlayback)]
    public sealed class ToggleTailingAllCommand : WorkspaceCommand
    {
        #region Properties

        /// <summary>
        /// Gets the group to which this command belongs.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get
            {
                return WorkspaceCommandGroups.Cameras;
            }
        }

        /// <summary>
        /// Gets the icon to associate with this command.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.TailingIcon);
            }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.ToggleTailingAll;
            }
        }

        /// <summary>
        /// Gets <c>Boolean</c> indicating whether this command is local only; that is, it accesses no properties nor
        /// communicates with the server. This is used by the design mode to determine whether the command
        /// must be disabled.
        /// </summary>
        public override bool IsLocalOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the name used in menus.
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(11671);
            }
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Gets the scope of this command.
        /// </summary>
        public override CommandScope Scope
        {
            get
            {
                return CommandScope.Application;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a <see cref="ToggleTailingAllCommand" />.
        /// </summary>
        /// <param name="workspace"></param>
        public ToggleTailingAllCommand(Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // Ctrl+Shift+F toggles tailing; Application scope lets it act wherever the displayed
            // layout is.
            InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Shift | ModifierKeys.Control));
        }

        #endregion

        #region Functions

        /// <summary>
        /// Determines whether the command can be executed for the displayed tile layout.
        /// </summary>
        /// <param name="args"></param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            ITileLayout layout = TileLayoutHelper.GetDisplayedLayout(Workspace);

            // Every listed condition must hold, otherwise the command is marked handled and
            // disabled without visiting tiles. Both licenses are required, alarm pages and
            // unpacked layouts are excluded, and the user needs video or playback privilege plus
            // ChangeTileContext.
            if (!FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback, FeatureAvailabilityGuids.HasLicenseAutomaticConsolePlayback) ||
                layout == null ||
                layout is IAlarmPage ||
                layout.UnpackedLayout != null ||
                Workspace == null ||
                !(Workspace.Privileges.HasPrivilege(Privilege.AllowVideo) || Workspace.Privileges.HasPrivilege(Privilege.AllowPlaybackVideo)) ||
                !Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
            {
                args.CanExecute = false;
                args.Handled = true;
                return;
            }

            // Starts false so that a layout with no tiles, or only video file and sequential
            // playback tiles, leaves the command disabled.
            bool canExecute = false;

            TileLayoutHelper.ForeachContent<ITileContent>(
                Workspace,
                content =>
                {
                    // One tile that is neither a video file nor a sequential playback is enough to
                    // enable the command.
                    canExecute |= (content as IVideoFileContent == null && content as ISequentialPlaybackContent == null);
                });

            args.CanExecute = canExecute;
            args.Handled = true;
        }

        /// <summary>
        /// Executes the specified command arguments.
        /// </summary>
        /// <param name="args">The <see cref="ExecuteCommandEventArgs" /> instance containing the event data.</param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            if (Workspace == null || Workspace.ActiveMonitor == null)
                return;

            // Null means no tile is selected, so each tile flips its own tailing state. A value
            // means every tile is driven to one common target.
            bool? isSelectedTileTailing = null;

            ITileLayoutHost layoutHost = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;

            if (layoutHost == null)
                return;

            ITileLayout layout = layoutHost.DisplayedLayout;

            if (layout == null)
                return;

            if (layout.SelectedState != null && layout.SelectedState.Content != null)
            {
                // The target is the opposite of the selected tile's state. For example, if the
                // selected tile is tailing, every tile is turned off.
                isSelectedTileTailing = !layout.SelectedState.IsTailing;
            }

            TileLayoutHelper.ForeachTileState(
                Workspace,
                tileState =>
                {
                    // Tiles already at the target are skipped, so they get no history reset, no
                    // dirty flag and no audit entry.
                    if (isSelectedTileTailing.HasValue && isSelectedTileTailing.Value == tileState.IsTailing)
                    {
                        return;
                    }

                    tileState.IsTailing = isSelectedTileTailing == null ? !tileState.IsTailing : isSelectedTileTailing.GetValueOrDefault();

                    if (tileState.IsTailing)
                    {
                        // History is reset only when tailing turns on, not when it turns off.
                        layout.ResetTileHistory(tileState);
                    }

                    // Marked dirty for each changed tile, so the layout is only flagged when at
                    // least one tile changed.
                    layout.IsDirty = true;

                    IBOSystemConfiguration sysConfig = Workspace.Proxy.EntityManager.SystemConfiguration;
                    // One audit entry is sent per changed tile, and only if the system
                    // configuration exists and audit logging is enabled for that on or off
                    // activity type.
                    if (sysConfig != null && (tileState.IsTailing ? sysConfig.IsEnabledAuditLog(ActivityType.TailingOn) : sysConfig.IsEnabledAuditLog(ActivityType.TailingOff)))
                    {
                        ActivityTrailInfo activityInfo = ActionsHelper.BuildActivityTrailInfo(Workspace.Proxy, tileState.IsTailing ? ActivityType.TailingOn : ActivityType.TailingOff, Guid.Empty);
                        if (activityInfo != null)
                        {
                            Synergis.Routables.Actions.Action action = ActionsHelper.CreateActionInsertActivityTrails(Workspace.Proxy, activityInfo);
                            Workspace.Proxy.EventManager.SendAction(action);
                        }
                    }
                });

            args.Handled = true;
        }

        /// <summary>
        /// Function used to indicate if this command supports a given input gesture type. This function must be overridden 
        /// if the command supports input gestures, typically keyboard shortcuts, since by default all input gestures are
        /// considered as supported.
        /// </summary>
        /// <param name="gestureType">Type of the gesture.</param>
        /// <returns>
        /// True if the command supports the input gesture type; otherwise, false.
        /// </returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Both licenses are checked again on top of the base rule, so the shortcut is ignored
            // when either license is missing.
            return base.IsInputGestureTypeSupported(gestureType) && FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)
                && FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAutomaticConsolePlayback);
        }

        /// <summary>
        /// Determines whether [is input supported] [the specified args].
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>
        ///   <c>true</c> if [is input supported] [the specified args]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsInputSupported(InputEventArgs args)
        {
            // Applies the same two-license gate to raw input as to gesture types.
            return base.IsInputSupported(args) && FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)
                && FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAutomaticConsolePlayback);
        }

        #endregion
    }
}
