// Written from its callers in 037 (the Access Manager role reads its configuration sections through it).
using System;
using System.Diagnostics;
using Lantedor.Configuration;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    /// <summary>
    /// A configuration section of the running process, read once and read again when its group
    /// tells of a new configuration. The group is the process's own configuration: the process's
    /// name without the product prefix ("LantedorAccessManager" reads "AccessManager").
    /// </summary>
    public sealed class CachedConfig<T> where T : new()
    {
        public static readonly CachedConfig<T> Instance = new CachedConfig<T>(ProcessGroupName());

        private readonly string m_groupName;
        private readonly object m_lock = new object();
        private T m_value;
        private bool m_read;

        private CachedConfig(string groupName)
        {
            m_groupName = groupName;
            GlobalConfigurationManager.Instance.GetConfiguration(groupName).Changed += (s, e) =>
            {
                lock (m_lock)
                {
                    m_read = false;
                }
            };
        }

        /// <summary>The section as last read.</summary>
        public T Value
        {
            get
            {
                lock (m_lock)
                {
                    if (!m_read)
                    {
                        m_value = GlobalConfigurationManager.GetConfigurationSection<T>(m_groupName);
                        m_read = true;
                    }
                    return m_value;
                }
            }
        }

        private static string ProcessGroupName()
        {
            var name = Process.GetCurrentProcess().ProcessName;
            return name.StartsWith("Lantedor", StringComparison.Ordinal) && name.Length > "Lantedor".Length
                ? name.Substring("Lantedor".Length)
                : name;
        }
    }
}
