// The resource ids 039's access-control tabs read their names by (TLanguage); the numbers and texts are not in the
// checkout: names only, the compiler's values.
namespace Lantedor.AccessControl.Resources
{
    public enum ACLID
    {
        TabBadgeView,
    }
}
