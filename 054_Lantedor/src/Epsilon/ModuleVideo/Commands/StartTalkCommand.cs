using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Synergis.Common.Commands;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Commands;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;
using Lantedor.Epsilon.Common.Interfaces.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command that starts talk for a video tile content.
    /// </summary>
    /// <seealso cref="WorkspaceCommand" />
    [FeatureAvailability(
        FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)]
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    public class StartTalkCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the group to which this command belongs.
        /// </summary>
        /// <value>
        /// The group.
        /// </value>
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
        public override ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.AudioOnIcon);
            }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.StartTalk;
            }
        }

        /// <summary>
        /// Gets the name used in menus.
        /// </summary>
        public override string Name
        {
            get
            {
                // Shares the menu string with StopTalkCommand.
                return TLanguage.GetString(1817);
            }
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public override int Priority
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        public override CommandScope Scope
        {
            get
            {
                // Acts on the single tile in context.
                return CommandScope.Tile;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartTalkCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public StartTalkCommand(Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Indicates whether this command supports the given input gesture type.
        /// </summary>
        /// <returns>
        /// Always false; this command supports no input gesture.
        /// </returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gesture)
        {
            // Always false, so start talk cannot be triggered by keyboard or any other gesture.
            return false;
        }
    }
}
