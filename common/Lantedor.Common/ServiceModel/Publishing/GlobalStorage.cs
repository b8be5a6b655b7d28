using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>Values the server process shares with its service domains, by key (see <see cref="KnownStorageKeys"/>).</summary>
    public class GlobalStorage
    {
        public static readonly GlobalStorage Instance = new GlobalStorage();

        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void SetValue(string key, object value)
        {
            lock (m_values)
                m_values[key] = value;
        }

        /// <summary>The value, or the type's default when the process has set none.</summary>
        public Task<T> GetValueAsync<T>(string key)
        {
            lock (m_values)
                return Task.FromResult(m_values.TryGetValue(key, out var value) ? (T)value : default(T));
        }
    }
}
