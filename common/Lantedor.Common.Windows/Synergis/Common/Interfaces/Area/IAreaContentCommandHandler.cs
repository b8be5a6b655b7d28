using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Commands;

namespace Lantedor.Synergis.Common.Interfaces.Area
{
    /// <summary>The commands a module adds to an area's content (a tile showing an area): the module's assembly holds one.</summary>
    public interface IAreaContentCommandHandler
    {
        IList<ICommandHandler> CommandHandlers { get; }
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);
    }
}
