/*
 * Maps each database file to its path on the unit, taken from a fixed table, and to the local path
 * the cache gives for that remote path.
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>Where each database file of the unit stands, on the unit and in its cache.</summary>
    public class FileLocationManager
    {
        /// <summary>
        /// Holds every file the indexer can resolve. Asking for any other ConfigurationFile value
        /// throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ConfigurationFile, string> s_remotePaths = new Dictionary<ConfigurationFile, string>
        {
            { ConfigurationFile.IdentificationDatabase, "/mnt/data/config/IdentDB" },
            { ConfigurationFile.AccessDatabase, "/mnt/data/config/AccessDB" },
            { ConfigurationFile.FormatFile, "/mnt/data/config/Formats" },
            { ConfigurationFile.CardSetFile, "/mnt/data/config/CardSets" },
            { ConfigurationFile.DumpIdentificationDatabase, "/mnt/data/dump/IdentDB" },
            { ConfigurationFile.DumpAccessDatabase, "/mnt/data/dump/AccessDB" },
        };

        private readonly FileCacheBase m_cache;

        public FileLocationManager(FileCacheBase cache)
        {
            m_cache = cache;
        }

        /// <summary>
        /// Builds a new FileLocation on each call and asks the cache every time, so nothing is kept
        /// between calls.
        /// </summary>
        public FileLocation this[ConfigurationFile file] => new FileLocation(s_remotePaths[file], m_cache.LocalPathOf(s_remotePaths[file]));
    }
}
