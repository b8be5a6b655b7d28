namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>The description of a unit that a device extension drives.</summary>
    public interface IDeviceExtensionDescriptor
    {
        string UniqueID { get; }

        string XmlData { get; set; }

        // Read by the Access Manager's connection acceptance (037).
        string SerialNumber { get; }
        /// <summary>The port the unit answers discovery on; 0 when it is not discovered.</summary>
        int DiscoveryPort { get; }

        // Read by the Access Manager's unit management and integrity check (037).
        /// <summary>The type number the extension is registered under.</summary>
        byte ExtensionType { get; }
        /// <summary>How to reach the unit that the enrolment request names.</summary>
        IUnitConnectionInfo ExtractConnectionInfoFromUnitInfo(Lantedor.Synergis.Routables.Actions.Unit.AddUnitInfo info);
        /// <summary>The unit's device (of the type asked: input, reader or output) that the device's XML describes.</summary>
        IDeviceExtensionDevice BuildDeviceFromXml(string xmlData, System.Type deviceType);

        // Read by 039's unit enroller, add-unit dialog and peripherals page.
        /// <summary>The port the unit takes commands on.</summary>
        int ControlPort { get; }
        string Username { get; }
        string Password { get; }
        string FirmwareVersion { get; }
        /// <summary>The extension's name, as the add-unit dialog lists it.</summary>
        string ExtensionName { get; }
        /// <summary>The extension's picture; null for none.</summary>
        System.Drawing.Image Image { get; }
        /// <summary>The enrolment request of a unit of this extension at that address, with those credentials.</summary>
        Lantedor.Synergis.Routables.Actions.Unit.AddUnitInfo GetAddUnitInfo(System.Net.IPAddress address, string username, string password);
        // Read by 039's unit swappers.
        /// <summary>The kind of unit of the extension (a MiscAttributes sub type).</summary>
        byte ExtensionSubType { get; }

        // Read by 039's device editors, door commands and tiles: a device of the extension with no settings yet,
        // which takes a device's XML (XmlData); null when the extension has none of that kind to edit.
        IInput CreateEmptyInput();
        IOutput CreateEmptyOutput();
        IDeviceSpecificXMLFormatter CreateEmptyReader();
    }
}
