using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Synergis.Common.Commands;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Commands;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command that toggles talk for all video tread tiles contents currently displayed.
    /// </summary>
    /// <seealso cref="WorkspaceCommand" />
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    [FeatureAvailability(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback, FeatureAvailabilityGuids.SpeakerOutputEnabled)]
    public class ToggleTalkAllCommand : WorkspaceCommand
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
                return ImageProvider.GetImageSource(Images.SmallImage.AudioOnIcon);
            }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.ToggleTalkAll;
            }
        }

        /// <summary>
        /// Gets the name used in menus.
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(11897);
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
                // Monitor scope, like slow motion: the command targets all tiles shown on one
                // monitor.
                return CommandScope.Monitor;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a <see cref="ToggleTalkAllCommand" />.
        /// </summary>
        /// <param name="workspace"></param>
        public ToggleTalkAllCommand(Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
        }

        #endregion
    }
}
