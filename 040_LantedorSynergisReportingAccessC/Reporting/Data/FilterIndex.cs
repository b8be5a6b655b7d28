// Resource numbers of the unit activity report's filter titles, known by name as the filter names them; their
// numbers are not in the checkout, so only the names are declared.
namespace Lantedor.Synergis.Reporting.AccessControl.Data
{
    public enum FilterIndex
    {
        HidUnit,
        ActivityEvents,
    }
}
