/*
 * Declares the wall- and context-menu-scoped audio listen toggle for all cameras, with the
 * audio-enabled icon at priority 6. Its FeatureAvailability attribute names two features,
 * DetachedVideo and Microphones, whereas the other attributed commands here name one. It carries
 * AllowOfflineExecution and defines no behaviour beyond its metadata.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace.Commands;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Toggle listen all command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo, VideoFeature.Microphones)]
    [AllowOfflineExecution]
    public class ToggleListenAllCommand : WorkspaceCommand
    {
        public override Lantedor.Workspace.Commands.ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.AudioEnabled);
        public override Guid Id => WorkspaceCommands.ToggleListenAll;
        public override string Name => T.GetString(11898); // Audio
        /// <summary>
        /// Priority 6, the highest number among these commands except BillonneMoiCommand's 100.
        /// </summary>
        public override int Priority => 6;
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleListenAllCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ToggleListenAllCommand(IWorkspace workspace) : base(workspace) { }
    }
}
