// Written from its callers in 054.
namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    public class SwapUnitResult
    {
    }
}
