// Written from its caller in 039 (the unlock door action looks further only at a door whose main unit is a V1000,
// comparing the unit's extension number with it): the VertX kinds of unit by their extension number. V1000 is 8, the
// number 039's unit enroller gives the VertX V1000 extension (VertXV1000ExtensionType).
namespace Lantedor.Epsilon.ModuleAccessControl.HID.VertX
{
    public enum HIDVertXBoardType : byte
    {
        V1000 = 8,
    }
}
