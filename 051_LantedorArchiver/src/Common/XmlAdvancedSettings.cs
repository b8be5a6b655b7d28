// Written from its callers (OmnicastArchiverConfig's engine configuration, ArchiveTransferManager's
// "CloseWithReadOnly"): the role's advanced settings, names and values kept as XML in the role's
// configuration: <AdvancedSettings><Setting Name="..." Value="..." /></AdvancedSettings>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.Archiver.Common
{
    public sealed class XmlAdvancedSettings : List<XmlAdvancedSettings.Setting>
    {
        public sealed class Setting
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>The settings of the XML; none for an empty text.</summary>
        public static XmlAdvancedSettings Deserialize(string xml)
        {
            var settings = new XmlAdvancedSettings();
            if (!string.IsNullOrWhiteSpace(xml))
            {
                settings.AddRange(XElement.Parse(xml).Elements("Setting")
                    .Select(e => new Setting { Name = (string)e.Attribute("Name") ?? string.Empty, Value = (string)e.Attribute("Value") ?? string.Empty }));
            }
            return settings;
        }

        /// <summary>The value of the named setting read as a boolean; false when it is missing or not one.</summary>
        public bool TryGetValue(string name, out bool value)
        {
            var setting = this.LastOrDefault(s => string.Equals(s.Name.Trim(), name, StringComparison.OrdinalIgnoreCase));
            value = false;
            return setting != null && bool.TryParse(setting.Value, out value);
        }
    }
}
