// The client module framework: a service that a module's assembly holds, created and registered by the module.
namespace Lantedor.Workspace.Services
{
    /// <summary>A workspace service: the module creates it, initializes it with the workspace and registers it.</summary>
    public interface IService
    {
        void Initialize(IWorkspace workspace);
    }
}
