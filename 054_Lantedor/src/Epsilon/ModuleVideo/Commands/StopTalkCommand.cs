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
    /// Playback license only; unlike ToggleTalkAllCommand, speaker output is not part of the
    /// feature gate.
    /// </summary>
    [FeatureAvailability(
        FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback)]
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    public class StopTalkCommand : WorkspaceCommand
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
        /// Gets the command identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.StopTalk;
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
        /// Gets the name used in menus.
        /// </summary>
        public override string Name
        {
            get
            {
                // Same menu string as StartTalkCommand, so both commands share one label.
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
                // Tile scope makes the command act on a single tile.
                return CommandScope.Tile;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StopTalkCommand" /> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public StopTalkCommand(Common.Interfaces.Workspace.IWorkspace workspace)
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
            // Never reachable by any gesture, so only menus or explicit invocation can stop talk.
            return false;
        }
    }
}
