// Written from its callers in 054 (the CCTV keyboard triggers an alarm by its number): triggers the alarm that is
// the recipient.
namespace Lantedor.Synergis.Routables.Actions
{
    public class TriggerAlarmAction : Action
    {
    }
}
