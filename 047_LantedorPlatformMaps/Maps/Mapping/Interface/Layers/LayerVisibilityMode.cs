// Written from its callers (KmlLayer, LayerDescriptor): when a layer is shown.
namespace Lantedor.Mapping.Interface.Layers
{
    public enum LayerVisibilityMode
    {
        /// <summary>At every zoom.</summary>
        Always,
        /// <summary>Within the zoom levels the layer names.</summary>
        ZoomLevelsVisibility
    }
}
