// Written from its implementers (PolyLineVisual, SymbolVisual) and caller (KmlLayer): what the
// identity popup of a KML visual shows.
namespace Lantedor.Platform.Maps.Layers.Visual
{
    public interface IVisualIdentity
    {
        string Name { get; }

        string Description { get; }
    }
}
