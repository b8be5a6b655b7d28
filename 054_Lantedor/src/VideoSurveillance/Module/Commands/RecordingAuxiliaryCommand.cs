/*
 * Declares a recording workspace command for the GroupsManager application type, placed in the
 * Cameras group and reachable from the context menu or by keyboard. It sets only identity, scope,
 * group, name and a key gesture. Evaluate and Execute are not overridden, so both come from the
 * WorkspaceCommand base.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Input;
using Lantedor.VideoSurveillance.Resources;

namespace Lantedor.VideoSurveillance.Module.Commands
{
    /// <summary>
    /// Call the current Camera or PTZ to activate recording
    /// </summary>
    [SupportedApplicationType(ApplicationType.GroupsManager)]
    public class RecordingAuxiliaryCommand : WorkspaceCommand
    {
        public RecordingAuxiliaryCommand(Lantedor.Workspace.IWorkspace workspace)
          : base(workspace)
        {
          // Each new instance adds Ctrl+Alt+R to its own gesture list, which goes with the
          // ShortCut flag in Scope.
          InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Alt | ModifierKeys.Control));
        }

        public override Guid Id
        {
          get { return WorkspaceCommands.RecordingAuxiliary; }
        }

        /// <summary>
        /// The flags are combined with bitwise OR, so the command carries both scopes at once.
        /// </summary>
        public override CommandScope Scope
        {
            get { return CommandScope.ContextMenu | CommandScope.ShortCut; }
        }

        public override ICommandInfoGroup Group
        {
          get { return WorkspaceCommandGroups.Cameras; }
        }

        /// <summary>
        /// The name is looked up through TLanguage by numeric id, as in the other bookmark and
        /// camera commands.
        /// </summary>
        public override string Name
        {
          get { return TLanguage.GetString(13698); }
        }
    }
}
