/*
 * Declares the wall- and context-menu-scoped command that switches all cameras to live video, with
 * the live-video icon and a translated name. Its constructor registers Ctrl+Shift+V as an input
 * gesture, and IsLocalOnly is reported as false. Nothing else is overridden, so availability and
 * execution come from the base class and from the handlers bound to its id.
 */
using System;
using System.Windows;
using System.Windows.Input;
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
    /// Switch all Live video command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    public sealed class SwitchLiveVideoAllCommand : WorkspaceCommand
    {
        public override Lantedor.Workspace.Commands.ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.LiveVideo);
        public override Guid Id => WorkspaceCommands.SwitchLiveVideoAll;
        /// <summary>
        /// False, matching BillonneMoiCommand, ToggleDiagnosticTimelineCommand and
        /// ToggleRedirectionStatusCommand, while the other commands here keep the base value.
        /// </summary>
        public override bool IsLocalOnly => false;
        public override string Name => T.GetString(12461);
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchLiveVideoAllCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public SwitchLiveVideoAllCommand(IWorkspace workspace) : base(workspace)
        { InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control | ModifierKeys.Shift)); }
    }
}
