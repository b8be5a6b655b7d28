
namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>The settings of a unit as the role keeps them.</summary>
    public class UnitConfiguration
    {
    }
}
