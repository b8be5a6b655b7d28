// Written from its callers in 054 (the recording schedule dialog): the week grid a schedule is edited in.
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    public class ScheduleControl : Control
    {
    }
}
