// Written from its callers in 054.
namespace Lantedor.Platform.Interfaces.HardwareInformation
{
    public interface IHardwareInformationView
    {
    }
}
