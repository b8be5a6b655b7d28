// Written from its callers in 039 (the elevator access tab browses the schedules that may unlock a floor): the kinds
// of schedule, a schedule's sub type in entity queries. The number is not in the checkout: a member only, the
// compiler's value.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ScheduleControlFlags : byte
    {
        AllowUnlocking,
    }
}
