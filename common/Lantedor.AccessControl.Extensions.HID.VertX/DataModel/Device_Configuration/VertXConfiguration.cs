/*
 * Exposes the unit settings as one shared instance loaded from the "AccessManager" configuration
 * group. Each property takes its declared default when the group leaves it out. Two helpers turn
 * string settings into decisions. One tests the current local time against a daily window, and the
 * other tests a unit against the list of units whose network settings stay as they are.
 */
using System;
using System.Linq;
using Lantedor.Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations.Interfaces;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>The Access Manager's settings for the VertX units it drives (group "AccessManager").</summary>
    [ConfigurationClass(DefaultName = "VertXConfiguration")]
    public class VertXConfiguration
    {
        /// <summary>
        /// Loaded on the first read of Config and kept for the life of the process. Lazy's default
        /// mode lets only one thread run the load.
        /// </summary>
        private static readonly Lazy<VertXConfiguration> s_config = new Lazy<VertXConfiguration>(() => GlobalConfigurationManager.GetConfigurationSection<VertXConfiguration>("AccessManager"));

        public static VertXConfiguration Config => s_config.Value;

        /// <summary>The controllers' command port.</summary>
        [ConfigurationProperty(DefaultValue = 4050)]
        public int TelnetPort { get; set; }

        /// <summary>
        /// The string is a TimeSpan in hours, minutes and seconds: two seconds here, and ten for
        /// DiscoveryDelay.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "00:00:02")]
        public TimeSpan UploadCurrentMessagesOfflineLogSleep { get; set; }

        /// <summary>How long a synchronization waits for the offline log of the connection (ms).</summary>
        [ConfigurationProperty(DefaultValue = 60000)]
        public int OfflineLogProcessingTimeout { get; set; }

        [ConfigurationProperty(DefaultValue = false)]
        public bool FetchVarLogMessagesOnConnect { get; set; }

        /// <summary>Units whose address starts with SimulatedHidIpPrefix are simulated ones.</summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool EnableSimulator { get; set; }

        [ConfigurationProperty(DefaultValue = "")]
        public string SimulatedHidIpPrefix { get; set; }

        [ConfigurationProperty(DefaultValue = true)]
        public bool UsePreIndexAndReloadDbCommands { get; set; }

        [ConfigurationProperty(DefaultValue = 1)]
        public int BuildDumpCardsLogLevel { get; set; }

        [ConfigurationProperty(DefaultValue = true)]
        public bool UseVertxApiToRestartTasks { get; set; }

        [ConfigurationProperty(DefaultValue = "00:00:10")]
        public TimeSpan DiscoveryDelay { get; set; }

        [ConfigurationProperty(DefaultValue = 3)]
        public int MaximumInterfaceDiscoveryAttempts { get; set; }

        [ConfigurationProperty(DefaultValue = HiOOperationMode.NoChange)]
        public HiOOperationMode EdgeEvoOperationMode { get; set; }

        /// <summary>"HH:mm-HH:mm": the IO linker is not restarted in that daily window (local time).</summary>
        [ConfigurationProperty(DefaultValue = "")]
        public string IOLinkerRestartBlackout { get; set; }

        /// <summary>Comma-separated MAC addresses whose network settings the platform leaves alone; "*" for all.</summary>
        [ConfigurationProperty(DefaultValue = "")]
        public string UnitsWithFixedNetworkInfo { get; set; }

        public bool IsIOLinkerRestartBlackoutInCoverage(string shortMac)
        {
            // Text without exactly one "-", or with a part that is not a TimeSpan, means no
            // window. The empty default is such text.
            var window = (IOLinkerRestartBlackout ?? string.Empty).Split('-');
            TimeSpan from, to;
            if (window.Length != 2 || !TimeSpan.TryParse(window[0], out from) || !TimeSpan.TryParse(window[1], out to))
                return false;
            var now = DateTime.Now.TimeOfDay;
            // A window that crosses midnight, such as "22:00-06:00", covers 23:00 and 05:00 but
            // not 07:00. The end is exclusive, so a window with equal ends covers nothing.
            return from <= to ? now >= from && now < to : now >= from || now < to;
        }

        public bool CanUpdateUnitNetworkInfo(string shortMac)
        {
            // Entries are split on commas and trimmed, and empty ones are dropped. "*" matches
            // every unit, and other entries match the MAC ignoring case.
            var fixedUnits = (UnitsWithFixedNetworkInfo ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim());
            return !fixedUnits.Any(m => m == "*" || string.Equals(m, shortMac, StringComparison.OrdinalIgnoreCase));
        }
    }
}
