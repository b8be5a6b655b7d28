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

        event EventHandler<PanningEventArgs> EndPan;

        event EventHandler<System.ComponentModel.HandledEventArgs> MouseDown;

        event EventHandler<Lantedor.Mapping.Controls.MapMouseEventArgs> MouseMove;

        event EventHandler<Lantedor.Mapping.Controls.MapMouseEventArgs> MouseUp;

        /// <summary>The points tying an image map to the earth; null for a geographic map.</summary>
        GeoReference GeoReference { get; set; }

        void SetMapInformation(Lantedor.Mapping.Controls.IMapInformation information);

        /// <summary>A point of the image (0 to 1 on each side) as a control pixel.</summary>
        Point LogicalToPixel(Point logical);

        /// <summary>Hands a mouse event of an item to the map.</summary>
        void ForwardEvent(System.Windows.Input.MouseButtonEventArgs e);

        /// <summary>Raises the engine's mouse event for a mouse event on the map.</summary>
        void RaiseEventOnMap(System.Windows.Input.MouseEventArgs e);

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

        /// <summary>Meters per pixel at the latitude.</summary>
        double GetScale(double latitude);

        void SetBackgroundColor(Color color);
    }
}
