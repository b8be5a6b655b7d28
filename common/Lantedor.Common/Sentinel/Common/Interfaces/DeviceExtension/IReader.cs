namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>A reader that a unit reports.</summary>
    public interface IReader
    {
        string UniqueID { get; }

        /// <summary>The reader's own settings in its maker's XML (039's Mercury reader settings); null for none.</summary>
        string SpecificXmlInfo { get; set; }

        // Read by 039's SMC reader editor.
        /// <summary>The class of the reader's own settings XML on an interface of that kind; null when it has none there.</summary>
        System.Type GetXmlType(Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType interfaceType);
    }
}
