// Written from its callers in 054: the view window (and digital PTZ position) a video content restored.
using System.Windows;
using Lantedor.Media.Video.Decoding;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class ViewWindowRestoredEventArgs : System.EventArgs
    {
        public ViewWindowRestoredEventArgs(Rect viewWindow, DigitalPtzCoordinates digitalPtzCoordinates)
        {
            ViewWindow = viewWindow;
            DigitalPtzCoordinates = digitalPtzCoordinates;
        }

        public Rect ViewWindow { get; }

        public DigitalPtzCoordinates DigitalPtzCoordinates { get; }
    }
}
