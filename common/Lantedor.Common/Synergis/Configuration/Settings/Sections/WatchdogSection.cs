// Written from its callers in 051: the process watchdog's settings section ("LantedorWatchdog").
namespace Lantedor.Synergis.Configuration.Settings.Sections
{
    public class WatchdogSection
    {
        /// <summary>Whether a thread found unresponsive ends the process (else it is only logged).</summary>
        public bool ResponsivenessWatcherEnabled { get; set; } = true;
    }
}
