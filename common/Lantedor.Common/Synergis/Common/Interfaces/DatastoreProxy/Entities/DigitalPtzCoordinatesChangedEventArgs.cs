// Written from its callers in 054: the position a digital PTZ moved to; a component left null did not change.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class DigitalPtzCoordinatesChangedEventArgs : System.EventArgs
    {
        public DigitalPtzCoordinatesChangedEventArgs(double? pan, double? tilt, double? zoom)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public double? Pan { get; }

        public double? Tilt { get; }

        public double? Zoom { get; }
    }
}
