// Written from its callers in 039 (the door property tab compares a unit's extension type number with it): the
// extension type numbers as constants, pointed at ExtensionType.
namespace Lantedor.Sentinel.Common.Enumerations
{
    public static class DeviceExtensionType
    {
        public const int Hid_VertX = (int)ExtensionType.VertX;
    }
}
