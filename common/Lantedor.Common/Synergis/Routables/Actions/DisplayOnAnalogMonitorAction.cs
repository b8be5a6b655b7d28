// Written from its callers in 054.
namespace Lantedor.Synergis.Routables.Actions
{
    public class DisplayOnAnalogMonitorAction : Lantedor.Synergis.Routables.Actions.Action
    {
    }
}
