// Written from its callers (037's door auto-unlock override, 040's relative date filters): the unit of a time span
// counted from now.
namespace Lantedor
{
    public enum RelativeTimeUnit
    {
        Minute,
        Hour,
    }
}
