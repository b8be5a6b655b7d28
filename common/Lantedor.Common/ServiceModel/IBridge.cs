// Written from its implementer in 051 (ArchiverAgentBridge): a role-side wrapper of a remote
// service that can be attached, swapped and released.
namespace Lantedor.ServiceModel
{
    /// <summary>A wrapper of a remote service; valid while a service is attached.</summary>
    public interface IBridge
    {
        bool IsValid { get; }
    }
}
