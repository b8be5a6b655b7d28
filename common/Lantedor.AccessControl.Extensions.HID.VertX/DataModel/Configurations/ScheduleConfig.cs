/*
 * Holds one flag of the schedule file, Lockdown, stored as 1 or 0.
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's schedule settings, lockdown among them.</summary>
    public class ScheduleConfig : ConfigFileBase
    {
        public ScheduleConfig(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/TaskConfig/Schedules", Common.Enumerations.GatewayTask.IO_LINKER)
        {
        }

        /// <summary>All doors locked, whatever their schedules say.</summary>
        public bool Lockdown { get; set; }

        protected override void Read(IDictionary<string, string> values)
        {
            // Only the exact text "1" turns lockdown on. A missing key or any other text reads as
            // off.
            Lockdown = Value(values, "Lockdown") == "1";
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            // Written as 1 or 0, the same form Read accepts, so the flag round-trips.
            yield return Pair("Lockdown", Lockdown ? 1 : 0);
        }
    }
}
