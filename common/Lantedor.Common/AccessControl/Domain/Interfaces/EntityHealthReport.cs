
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>A report of an entity's health: the checks made on it and their results.</summary>
    public class EntityHealthReport
    {
    }
}
