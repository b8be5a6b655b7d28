using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using System.Diagnostics.CodeAnalysis;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
    /// <summary>
    /// Base class for Ptz commands meant to appear under the scratchpad. These commands expects an int as an argument
    /// but can be executed without arguments.
    /// </summary>
    internal abstract class PtzScratchPadCommand : WorkspaceCommand, IScratchPadCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PtzScratchPadCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        protected PtzScratchPadCommand(IWorkspace workspace)
            : base(workspace)
        {
        }
        /// <summary>
        /// Evaluates if the command can be executed with the argument type provided
        /// </summary>
        /// <param name="value">Argument</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute] the specified value; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanExecute(int value)
        {
            // Each step can give null: a page that is not a tile layout host, no displayed layout,
            // or no selection. The null-conditional chain turns any of these into "cannot execute"
            // instead of throwing.
            var layoutHost = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
            var layout = layoutHost?.DisplayedLayout;
            var selectedContent = layout?.SelectedContent;
            if (selectedContent != null && selectedContent.Current != null)
            {
                EvaluateCommandEventArgs eventArgs = new EvaluateCommandEventArgs(value);
                // The tile content answers by setting CanExecute on the event args it is given. If
                // it leaves that value unchanged, the args' default decides.
                selectedContent.Current.EvaluateCommand(this, eventArgs);
                return eventArgs.CanExecute;
            }
            // Without a selected tile that has current content, nothing could receive the command,
            // so it is reported as unavailable.
            return false;
        }
        /// <summary>
        /// Executes the specified value.
        /// </summary>
        /// <param name="value">Argument</param>
        public virtual void Execute(int value)
        {
            var layoutHost = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
            var layout = layoutHost?.DisplayedLayout;
            var selectedContent = layout?.SelectedContent;
            if (selectedContent != null && selectedContent.Current != null)
            {
                ExecuteCommandEventArgs eventArgs = new ExecuteCommandEventArgs(value);
                // The number is handed to the tile content with no check. That content is expected
                // to apply it, for example to clear the item with that number.
                selectedContent.Current.ExecuteCommand(this, eventArgs);
            }
        }
    }
}
