// Written from its callers in 039 (the area's interlock pages narrow the entities of the SecurityDesk type to the
// access-control kind). Only that kind is named in the checkout; the numbers are the compiler's.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum SecurityDeskType
    {
        None = 0,
        AccessControl,
    }
}
