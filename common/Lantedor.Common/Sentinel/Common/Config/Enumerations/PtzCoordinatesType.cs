// Written from its caller (047's field-of-view monitoring): how a PTZ position set from a map is read;
// Unknown when the map does not say.
namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public enum PtzCoordinatesType
    {
        Unknown = 0,
        Absolute = 1,
        Relative
    }
}
