
/*
 * A marker interface with no members for unit connection update subscribers.
 */
namespace Lantedor.AccessControl.UnitManagement.UnitConnection
{
    public interface IUnitConnectionUpdateSubscriber
    {
    }
}
