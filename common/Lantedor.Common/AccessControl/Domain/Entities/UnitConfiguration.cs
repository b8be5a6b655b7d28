using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>The settings of a unit as the role keeps them: its extension and how it is synchronized.</summary>
    public class UnitConfiguration
    {
        /// <summary>The type of the extension (driver) that talks to the unit.</summary>
        public byte ExtensionType { get; set; }
        /// <summary>The extension's own settings of the unit.</summary>
        public string ExtensionXml { get; set; }
        public OfflineSynchronizationMode SynchronizationMode { get; set; }
    }
}
