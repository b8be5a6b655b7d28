// Written from its callers in 054 (the archive transfer group's time range).
namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>Picks a time range, relative to now or between two times.</summary>
    public partial class TimeRangePicker : System.Windows.Controls.UserControl
    {
        /// <summary>How the range is given.</summary>
        public enum RangeMode
        {
        // Named by 054.
        Marker,
        Period,
        Range,
        Time,
        }

        /// <summary>The unit of a relative range.</summary>
        public enum TimeUnit
        {
        // Named by 054.
        Days,
        Hour,
        Hours,
        Minutes,
        Months,
        }
    }
}
