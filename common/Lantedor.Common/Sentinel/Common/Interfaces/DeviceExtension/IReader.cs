namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>A reader that a unit reports.</summary>
    public interface IReader
    {
        string UniqueID { get; }

        /// <summary>The reader's own settings in its maker's XML (039's Mercury reader settings); null for none.</summary>
        string SpecificXmlInfo { get; set; }
    }
}
