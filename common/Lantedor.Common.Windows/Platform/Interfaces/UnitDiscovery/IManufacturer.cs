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
    }
}
