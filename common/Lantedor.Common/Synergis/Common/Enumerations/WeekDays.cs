// Written from 039's callers (an access-control unit's offline synchronization page): the day of the week a unit
// synchronizes offline, or every day. Only distinct values are needed; the numbers are not known.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum WeekDays
    {
        ALL = 0,
        SUN,
        MON,
        TUE,
        WED,
        THU,
        FRI,
        SAT,
        // Named by 039's synchronization tab, whose day-of-week list leaves it out of the days it offers: every day, ALL.
        WeekDayFlags = ALL,
    }
}
