using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace.Pages.PageHost;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.AuditTrail;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;
using Lantedor.Platform.Common.Core.Actions;
using System;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command to play or pause selected tiles.
    /// </summary>
    [AllowOfflineExecution]
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    [FeatureAvailability(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)]
    public sealed class PlayPauseCommand : WorkspaceCommand
    {
        #region Properties

        /// <summary>
        /// Gets the group to which this command belongs.
        /// </summary>
        /// <value></value>
        /// <returns>The command group.</returns>
        public override ICommandInfoGroup Group
        {
            get
            {
                return WorkspaceCommandGroups.Cameras;
            }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        /// <value></value>
        /// <returns>The command identifier.</returns>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.PlayPause;
            }
        }

        /// <summary>
        /// Gets <c>Boolean</c> indicating whether this command is local only; that is, it accesses no properties nor 
        /// communicates with the server. This is used by the design mode to determine whether the command 
        /// must be disabled.
        /// </summary>
        /// <value><c>true</c> if this command is local only; otherwise, <c>false</c>.</value>
        public override bool IsLocalOnly
        {
            get
            {
                // False keeps play/pause disabled in design mode.
                return false;
            }
        }

        /// <summary>
        /// Gets the name used in menus.
        /// </summary>
        /// <value></value>
        /// <returns>The name.</returns>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(8601);
            }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value></value>
        /// <returns>The scope.</returns>
        public override CommandScope Scope
        {
            get
            {
                // Tile scope applies play/pause to the tile in context.
                return CommandScope.Tile;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayPauseCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PlayPauseCommand(IWorkspace workspace)
            : base(workspace)
        {
            // The unmodified G key toggles play and pause. No Icon override is declared here, so
            // the icon is whatever the base provides.
            InputGestures.Add(new SingleKeyGesture(Key.G));
        }

        #endregion

        #region Functions

        /// <summary>
        /// Function used to indicate if this command supports a given input gesture type. This function must be overridden 
        /// if the command supports input gestures, typically keyboard shortcuts, since by default all input gestures are
        /// considered as supported.
        /// </summary>
        /// <param name="gestureType">Type of the gesture.</param>
        /// <returns>
        ///   <c>true</c> if the command supports the input gesture type; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Only keyboard gestures are accepted; G is the sole binding.
            return gestureType == CommandGesturesType.Keyboard;
        }

        #endregion
    }
}
