// Written from its caller, the access-control unit's synchronization page: a day of the offline synchronization
// frequency with the name it is shown by.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    public sealed class WeekDaysResourceItem
    {
        public WeekDaysResourceItem(WeekDays weekDay, string name)
        {
            WeekDay = weekDay;
            Name = name;
        }

        public WeekDays WeekDay { get; private set; }

        public string Name { get; private set; }

        public override string ToString() => Name;
    }
}
