// Written from its callers in 039 (the elevator access and door tabs tell a VertX unit's readers apart; the unit wizard
// tells a preset unit type from none): the numbers a unit's extension type (a byte) is compared with. The VertX
// extension's is 3, the number 039's unit synchronization tab compares a unit's extension type with; AccessControl is
// 0, the number the manual enrolment dialog compares the same preset with (a blob naming no particular extension).
// No other number is in the checkout.
namespace Lantedor.Sentinel.Common.Enumerations
{
    public static class ExtensionType
    {
        public const byte AccessControl = 0;
        public const byte VertX = 3;
    }
}
