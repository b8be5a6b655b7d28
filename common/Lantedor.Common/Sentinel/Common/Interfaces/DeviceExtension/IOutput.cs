namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>An output that a unit reports.</summary>
    public interface IOutput : IDeviceSpecificXMLFormatter
    {
        string UniqueID { get; }

        // Read and written by 039's Mercury output settings.
        /// <summary>The output's own settings in its maker's XML; null for none.</summary>
        string SpecificXmlInfo { get; set; }

        // Read and written by 039's door and elevator pages, door commands and tiles.
        /// <summary>How long (seconds) the output is held on a normal grant.</summary>
        uint NormalGrantTime { get; set; }
        /// <summary>How long (seconds) the output is held on an extended grant.</summary>
        uint ExtendedGrantTime { get; set; }
        /// <summary>Whether the output can be pulsed by an operator's manual unlock.</summary>
        bool CanManageManualUnlock { get; }
    }
}
