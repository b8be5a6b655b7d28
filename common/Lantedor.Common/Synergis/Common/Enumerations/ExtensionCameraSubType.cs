// Written from its callers in 054 (the copy configuration tool copies between cameras of these sub types). The
// numbers are not the product's: only distinct.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The sub types of a camera that a unit extension adds (where on a vehicle or unit it looks).</summary>
    public enum ExtensionCameraSubType : byte
    {
        Custom,
        Front,
        Rear,
        Side,
        Fisheye
    }
}
