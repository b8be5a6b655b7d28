// Written from 039's callers (the SMC input, output and reader editors show the device's maker and description): a
// device (input, output or reader) of an SMC unit as its extension describes it. The SMC extension is not in the
// checkout, so no class implements it here and the editors keep their base values.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface ISMCDeviceDescriptor
    {
        string Manufacturer { get; }

        string Description { get; }
    }
}
