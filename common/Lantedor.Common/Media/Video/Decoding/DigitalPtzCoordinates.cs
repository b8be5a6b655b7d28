// Written from its callers in 054 (the video content and the digital PTZ views): where a digital PTZ looks in a
// fisheye picture, kept with the tile's content and restored with it.
namespace Lantedor.Media.Video.Decoding
{
    public class DigitalPtzCoordinates
    {
        public DigitalPtzCoordinates()
        {
        }

        public DigitalPtzCoordinates(double pan, double tilt, double zoom)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public DigitalPtzCoordinates(DigitalPtzCoordinates other)
            : this(other.Pan, other.Tilt, other.Zoom)
        {
        }

        public double Pan { get; set; }

        public double Tilt { get; set; }

        public double Zoom { get; set; }
    }
}
