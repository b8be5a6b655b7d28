// Written from its implementer (ShapeItem) and caller (MapHost): a map view that shows an alarm.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Items
{
    public interface IAlarmSupport
    {
        AlarmState AlarmState { get; }
    }
}
