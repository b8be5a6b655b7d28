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

        /// <summary>Whether this output is a lock the reader's door should use (039's door hardware tab checks the chosen lock
        /// against the door's readers, the rule differing for a door with one reader and with two).</summary>
        bool IsPreferredDoorLock(IOutput doorLock, bool hasTwoReaders);
    }
}
