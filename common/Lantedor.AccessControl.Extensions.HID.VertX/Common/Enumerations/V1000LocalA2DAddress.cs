// Written from 039's callers (the VertX input editor): the analog (A2D) addresses of a V1000's local inputs, each the
// number its name gives.
namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    public enum V1000LocalA2DAddress
    {
        LocalA2D_0 = 0,
        LocalA2D_2 = 2,
        LocalA2D_5 = 5,
        LocalA2D_6 = 6,
        LocalA2D_7 = 7,
    }
}
