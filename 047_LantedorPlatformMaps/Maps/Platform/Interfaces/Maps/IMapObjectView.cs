// Written from its callers (MapObject.CreateView, MapHost) and implementer (MapItem): the view of a
// map object on a map.
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectView
    {
        Visibility Visibility { get; set; }

        double ActualHeight { get; }

        double ActualWidth { get; }

        Coordinate Location { get; }

        /// <summary>Whether the bubbles of the view take the default real size rather than its bounds.</summary>
        bool UseDefaultBounds { get; }

        Rect GetBounds();

        /// <summary>Redraws the parts of the view that the flags name.</summary>
        void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate);
    }
}
