// The client module framework: the base of the commands that modules hold; the module creates each one with the
// workspace and registers it in the workspace's command manager.
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    /// <summary>A command of the workspace, found in a module's assembly by its base type.</summary>
    public abstract class WorkspaceCommand : IWorkspaceCommand
    {
        protected WorkspaceCommand(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual ImageSource Icon { get { return null; } }

        public virtual CommandScope Scope { get { return CommandScope.Workspace; } }

        /// <summary>Gets the group the command is shown in, or null.</summary>
        public virtual ICommandInfoGroup Group { get { return null; } }

        /// <summary>Gets the priority of the command among those with the same id (higher is better).</summary>
        public virtual int Priority { get { return 0; } }

        /// <summary>Whether the command runs on this workstation only (not sent to remote ones).</summary>
        public virtual bool IsLocalOnly { get { return true; } }

        public virtual bool IsVisible { get { return true; } }

        /// <summary>The shape drawn for the command where it has no icon.</summary>
        public virtual Geometry ShapeGeometry { get { return null; } }

        /// <summary>The type of the parameter the command takes, or null.</summary>
        public virtual Type ArgumentType { get { return null; } }

        /// <summary>The gestures that start the command (a typed list: 054's command groups read each as a gesture).</summary>
        protected readonly System.Collections.Generic.List<InputGesture> m_inputGestureCollection = new System.Collections.Generic.List<InputGesture>();

        /// <summary>The key gestures that start the command.</summary>
        public System.Collections.Generic.List<InputGesture> InputGestures { get { return m_inputGestureCollection; } }

        public virtual bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            return true;
        }

        /// <summary>Whether the input is one of the command's gestures.</summary>
        public virtual bool IsInputSupported(InputEventArgs args)
        {
            return args != null && InputGestures.Cast<InputGesture>().Any(g => g.Matches(null, args));
        }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>Gets the workspace's Directory proxy.</summary>
        public IDatastoreProxy Proxy { get { return Workspace == null ? null : Workspace.Proxy; } }

        /// <summary>Leaves the answer to the command itself; the base handles nothing.</summary>
        public virtual void Evaluate(EvaluateCommandEventArgs args)
        {
        }

        /// <summary>Runs nothing; the command itself runs and sets Handled.</summary>
        public virtual void Execute(ExecuteCommandEventArgs args)
        {
        }

        /// <summary>The translated strings, by resource number, under the short name 054's commands use (TLanguage's).</summary>
        protected static class T
        {
            public static string GetString(int id)
            {
                return Lantedor.Sentinel.Resources.TLanguage.GetString(id);
            }
        }

        /// <summary>A command of a workspace given as the client workspace (054's commands); the workspace the host
        /// creates commands with is the connected one, which it keeps.</summary>
        protected WorkspaceCommand(Lantedor.Workspace.IWorkspace workspace)
            : this(workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)
        {
        }
    }
}
