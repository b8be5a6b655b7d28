
namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Overrides a door's unlock schedule for a while (from now for a relative time, or between two times).</summary>
    public class OverrideLockingScheduleAction
    {
    }
}
