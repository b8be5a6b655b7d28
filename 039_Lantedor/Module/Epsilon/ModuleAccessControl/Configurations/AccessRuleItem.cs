using System;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// One line of a door side's access rules as the access rule dialog creates or edits it: the cardholder (or
    /// group) let in, its name as shown, and the schedule it is let in on; the rule entity once it exists.
    /// </summary>
    public class AccessRuleItem
    {
        /// <summary>The access rule entity; empty for a line not saved yet.</summary>
        public Guid EntityGuid { get; set; }

        public Guid Cardholder { get; set; }

        public string CardholderName { get; set; }

        public Guid Schedule { get; set; }
    }
}
