/*
 * Reads and writes the owner file: the Access Manager's GUID, the server's GUID and the Access
 * Manager's name, under the keys "AccessManager", "Server" and "Name".
 */
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>Which Access Manager (and server) owns the unit: a new owner clears the unit's cache.</summary>
    public class OwnerAccessManagerConfig : ConfigFileBase
    {
        public OwnerAccessManagerConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/config/Owner")
        {
        }

        public Guid AccessManagerGuid { get; set; }

        public Guid ServerGuid { get; set; }

        public string AccessManagerName { get; set; }

        protected override void Read(IDictionary<string, string> values)
        {
            Guid guid;
            // A missing or unparsable GUID falls back to Guid.Empty instead of throwing, and the
            // same rule holds for the server's GUID.
            AccessManagerGuid = Guid.TryParse(Value(values, "AccessManager"), out guid) ? guid : Guid.Empty;
            ServerGuid = Guid.TryParse(Value(values, "Server"), out guid) ? guid : Guid.Empty;
            // The name is kept exactly as the base class's Value returns it, with no check.
            AccessManagerName = Value(values, "Name");
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            yield return Pair("AccessManager", AccessManagerGuid);
            yield return Pair("Server", ServerGuid);
            yield return Pair("Name", AccessManagerName);
        }
    }
}
