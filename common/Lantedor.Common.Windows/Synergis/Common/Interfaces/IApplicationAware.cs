// Written from its callers in 054 (the hardware information dialog and the matrix command handler ask the workspace
// which application it runs in): something that knows its client application.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces
{
    public interface IApplicationAware
    {
        ApplicationType ApplicationType { get; }
    }
}
