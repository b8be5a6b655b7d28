/*
 * Holds the keypad PIN timeout in seconds, read from and written under the key "PinTimeout".
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's keypad settings (PIN timeout); the unit may lack it, and the default is then pushed.</summary>
    public class KeyPadFileConfig : ConfigFileBase
    {
        public KeyPadFileConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/TaskConfig/KeyPadFile", Common.Enumerations.GatewayTask.IO_LINKER)
        {
            // Set before any read, so a unit that lacks the file keeps ten seconds, and that value
            // is what Write sends.
            PinTimeoutSeconds = 10;
        }

        public int PinTimeoutSeconds { get; set; }

        protected override void Read(IDictionary<string, string> values)
        {
            int timeout;
            // A missing or non-numeric value falls back to 10. Any integer that parses, zero or
            // negative included, is kept as it is.
            PinTimeoutSeconds = int.TryParse(Value(values, "PinTimeout"), out timeout) ? timeout : 10;
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            yield return Pair("PinTimeout", PinTimeoutSeconds);
        }
    }
}
