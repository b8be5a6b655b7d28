
namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A door of the role's units.</summary>
    public class Door
    {
    }
}
