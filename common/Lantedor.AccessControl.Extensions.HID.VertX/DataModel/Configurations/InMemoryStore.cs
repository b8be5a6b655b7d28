using System.IO;
using System.Linq;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>What the extension keeps of the unit between connections (its schedules), in the unit's cache folder.</summary>
    public class InMemoryStore
    {
        private readonly ConfigurationManagerBase m_configManager;

        public InMemoryStore(ConfigurationManagerBase configManager)
        {
            m_configManager = configManager;
            Schedules = new ScheduleDescriptions[0];
        }

        public ScheduleDescriptions[] Schedules { get; set; }

        public void Save()
        {
            File.WriteAllLines(Path.Combine(m_configManager.TempFolder, "Schedules"), Schedules.Select(s => s.Id + ";" + s.Schedule + ";" + s.Intervals));
        }
    }
}
