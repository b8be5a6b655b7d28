
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>A door, area, elevator or zone: a group of access points.</summary>
    public interface IAccessPointGroup
    {
    }
}
