/*
 * Holds the main configuration file's keys as a plain dictionary. Whatever the base class reads is
 * kept and written back as it is, with changes made through the indexer merged in.
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's main configuration file (CfgFile.ini): its database files and options.</summary>
    public class CfgFileConfig : ConfigFileBase
    {
        /// <summary>
        /// Replaced by the very dictionary that Read receives, not by a copy, and the indexer then
        /// edits that dictionary.
        /// </summary>
        private IDictionary<string, string> m_values = new Dictionary<string, string>();

        public CfgFileConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/config/CfgFile.ini", Common.Enumerations.GatewayTask.LOAD_COMPLETED)
        {
        }

        public string this[string key]
        {
            get { return Value(m_values, key); }
            set { m_values[key] = value; }
        }

        protected override void Read(IDictionary<string, string> values)
        {
            m_values = values;
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            // Returns every key read plus those set since, so keys this class does not know
            // survive a write.
            return m_values;
        }
    }
}
