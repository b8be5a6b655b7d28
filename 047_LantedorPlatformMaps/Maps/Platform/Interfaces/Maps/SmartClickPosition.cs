// Written from its callers (MapHost, SmartClickMenuItem, SmartClickHandler, Camera): where the user
// smart-clicked on a map.
namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class SmartClickPosition
    {
        public SmartClickPosition(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }
    }
}
