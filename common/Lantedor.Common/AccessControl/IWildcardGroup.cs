
namespace Lantedor.AccessControl
{
    /// <summary>A group of entities named by a wildcard pattern.</summary>
    public interface IWildcardGroup
    {
    }
}
