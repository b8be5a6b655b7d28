
namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>An access-control unit (door controller) the role owns.</summary>
    public class Unit
    {
    }
}
