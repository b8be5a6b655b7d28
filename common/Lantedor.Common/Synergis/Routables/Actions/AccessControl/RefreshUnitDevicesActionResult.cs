
namespace Lantedor.Synergis.Routables.Actions.AccessControl
{
    /// <summary>The answer to a refresh of a unit's devices.</summary>
    public class RefreshUnitDevicesActionResult
    {
    }
}
