using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>
    /// One configuration file of a unit ("key=value" lines): fetched from the unit through the cache,
    /// read into its values, written back from them. A file the unit lacks reads as false.
    /// </summary>
    public abstract class ConfigFileBase
    {
        protected readonly ConfigurationManagerBase m_configManager;

        protected ConfigFileBase(ConfigurationManagerBase configManager, string filename, params GatewayTask[] tasksToRestart)
        {
            m_configManager = configManager;
            Filename = filename;
            TasksToRestart = tasksToRestart;
        }

        /// <summary>The file's path on the unit.</summary>
        public string Filename { get; private set; }

        /// <summary>The unit's tasks that read the file, restarted when it changes.</summary>
        public GatewayTask[] TasksToRestart { get; private set; }

        public async Task<bool> RetrieveConfigAsync(CancellationToken token)
        {
            var local = await m_configManager.FileCache.FetchAsync(Filename, token);
            if (local == null)
                return false;
            Read(File.ReadAllLines(local).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(new[] { '=' }, 2))
                .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.Last().Length > 1 ? g.Last()[1].Trim() : string.Empty));
            return true;
        }

        public Task<bool> SaveConfigAsync(CancellationToken token)
        {
            File.WriteAllLines(m_configManager.FileCache.LocalPathOf(Filename), Write().Select(p => p.Key + "=" + p.Value));
            return m_configManager.FileCache.StoreAsync(Filename, token);
        }

        /// <summary>Saves the file and adds the tasks that read it to those to restart.</summary>
        public async Task<bool> SaveConfigAsync(ISet<GatewayTask> tasksToRestart, CancellationToken token)
        {
            var saved = await SaveConfigAsync(token);
            if (saved)
            {
                foreach (var task in TasksToRestart)
                    tasksToRestart.Add(task);
            }
            return saved;
        }

        protected abstract void Read(IDictionary<string, string> values);

        protected abstract IEnumerable<KeyValuePair<string, string>> Write();

        protected static string Value(IDictionary<string, string> values, string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        protected static KeyValuePair<string, string> Pair(string key, object value)
        {
            return new KeyValuePair<string, string>(key, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
