// Written from 039's callers (the area's advanced page): how an area enforces antipassback.
// Only distinct values are needed; the numbers are not known.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AntipassbackMode
    {
        Disabled = 0,
        Soft,
        Hard,
    }
}
