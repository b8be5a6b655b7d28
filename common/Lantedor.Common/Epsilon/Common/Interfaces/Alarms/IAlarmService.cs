// Written from its caller (047's alarm helper and map monitoring): the workspace service of the active
// alarms.
using System.Collections.Generic;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public interface IAlarmService
    {
        IEnumerable<AlarmItem> ActiveAlarms { get; }

        /// <summary>Opens the alarm monitoring task (054's matrix command for the reserved alarm task id).</summary>
        void ShowAlarmPage();
    }
}
