// Written from its caller (FieldOfViewMapItem): the canvas of the map designer, which holds the map's
// item layers while a map is edited.
using System.Windows.Controls;
using Lantedor.Mapping.Layers;

namespace Lantedor.Platform.Maps.Editor
{
    public class EditorCanvas : Canvas
    {
        public MapLayerManager LayersManager { get; } = new MapLayerManager();
    }
}
