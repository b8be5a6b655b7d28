// Written from its caller (SymbolVisual): the units of a KML icon's hot spot.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public enum HotSpotUnits
    {
        Pixels,
        Fraction,
        RightOrBottom
    }
}
