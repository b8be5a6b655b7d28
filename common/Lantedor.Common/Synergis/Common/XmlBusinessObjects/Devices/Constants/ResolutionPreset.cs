// Written from its callers in 054.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.Devices.Constants
{
    public enum ResolutionPreset
    {
        // Named by 054.
        FourCif,
    }
}
