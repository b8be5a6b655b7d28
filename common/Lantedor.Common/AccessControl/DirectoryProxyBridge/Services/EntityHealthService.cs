
namespace Lantedor.AccessControl.DirectoryProxyBridge.Services
{
    /// <summary>Keeps the health reports of the role's entities.</summary>
    public class EntityHealthService
    {
    }
}
