using System;

namespace Lantedor.Synergis.Common
{
    public static partial class Guids
    {
        /// <summary>The entry that stands for every cardholder in an access rule's members (040's access reports).</summary>
        public static readonly Guid AllCardholders = new Guid("00000000-0000-0000-0000-00000000000e");

        // The system's lock-down and all-open access rules (039's cardholder drill-down leaves them out of its rule
        // choices); their ids are not in the checkout: ids of our choosing.
        public static readonly Guid LockdownRule = new Guid("8b0e5c2e-39d0-4a4e-9a51-3f0c6a1d2b01");
        public static readonly Guid AllOpenRule = new Guid("8b0e5c2e-39d0-4a4e-9a51-3f0c6a1d2b02");

        // The system's group of visitors (039's identity tab keeps it out of a visitor's host choices); its id is not in
        // the checkout: an id of our choosing.
        public static readonly Guid Visitors = new Guid("8b0e5c2e-39d0-4a4e-9a51-3f0c6a1d2b03");
    }
}
