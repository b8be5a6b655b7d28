// Written from its callers (KmlLayer): a mouse event of the map engine at a control pixel.
using System;
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Controls
{
    public class MapMouseEventArgs : EventArgs
    {
        public MapMouseEventArgs(Point position, Coordinate coordinate)
        {
            Position = position;
            Coordinate = coordinate;
        }

        public Point Position { get; }

        public Coordinate Coordinate { get; }

        public bool Handled { get; set; }
    }
}
