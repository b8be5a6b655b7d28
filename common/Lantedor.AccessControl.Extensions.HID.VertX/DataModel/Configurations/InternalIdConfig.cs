/*
 * Reads and writes the unit's identity file without giving a gateway task to the base. It holds
 * only the model and the firmware version, under the keys "Model" and "Firmware".
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's identity file: model, firmware and MAC address.</summary>
    public class InternalIdConfig : ConfigFileBase
    {
        public InternalIdConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/config/InternalId")
        {
        }

        public string Model { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// False until both values are non-empty, so a missing or unread file counts as invalid.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(FirmwareVersion) && !string.IsNullOrEmpty(Model);

        protected override void Read(IDictionary<string, string> values)
        {
            Model = Value(values, "Model");
            FirmwareVersion = Value(values, "Firmware");
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            yield return Pair("Model", Model);
            yield return Pair("Firmware", FirmwareVersion);
        }
    }
}
