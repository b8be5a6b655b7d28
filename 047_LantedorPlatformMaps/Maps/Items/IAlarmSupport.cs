// Written from its implementer (ShapeItem) and caller (MapHost): a map view that shows an alarm.

namespace Lantedor.Platform.Maps.Items
{
    public interface IAlarmSupport
    {
    }
}
