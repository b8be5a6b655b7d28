// Written from its caller in 054 (the matrix command action handler acts in the one application type it serves):
// what knows the client application it runs in. The client workspace is one.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces
{
    public interface IApplicationAware
    {
        ApplicationType ApplicationType { get; }
    }
}
