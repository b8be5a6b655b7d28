// Written from its callers (KmlLayer, the map engine): a mouse event of the map engine at a control
// pixel, with its button when it is a button's.
using System;
using System.Windows;
using System.Windows.Input;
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

        public MouseButton? MouseButton { get; set; }

        public bool Handled { get; set; }
    }
}
