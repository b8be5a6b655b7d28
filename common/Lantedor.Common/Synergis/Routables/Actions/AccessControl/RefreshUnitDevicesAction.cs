
namespace Lantedor.Synergis.Routables.Actions.AccessControl
{
    public class RefreshUnitDevicesAction
    {
    }
}
