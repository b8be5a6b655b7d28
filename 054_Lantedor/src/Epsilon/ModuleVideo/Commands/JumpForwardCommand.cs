using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Commands;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;
using Lantedor.Platform.Resources;
using Lantedor.Platform.Common.Core;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command to forward selected tiles.
    /// </summary>
    [AllowOfflineExecution]
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    [FeatureAvailability(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)]
    public sealed class JumpForwardCommand : WorkspaceCommand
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
        /// Gets the icon to associate to this command.
        /// </summary>
        /// <returns>The icon.</returns>
        /// <value></value>
        public override ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.MoveNextIcon);
            }
        }

        /// <summary>
        /// Gets the shape geometry image.
        /// </summary>
        public override Geometry ShapeGeometry
        {
            get
            {
                // Shape geometry is provided in addition to the bitmap icon.
                return ShapeProvider.GetGeometry(Images.Shape.SkipForward_16);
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
                return WorkspaceCommands.JumpForward;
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
                // False keeps the command disabled in design mode.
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
                return TLanguage.GetString(7833);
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
                // Tile scope applies the jump to the tile in context.
                return CommandScope.Tile;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JumpForwardCommand" /> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public JumpForwardCommand(IWorkspace workspace)
            : base(workspace)
        {
            // Ctrl+Shift+M jumps forward and mirrors Ctrl+Shift+N for jumping backward.
            InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Shift | ModifierKeys.Control));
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
            // Only keyboard gestures are accepted.
            return gestureType == CommandGesturesType.Keyboard;
        }

        #endregion
    }
}
