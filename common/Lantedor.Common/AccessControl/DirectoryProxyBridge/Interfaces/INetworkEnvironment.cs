
namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>Where the role stands in the system: which entities it owns.</summary>
    public interface INetworkEnvironment
    {
        /// <summary>Which entities the role owns.</summary>
        IEntityOwnershipStrategy Ownership { get; }
    }
}
