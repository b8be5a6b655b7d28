// Written from its callers (MapHost, GeographicMapCanvas, LayerDescriptor, the diagnostic control): a
// layer of the map engine, which places the views put in it. The map host also named it under
// Lantedor.Platform.Interfaces.Maps; its callers name this one.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Interface.Layers
{
    public interface IMapLayer
    {
        Guid Id { get; }

        int Priority { get; }

        string DisplayName { get; }

        string Title { get; }

        bool IsDisplayed { get; set; }

        /// <summary>Whether the layer can be chosen in the layer list.</summary>
        bool IsDisplayable { get; }

        bool IsPrintable { get; }

        Visibility Visibility { get; }

        LayerVisibilityMode VisibilityMode { get; }

        /// <summary>The panel the layer's items are drawn in; its Z index orders the layers.</summary>
        Panel Panel { get; }

        void Initialize(IMapEngine mapEngine);

        void Update(IMapContext context);

        /// <summary>Works out where the views go in the engine's control.</summary>
        void MeasurePosition(IEnumerable<IMapObjectView> views);

        /// <summary>Places the views where they now go.</summary>
        void Reposition(IEnumerable<IMapObjectView> views);
    }
}
