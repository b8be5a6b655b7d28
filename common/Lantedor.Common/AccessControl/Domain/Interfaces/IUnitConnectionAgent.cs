
/*
 * A marker interface with no members for unit connection agents.
 */
namespace Lantedor.AccessControl.Domain.Interfaces
{
    public interface IUnitConnectionAgent
    {
    }
}
