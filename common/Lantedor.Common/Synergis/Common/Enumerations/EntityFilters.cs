// Written from its caller in 054 (the PTZ action's camera picker lists cameras with these filters): the filters an
// entity browser's types are listed with. Distinct bits; the numbers are not the product's.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [Flags]
    public enum EntityFilters
    {
        None = 0,
        /// <summary>The entities are filtered by the name typed in the browser's search box.</summary>
        NameFilter = 1,
        /// <summary>The entities hidden from the user are left out.</summary>
        HiddenFilter = 2,
    }
}
