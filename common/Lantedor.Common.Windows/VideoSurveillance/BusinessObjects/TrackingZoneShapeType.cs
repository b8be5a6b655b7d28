// Written from its callers in 054 (the tailing panel draws each zone as the shape its type names).
namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public enum TrackingZoneShapeType
    {
        Rectangle,
        Ellipse,
    }
}
