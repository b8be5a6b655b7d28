namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>An output that a unit reports.</summary>
    public interface IOutput
    {
        string UniqueID { get; }

        // Read and written by 039's Mercury output settings.
        /// <summary>The output's own settings in its maker's XML; null for none.</summary>
        string SpecificXmlInfo { get; set; }
    }
}
