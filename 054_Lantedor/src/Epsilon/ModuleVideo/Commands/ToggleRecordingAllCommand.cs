/*
 * Declares the wall- and context-menu-scoped recording toggle for all cameras and binds
 * Ctrl+Alt+Shift+R to it. It has neither an icon nor a priority override and adds no Evaluate or
 * Execute logic, so those come from WorkspaceCommand.
 */
using System;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// ToggleRecording for all cameras command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    public sealed class ToggleRecordingAllCommand : WorkspaceCommand
    {
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override Guid Id => WorkspaceCommands.ToggleRecordingAll;
        public override string Name => T.GetString(11890); // Record
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleRecordingAllCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ToggleRecordingAllCommand(IWorkspace workspace) : base(workspace)
        {
            // Alt is what separates this gesture from ToggleRedirectionStatusCommand's
            // Ctrl+Shift+R, and dropping it would give both commands the same key combination.
            InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift));
        }
    }
}
