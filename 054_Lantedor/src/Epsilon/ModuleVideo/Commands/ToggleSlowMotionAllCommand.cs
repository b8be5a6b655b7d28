using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace.Pages.PageHost;
using Lantedor.Sentinel.Common.Enumerations;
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
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;
using Lantedor.Platform.Common.Core.Actions;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command that toggles slow motion mode for all playback tile contents in the displayed tile layout.
    /// </summary>
    /// <seealso cref="WorkspaceCommand" />
    [AllowOfflineExecution]
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    [FeatureAvailability(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)]
    public class ToggleSlowMotionAllCommand : WorkspaceCommand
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
                return ImageProvider.GetImageSource(Images.SmallImage.SlowMotionIcon);
            }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.ToggleSlowMotionAll;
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
                // Returning false keeps the command disabled in design mode, since it is treated
                // as needing server access.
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
                return TLanguage.GetString(11670);
            }
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Gets the scope of this command.
        /// </summary>
        public override CommandScope Scope
        {
            get
            {
                // Monitor scope makes the command act on the tiles of one monitor rather than on a
                // single tile or the whole application.
                return CommandScope.Monitor;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a <see cref="ToggleSlowMotionAllCommand" />.
        /// </summary>
        /// <param name="workspace"></param>
        public ToggleSlowMotionAllCommand(Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // Ctrl+Shift+Subtract is the only shortcut registered; IsInputGestureTypeSupported
            // below limits it to keyboard input.
            InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Shift | ModifierKeys.Control));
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
        /// True if the command supports the input gesture type; otherwise, false.
        /// </returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Only keyboard gestures are accepted, so this command is reachable by shortcut or
            // menu but not by other gesture types.
            return gestureType == CommandGesturesType.Keyboard;
        }

        #endregion
    }
}
