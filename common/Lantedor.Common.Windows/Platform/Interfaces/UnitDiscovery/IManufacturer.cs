using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Platform.Interfaces.UnitDiscovery
{
    /// <summary>A maker of units, as the enrolment tools list it: its icon, its name, and its products per extension (driver).</summary>
    public interface IManufacturer
    {
        ImageSource Icon { get; }
        string Name { get; }
        /// <summary>The product names of each extension; null when the extension does not name its products.</summary>
        IDictionary<Guid, IList<string>> Products { get; }

        /// <summary>Whether discovery looks for the maker's units (the initial configuration wizards switch makers on).</summary>
        bool IsActive { get; set; }

        /// <summary>The kind of units the maker makes.</summary>
        Lantedor.Synergis.Common.Enumerations.UnitType TypeOfUnit { get; }

        /// <summary>The maker's discoveries, by extension; a value is null for an extension that discovers nothing.</summary>
        IDictionary<Guid, IUnitDiscovery> Discoveries { get; }
    }
}
