// Written from 039's callers (the I/O zone page keeps the units whose extension runs I/O zones): extension kinds a
// unit's ExtensionType is compared with. Their numbers are not in the checkout: each is a number no extension kind
// has (negative), so no unit is taken for one of these kinds until the numbers are known.
namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class AccessControlUnitExtensionType
    {
        public const int AccessControlUnitExtensionTypeSynergisSoftwire = -1;
        public const int AccessControlUnitExtensionTypeSynergisV200 = -2;
        public const int AccessControlUnitExtensionTypeSDIV3000 = -3;
    }
}
