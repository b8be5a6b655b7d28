// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AnalogMonitorStarveMode
    {
        BlackFirst,
        BlackSecond,
        LastImageFirst,
        LastImageSecond,
        None,
    }
}
