// Written from its caller (MapItem.Heading): the compass heading of a map item, in degrees.
namespace Lantedor.Geolocation
{
    public struct Heading
    {
        public double Degrees { get; set; }
    }
}
