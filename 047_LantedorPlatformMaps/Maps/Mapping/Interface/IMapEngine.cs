// Written from its callers (047's map canvas, items, clustering, smart-click, bubbles): the map
// engine that draws a map and converts between coordinates and the control's pixels. Only the
// members whose types stand so far; the engine itself is a renderer and is not here.
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public interface IMapEngine : IDisposable
    {
        event EventHandler MapLoaded;

        event EventHandler EndZoom;

        bool IsMapLoaded { get; }

        bool IsGeoLocalized { get; }

        bool IsPanning { get; }

        /// <summary>The control pixel of a coordinate, null when the engine cannot place it.</summary>
        Point? CoordinateToPixel(Coordinate coordinate);

        Coordinate PixelToCoordinate(Point pixel);

        /// <summary>The coordinates covered by the whole control.</summary>
        LatLngRectangle GetLatLngBounds();

        /// <summary>The coordinates shown now.</summary>
        LatLngRectangle GetViewArea();

        Size GetMapControlSize();

        bool IsPositionVisible(Coordinate coordinate);

        double GetZoomLevel();

        void SetZoomLevel(double zoomLevel);

        void SetMaxZoomLevel(int maxZoomLevel);

        Coordinate GetCenter();

        void SetCenter(Coordinate center);

        /// <summary>Meters per pixel at the current zoom.</summary>
        double GetScale();

        void SetBackgroundColor(Color color);
    }
}
