/*
 * Keeps the IO linker file as a map from numeric keys to their values. The whole file is rejected
 * when any key is not a whole number.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The IO linker's links (event number to the zone or output it drives); one that reads wrong is corrupted.</summary>
    public class IOLinkerConfig : ConfigFileBase
    {
        public IOLinkerConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/TaskConfig/IOLinker", Common.Enumerations.GatewayTask.IO_LINKER)
        {
            Links = new Dictionary<string, string>();
        }

        public event EventHandler IsCorrupted;

        public IDictionary<string, string> Links { get; private set; }

        protected override void Read(IDictionary<string, string> values)
        {
            int number;
            foreach (var key in values.Keys)
            {
                // One bad key, such as "A1" beside "12", raises IsCorrupted and leaves Links
                // empty, so a later Write writes no links. Values are not checked.
                if (!int.TryParse(key, out number))
                {
                    IsCorrupted?.Invoke(this, EventArgs.Empty);
                    Links = new Dictionary<string, string>();
                    return;
                }
            }
            // Keeps the dictionary it receives, not a copy, and Write returns that dictionary as
            // it is.
            Links = values;
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            return Links;
        }
    }
}
