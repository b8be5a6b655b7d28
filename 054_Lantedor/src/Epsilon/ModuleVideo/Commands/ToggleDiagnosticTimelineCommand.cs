/*
 * Declares a record- and context-menu-scoped command that toggles the diagnostic timeline, bound
 * to Ctrl+Shift+T by its constructor. It has no icon and no SupportedApplicationType attribute,
 * reports IsLocalOnly as false, and leaves evaluation and execution to the base class.
 */
using System;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace.Commands;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Toggles the diagnostic timeline
    /// </summary>
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    [AllowOfflineExecution]
    public sealed class ToggleDiagnosticTimelineCommand : WorkspaceCommand
    {
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override Guid Id => WorkspaceCommands.ToggleDiagnosticTimeline;
        public override bool IsLocalOnly => false;
        public override string Name => T.GetString(268435724); // Timeline
        /// <summary>
        /// Priority 3, the same value that SaveSnapshotCommandAll and
        /// ToggleRedirectionStatusCommand use.
        /// </summary>
        public override int Priority => 3;
        /// <summary>
        /// Record plus ContextMenu, unlike the wall-scoped commands that act on all cameras.
        /// </summary>
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Record;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleDiagnosticTimelineCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ToggleDiagnosticTimelineCommand(IWorkspace workspace) : base(workspace)
        { InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control | ModifierKeys.Shift)); }
    }
}
