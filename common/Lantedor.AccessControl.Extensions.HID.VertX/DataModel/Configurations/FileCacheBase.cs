using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>
    /// The copies of a unit's files kept on this server, under a folder named after its MAC address:
    /// files are fetched from the unit into it and sent from it, through the unit's connection.
    /// </summary>
    public abstract class FileCacheBase
    {
        protected readonly ConfigurationManagerBase m_configManager;

        protected FileCacheBase(ConfigurationManagerBase configManager)
        {
            m_configManager = configManager;
        }

        /// <summary>A transfer's trace line.</summary>
        public event Action<string> Trace;

        /// <summary>The unit's cache folder; created on first use (LocalFilePathCreated tells it was new).</summary>
        public string LocalFilePath
        {
            get
            {
                var path = Path.Combine(m_configManager.CacheRoot, VertX.DataModel.Helpers.VertXFileLocation.ConvertMacAddressToValidPathFormat(m_configManager.MacAddress));
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                    LocalFilePathCreated = true;
                }
                return path;
            }
        }

        public bool LocalFilePathCreated { get; set; }

        /// <summary>Where the cache keeps the unit's file of that path.</summary>
        public string LocalPathOf(string remotePath)
        {
            var local = Path.Combine(LocalFilePath, remotePath.TrimStart('/', '\\').Replace('/', Path.DirectorySeparatorChar));
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(local));
            return local;
        }

        /// <summary>Fetches the unit's file into the cache; its local path, or null when the unit has none.</summary>
        public async Task<string> FetchAsync(string remotePath, CancellationToken token)
        {
            var local = LocalPathOf(remotePath);
            return await GetFileAsync(remotePath, local, token) ? local : null;
        }

        public string Fetch(string remotePath)
        {
            var local = LocalPathOf(remotePath);
            return GetFile(remotePath, local) ? local : null;
        }

        /// <summary>Sends the cached copy of the file to the unit.</summary>
        public Task<bool> StoreAsync(string remotePath, CancellationToken token)
        {
            return SendFileAsync(remotePath, LocalPathOf(remotePath), token);
        }

        public bool Store(string remotePath)
        {
            return SendFile(remotePath, LocalPathOf(remotePath));
        }

        public void Clear()
        {
            var path = LocalFilePath;
            System.IO.Directory.Delete(path, true);
            System.IO.Directory.CreateDirectory(path);
        }

        protected abstract bool GetFile(string sRemotePath, string sLocalPath);

        protected abstract Task<bool> GetFileAsync(string sRemotePath, string sLocalPath, CancellationToken token);

        protected abstract bool SendFile(string sRemotePath, string sLocalPath);

        protected abstract Task<bool> SendFileAsync(string sRemotePath, string sLocalPath, CancellationToken token);

        protected void OnTrace(string message)
        {
            Trace?.Invoke(message);
        }

        protected static string GetFileSize(string localPath)
        {
            return File.Exists(localPath) ? new FileInfo(localPath).Length + " bytes" : "missing";
        }
    }
}
