// Written from 039's callers: the kind of a schedule, which its schedule pickers filter on (cast to a byte).
// Only distinct values are needed; the numbers are not known.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ScheduleType
    {
        Generic = 0,
        Basic,
        Access,
        DayType,
        Dynamic,
        Logical,
        // Named by 054 (the recording schedules its initial configuration makes).
        Recording,
    }
}
