// Written from its callers (040's cardholder status report: a cardholder that never expires).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ExpirationMode
    {
        None = 0,
        // Named by 039.
        Date,
        Infinite,
        Never,
        Period,
        SelectedDuration,
        SpecifiedDate,
        Undefined,
        // Named by 039's credential tab, pointed at the member above.
        NoExpiration = Never,
        // Named by 039's cardholder creator for the modes above (a date the user gives, a duration from the first use).
        InputDate = SpecifiedDate,
        UseDuration = SelectedDuration,
    }
}
