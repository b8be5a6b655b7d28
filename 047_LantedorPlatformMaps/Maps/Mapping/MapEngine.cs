// Stand-in for the platform's map engine (a renderer that draws tiles and items; not here): keeps the
// view (centre, zoom, control size) of a tile provider and converts between coordinates and the
// control's pixels with the provider's projection (spherical Mercator for the geographic ones), so the
// map library's placement, clustering and smart-click run. It draws nothing.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.Projections;
using Lantedor.Geometry;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping
{
    public class MapEngine : IMapEngine
    {
        private Coordinate m_center = Coordinate.Empty;
        private double m_zoom = 2;
        private int m_maxZoom = 22;

        public MapEngine(Guid providerId, GMapProvider provider)
        {
            ProviderId = providerId;
            Provider = provider;
            ControlSize = new Size(600, 600);
        }

        public event EventHandler MapLoaded;

        public event EventHandler EndZoom;

        public event EventHandler<PanningEventArgs> EndPan;

        public event EventHandler<System.ComponentModel.HandledEventArgs> MouseDown;

        public event EventHandler<MapMouseEventArgs> MouseMove;

        public event EventHandler<MapMouseEventArgs> MouseUp;

        /// <summary>The provider the engine's map comes from; empty for an image map.</summary>
        public Guid ProviderId { get; }

        public GMapProvider Provider { get; }

        private PureProjection Projection => Provider?.Projection ?? MercatorProjection.Instance;

        public bool IsMapLoaded { get; private set; }

        public bool IsGeoLocalized { get; set; } = true;

        public bool IsPanning { get; private set; }

        public GeoReference GeoReference { get; set; }

        public IMapInformation MapInformation { get; private set; }

        // Kept untyped: the engine's view rules run where WPF's media types cannot be loaded.
        private object m_backgroundColor;

        public Color BackgroundColor => m_backgroundColor is Color ? (Color)m_backgroundColor : Colors.Transparent;

        /// <summary>The size of the control the map is drawn in.</summary>
        public Size ControlSize { get; set; }

        /// <summary>Marks the map loaded and tells the listeners.</summary>
        public void Load()
        {
            IsMapLoaded = true;
            MapLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The pixel of the whole world's picture at the current zoom (the zoom's integer part).</summary>
        private Point WorldPixel(Coordinate coordinate)
        {
            int zoom = (int)Math.Floor(m_zoom);
            GPoint p = Projection.FromLatLngToPixel(coordinate.Latitude, coordinate.Longitude, zoom);
            double scale = Math.Pow(2, m_zoom - zoom);
            return new Point(p.X * scale, p.Y * scale);
        }

        private Coordinate FromWorldPixel(Point pixel)
        {
            int zoom = (int)Math.Floor(m_zoom);
            double scale = Math.Pow(2, m_zoom - zoom);
            PointLatLng p = Projection.FromPixelToLatLng((long)Math.Round(pixel.X / scale), (long)Math.Round(pixel.Y / scale), zoom);
            return new Coordinate(p.Lat, p.Lng);
        }

        public Point? CoordinateToPixel(Coordinate coordinate)
        {
            if (!IsMapLoaded)
            {
                return null;
            }
            Point world = WorldPixel(coordinate);
            Point center = WorldPixel(m_center);
            return new Point(world.X - center.X + ControlSize.Width / 2, world.Y - center.Y + ControlSize.Height / 2);
        }

        public Coordinate PixelToCoordinate(Point pixel)
        {
            Point center = WorldPixel(m_center);
            return FromWorldPixel(new Point(center.X + pixel.X - ControlSize.Width / 2, center.Y + pixel.Y - ControlSize.Height / 2));
        }

        /// <summary>The point of the image (0 to 1 on each side) as a pixel of the control.</summary>
        public Point LogicalToPixel(Point logical)
        {
            Point topLeft = CoordinateToPixel(GeoReference?.TopLeft ?? new Coordinate(MercatorProjection.MaxLatitude, -180)) ?? new Point();
            Point bottomRight = CoordinateToPixel(GeoReference?.BottomRight ?? new Coordinate(MercatorProjection.MinLatitude, 180)) ?? new Point();
            return new Point(topLeft.X + (bottomRight.X - topLeft.X) * logical.X, topLeft.Y + (bottomRight.Y - topLeft.Y) * logical.Y);
        }

        public LatLngRectangle GetLatLngBounds()
        {
            return GetViewArea();
        }

        public LatLngRectangle GetViewArea()
        {
            Coordinate topLeft = PixelToCoordinate(new Point(0, 0));
            Coordinate bottomRight = PixelToCoordinate(new Point(ControlSize.Width, ControlSize.Height));
            return new LatLngRectangle(topLeft, bottomRight);
        }

        public Size GetMapControlSize()
        {
            return ControlSize;
        }

        public bool IsPositionVisible(Coordinate coordinate)
        {
            Point? pixel = CoordinateToPixel(coordinate);
            return pixel.HasValue && pixel.Value.X >= 0 && pixel.Value.Y >= 0 && pixel.Value.X <= ControlSize.Width && pixel.Value.Y <= ControlSize.Height;
        }

        public double GetZoomLevel()
        {
            return m_zoom;
        }

        public void SetZoomLevel(double zoomLevel)
        {
            m_zoom = Math.Max(Provider?.MinZoom ?? 0, Math.Min(m_maxZoom, zoomLevel));
            EndZoom?.Invoke(this, EventArgs.Empty);
        }

        public void SetMaxZoomLevel(int maxZoomLevel)
        {
            m_maxZoom = maxZoomLevel;
            if (m_zoom > m_maxZoom)
            {
                SetZoomLevel(m_maxZoom);
            }
        }

        public Coordinate GetCenter()
        {
            return m_center;
        }

        public void SetCenter(Coordinate center)
        {
            m_center = center ?? Coordinate.Empty;
            EndPan?.Invoke(this, new PanningEventArgs());
        }

        /// <summary>Meters per pixel at the centre's latitude and the current zoom.</summary>
        public double GetScale()
        {
            return GetScale(m_center.Latitude);
        }

        /// <summary>Meters per pixel at the latitude and the current zoom.</summary>
        public double GetScale(double latitude)
        {
            const double EarthCircumference = 40075016.686;
            return EarthCircumference * Math.Cos(latitude * Math.PI / 180) / (Projection.TileSize.Width * Math.Pow(2, m_zoom));
        }

        public void SetBackgroundColor(Color color)
        {
            m_backgroundColor = color;
        }

        public void SetMapInformation(IMapInformation information)
        {
            MapInformation = information;
        }

        /// <summary>Hands a mouse event of an item to the map (the engine pans with it); the stand-in only reports it.</summary>
        public void ForwardEvent(MouseButtonEventArgs e)
        {
            RaiseEventOnMap(e);
        }

        /// <summary>Raises the engine's mouse event for a mouse event that happened on the map.</summary>
        public void RaiseEventOnMap(MouseEventArgs e)
        {
            var button = e as MouseButtonEventArgs;
            var element = e.Source as IInputElement;
            Point position = element != null ? e.GetPosition(element) : new Point();
            var args = new MapMouseEventArgs(position, PixelToCoordinate(position)) { MouseButton = button?.ChangedButton };
            if (button == null)
            {
                MouseMove?.Invoke(this, args);
            }
            else if (button.ButtonState == MouseButtonState.Pressed)
            {
                MouseDown?.Invoke(this, new System.ComponentModel.HandledEventArgs());
            }
            else
            {
                MouseUp?.Invoke(this, args);
            }
        }

        public void Dispose()
        {
            IsMapLoaded = false;
        }
    }
}
