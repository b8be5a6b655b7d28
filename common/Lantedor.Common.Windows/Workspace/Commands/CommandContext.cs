// Written from its caller in 048 (TileLayout): the parameter of a command aimed at a page.
namespace Lantedor.Workspace.Commands
{
    /// <summary>A command parameter with the page the command acts on.</summary>
    public class CommandContext
    {
        public CommandContext(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; private set; }

        /// <summary>Gets or sets the page the command acts on; null for the active page.</summary>
        public object TargetPage { get; set; }

        /// <summary>A context with no parameter (054's tile controls).</summary>
        public CommandContext()
            : this(null)
        {
        }
    }
}
