/*
 * Declares the wall- and context-menu-scoped command that stops talking on all cameras. It mirrors
 * StartTalkAllCommand in group, icon, priority 5 and translated name, and differs only in its id.
 * It adds no Evaluate or Execute logic, and its one behavioural override makes
 * IsInputGestureTypeSupported return false whatever gesture type is asked about. Like its start
 * counterpart, it is left unsealed.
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
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace.Commands;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Stop talk all command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    public class StopTalkAllCommand : WorkspaceCommand
    {
        public override Lantedor.Workspace.Commands.ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Microphone);
        /// <summary>
        /// The only member that sets this command apart from StartTalkAllCommand, so handlers can
        /// tell the two apart only by this id.
        /// </summary>
        public override Guid Id => WorkspaceCommands.StopTalkAll;
        public override string Name => T.GetString(1817); // Talk
        public override int Priority => 5;
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="StopTalkAllCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public StopTalkAllCommand(IWorkspace workspace) : base(workspace)
        { }

        /// <summary>
        /// Input gesture not associated to this command.
        /// </summary>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gesture) => false;
    }
}
