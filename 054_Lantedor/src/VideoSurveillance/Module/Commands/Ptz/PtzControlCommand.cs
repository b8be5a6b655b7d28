/*
 * Declares a PTZ control workspace command, gated by a feature-availability attribute, that
 * supplies only its identity, name, scope and visibility. Because Evaluate and Execute are not
 * overridden, whether it can run and what it does come from the WorkspaceCommand base.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Themes.Resources;
using Lantedor.VideoSurveillance.Interfaces;
using Lantedor.VideoSurveillance.Interfaces.BusinessObjects;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Windows.Ptz;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using System;

namespace Lantedor.VideoSurveillance.Module.Commands.Ptz
{
    /// <summary>
    /// Provides the "PTZ Control" using the selected PTZ.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class PtzControlCommand : WorkspaceCommand
    {
        public PtzControlCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// The Id is taken from the shared WorkspaceCommands table, so it must stay distinct from
        /// every other command's Id there.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzControlCommand;

        /// <summary>
        /// This is a literal string, not a TLanguage lookup like the other commands' names.
        /// </summary>
        public override string Name => "Control PTZ";

        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.ShortCut;

        /// <summary>
        /// Returns false even though Scope lists the context menu and shortcut.
        /// </summary>
        public override bool IsVisible => false;
    }
}
