using System.Collections.Generic;
using System.Linq;

using Lantedor.Reflection;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Static class used to manage the Archiver agent plugin.
    /// </summary>
    public static class ArchiverAgentPluginLoader
    {
        //Loaded plugins
        private static List<IArchiverAgentPlugin> m_plugins;

        /// <summary>
        /// Initialize and loads the plugins.
        /// </summary>
        /// <param name="config">The archiver config object.</param>
        public static void LoadPlugins(OmnicastArchiverConfig config)
        {
            // Plugin types are listed from the Archiver.Plugins.xml list; an empty list leaves no
            // plugins loaded.
            List<System.Type> enumProvider = new PluginsProvider().EnumeratePlugins<IArchiverAgentPlugin>(@"Archiver.Plugins.xml");

            // A fresh list replaces any plugins from an earlier load; the old instances are not
            // disposed here.
            m_plugins = new List<IArchiverAgentPlugin>();

            //Create the plugin instances.
            foreach (var pluginType in enumProvider)
            {
                // Every plugin instance is created before any is initialized, so one plugin's
                // initialization runs after all the others exist.
                m_plugins.Add(PluginsProvider.CreatePlugin<IArchiverAgentPlugin>(pluginType));
            }

            //Force initialization
            foreach (var plugin in m_plugins)
            {
                plugin.Initialize(config);
            }
        }

        /// <summary>
        /// Updates the plugins config dictionary.
        /// </summary>
        /// <param name="config">The Archiver Config object.</param>
        public static void UpdatePluginsConfig(OmnicastArchiverConfig config)
        {
            //Update config of all the plugins
            foreach (var plugin in m_plugins)
            {
                // Requires LoadPlugins to have run first; before that the list is null.
                plugin.UpdateConfig(config);
            }
        }

        /// <summary>
        /// Dispose all the plugins.
        /// </summary>
        public static void DisposePlugins()
        {
            // Only plugins that implement IDisposable are released; the others are skipped. The
            // list is kept, so later calls still reach the disposed instances.
            foreach (var plugin in m_plugins.OfType<System.IDisposable>())
            {
                plugin.Dispose();
            }
        }
    }
}
