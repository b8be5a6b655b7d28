
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The areas of the role's units.</summary>
    public interface IAreaRepository
    {
    }
}
