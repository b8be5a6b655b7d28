
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The zones of the role's units.</summary>
    public interface IZoneRepository
    {
    }
}
