/*
 * Maps the communication settings file to one flag, Encrypted, which is read from and written as
 * the value 1 or 0.
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's communication settings (CommCfg).</summary>
    public class CommCfgConfig : ConfigFileBase
    {
        public CommCfgConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/TaskConfig/CommCfg", Common.Enumerations.GatewayTask.TCP_SOCKET_MONITOR)
        {
        }

        public bool Encrypted { get; set; }

        protected override void Read(IDictionary<string, string> values)
        {
            // Only the exact text "1" means encrypted. A missing key or any other text reads as
            // false.
            Encrypted = Value(values, "Encrypted") == "1";
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            yield return Pair("Encrypted", Encrypted ? 1 : 0);
        }
    }
}
