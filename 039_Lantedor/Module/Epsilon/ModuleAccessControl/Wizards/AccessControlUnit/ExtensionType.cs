// Written from its callers in 039 (the add access-control unit wizard's unit page tells a preset unit type from none):
// the unit type number (the byte of a unit's extension type) that the page compares its input state's with.
// AccessControl, 0, names no particular extension: the manual enrolment dialog compares the same preset with 0. It
// stands in the page's own namespace: the page also imports the platform's enumeration of that name (the unit kinds),
// to which a byte does not compare.
namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.AccessControlUnit
{
    internal static class ExtensionType
    {
        public const byte AccessControl = 0;
    }
}
