/*
 * Keeps the VertX extensions registered in this process behind a single lock, and collects a fixed
 * set of unit files for diagnosis. Register and Unregister change the shared list under the lock.
 * Extensions hands out a copy, so callers can enumerate it while other threads register or
 * unregister. GetVertXConfigAndLogFiles works apart from the registry: it pulls each file through
 * the given client into a new folder and reports the folder together with the downloads that
 * failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;

namespace Lantedor.Sentinel.DeviceExtension.VertX.Workflow
{
    /// <summary>The VertX extensions connected in this process, and the files collected from their units.</summary>
    public sealed class ExtensionManager
    {
        /// <summary>
        /// The private constructor makes this the only instance.
        /// </summary>
        public static readonly ExtensionManager Instance = new ExtensionManager();

        /// <summary>The unit files collected for diagnosis: its log and its configuration.</summary>
        private static readonly string[] s_collectedFiles = { "/var/log/messages", "/mnt/flash/config/CfgFile.ini", "/mnt/flash/TaskConfig/CommHosts", "/mnt/flash/TaskConfig/CommCfg" };

        private readonly List<ExtensionBase> m_extensions = new List<ExtensionBase>();

        private ExtensionManager()
        {
        }

        public IList<ExtensionBase> Extensions
        {
            // The copy is taken under the lock, so adding to or removing from the returned list
            // leaves the registry unchanged.
            get { lock (m_extensions) return m_extensions.ToList(); }
        }

        public void RegisterExtension(ExtensionBase extension)
        {
            lock (m_extensions)
            {
                // A second registration of the same extension is ignored, so a single Unregister
                // always removes it.
                if (!m_extensions.Contains(extension))
                    m_extensions.Add(extension);
            }
        }

        public void UnregisterExtension(ExtensionBase extension)
        {
            // Removing an extension that was never registered does nothing.
            lock (m_extensions)
                m_extensions.Remove(extension);
        }

        /// <summary>Downloads the unit's log and configuration into a folder of their own: the folder, and the files that failed.</summary>
        public async Task<Tuple<string, string>> GetVertXConfigAndLogFiles(string macAddress, IPAddress address, string username, string password, ICommunicationClient client, CancellationToken token)
        {
            // The folder is named after the MAC and the UTC time to the second, so two collections
            // for one unit in the same second share a folder.
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Diagnostic", VertXFileLocation.ConvertMacAddressToValidPathFormat(macAddress) + "_" + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss"));
            System.IO.Directory.CreateDirectory(folder);
            var errors = new List<string>();
            foreach (var file in s_collectedFiles)
            {
                try
                {
                    await client.DownloadFileAsync(file, Path.Combine(folder, Path.GetFileName(file)), token);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    errors.Add(file + ": " + ex.Message);
                }
            }
            // The second item is empty when every file downloaded.
            return Tuple.Create(folder, string.Join("; ", errors));
        }
    }
}
