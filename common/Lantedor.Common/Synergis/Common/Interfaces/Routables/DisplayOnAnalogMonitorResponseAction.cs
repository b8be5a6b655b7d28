// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Routables
{
    public class DisplayOnAnalogMonitorResponseAction : Lantedor.Synergis.Routables.Actions.Action
    {
    }
}
