// Written from its callers (047's shapes, alarm helper and converters): the state of an alarm shown on a map.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AlarmState
    {
    }
}
