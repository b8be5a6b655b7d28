// Written from its subclasses (PolyLineVisual, SymbolVisual) and callers (GeographicMapCanvas,
// KmlLayer): a visual of a KML layer, placed by the map engine at its coordinate.
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Platform.Maps.Layers.Visual
{
    public abstract class KmlVisual : DrawingVisual, IMapVisualObject
    {
        protected IMapEngine m_mapEngine;

        /// <summary>Where the visual is drawn from (a symbol's point, a line's centre).</summary>
        protected Coordinate m_coordinate;

        /// <summary>The box of the visual's points.</summary>
        protected LatLngRectangle m_boundingBox;

        protected KmlVisual(IMapObject mapObject)
        {
            MapObject = mapObject;
        }

        public IMapObject MapObject { get; }

        public Guid LayerId { get; set; }

        public string LayerName { get; set; }

        public IMapEngine MapEngine => m_mapEngine;

        public Visibility Visibility { get; set; }

        public double VisualOpacity
        {
            get { return Opacity; }
            set { Opacity = value; }
        }

        public Coordinate Location { get; set; }

        public Rect DesiredPosition { get; set; }

        public bool IsPositionValid { get; set; }

        public virtual void Initialize(IMapEngine mapEngine)
        {
            m_mapEngine = mapEngine;
        }

        /// <summary>Works out where the visual goes in the engine's control.</summary>
        public virtual void MeasurePosition(IMapEngine mapEngine)
        {
            m_mapEngine = mapEngine;
        }

        /// <summary>Draws the visual again where it now goes.</summary>
        public abstract void RepositionVisual(IMapEngine mapEngine);
    }
}
