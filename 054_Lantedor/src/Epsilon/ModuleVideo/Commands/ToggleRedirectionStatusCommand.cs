/*
 * Declares a record- and context-menu-scoped command that toggles video redirection status, bound
 * to Ctrl+Shift+R in its constructor. It carries no SupportedApplicationType or
 * FeatureAvailability attribute, has no icon, and reports IsLocalOnly as false, with everything
 * else inherited.
 */
using System;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace.Commands;
using TranslationsEpsi = Lantedor.Sentinel.Resources.TLanguage;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Switch video redirection status command.
    /// </summary>
    public sealed class ToggleRedirectionStatusCommand : WorkspaceCommand
    {
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override Guid Id => WorkspaceCommands.ToggleRedirectionStatus;
        public override bool IsLocalOnly => false;
        public override string Name => TranslationsEpsi.GetString(10421);
        public override int Priority => 3;
        /// <summary>
        /// Record with ContextMenu, while the Ctrl+Alt+Shift+R variant belongs to the wall-scoped
        /// ToggleRecordingAllCommand.
        /// </summary>
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Record;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleRedirectionStatusCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ToggleRedirectionStatusCommand(IWorkspace workspace) : base(workspace)
        { InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control | ModifierKeys.Shift)); }
    }
}
