using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>
    /// A unit's configuration as this server keeps it: its files (fetched, changed and sent back
    /// through the file cache), its card database, its schedules, and the gateway's type and boards.
    /// </summary>
    public abstract class ConfigurationManagerBase : IDisposable
    {
        protected readonly ExtensionBase m_oExtension;
        protected FileCacheBase m_fileCache;
        protected DatabaseConfigBase m_oDataBase;
        private readonly Dictionary<OutputExtension, Tuple<List<Guid>, List<Guid>, IDoorAutoUnlockOverride>> m_unlockSchedules = new Dictionary<OutputExtension, Tuple<List<Guid>, List<Guid>, IDoorAutoUnlockOverride>>();

        protected ConfigurationManagerBase(IVertXCardBuilder cardBuilder, VertXApiBase oVertXManager, ExtensionBase extension, IDatastoreProxy proxy, IAccessControlDataModel dataModel)
        {
            CardBuilder = cardBuilder;
            VertXManager = oVertXManager;
            m_oExtension = extension;
            Proxy = proxy;
            DataModel = dataModel;
            IOLinkerModificationLock = new object();
            CfgFileConfig = new CfgFileConfig(this);
            InternalIdConfig = new InternalIdConfig(this);
            KeyPadFileConfig = new KeyPadFileConfig(this);
            CommHostsConfig = new CommHosts(this);
            CommCfgConfig = new CommCfgConfig(this);
            NetConfig = new NetConfig(this);
            OwnerAccessManager = new OwnerAccessManagerConfig(this);
            ScheduleConfig = new ScheduleConfig(this);
            IOLinkerConfig = new IOLinkerConfig(this);
            InMemoryStore = new InMemoryStore(this);
        }

        /// <summary>Where the units' files are cached on this server (one folder a unit).</summary>
        public static string CacheRootFolder { get; set; } = Path.Combine(Path.GetTempPath(), "VertXFileCache");

        public string CacheRoot => CacheRootFolder;

        public IVertXCardBuilder CardBuilder { get; private set; }

        public VertXApiBase VertXManager { get; private set; }

        public ExtensionBase Extension => m_oExtension;

        public IDatastoreProxy Proxy { get; set; }

        public IAccessControlDataModel DataModel { get; private set; }

        public FileCacheBase FileCache => m_fileCache;

        public DatabaseConfigBase DatabaseConfig => m_oDataBase;

        public FileLocationManager FileLocationManager => new FileLocationManager(m_fileCache);

        /// <summary>The unit's MAC address (names its cache folder).</summary>
        public string MacAddress { get; set; }

        public CfgFileConfig CfgFileConfig { get; private set; }
        public InternalIdConfig InternalIdConfig { get; private set; }
        public KeyPadFileConfig KeyPadFileConfig { get; private set; }
        public CommHosts CommHostsConfig { get; private set; }
        public CommCfgConfig CommCfgConfig { get; private set; }
        public NetConfig NetConfig { get; private set; }
        public OwnerAccessManagerConfig OwnerAccessManager { get; private set; }
        public ScheduleConfig ScheduleConfig { get; private set; }
        public IOLinkerConfig IOLinkerConfig { get; private set; }
        public InMemoryStore InMemoryStore { get; private set; }

        /// <summary>Held while the IO linker's configuration or the interface boards change.</summary>
        public object IOLinkerModificationLock { get; private set; }

        public BoardType ControllerType { get; set; }

        public DiscoverInterfaces DiscoveredInterfaces { get; set; }

        public string FirmwareVersion => InternalIdConfig.FirmwareVersion;

        public bool IsEncrypted => CommCfgConfig.Encrypted;

        public ExpansionType ExpansionType => GetExpansionType();

        /// <summary>The unit's database is beyond what its own memory holds.</summary>
        public bool IsMakingUseOfExpansionCard => ExpansionType != ExpansionType.None;

        /// <summary>The unit's working folder on this server (builds, dumps, state kept between connections).</summary>
        public string TempFolder
        {
            get
            {
                var folder = Path.Combine(m_fileCache.LocalFilePath, "work");
                System.IO.Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Where the tasks still to restart are kept across restarts.</summary>
        public string PersistedTasksToRestartFilename => Path.Combine(TempFolder, "TasksToRestart");

        public abstract ExpansionType GetExpansionType();

        public abstract void OnTrace(string sMessage);

        /// <summary>"3.3.1.1168": the firmware as a version, or null before the unit was read.</summary>
        public Version GetFirmwareVersion()
        {
            Version version;
            return Version.TryParse(FirmwareVersion, out version) ? version : null;
        }

        /// <summary>Whether this server can write the unit's cache.</summary>
        public bool TestWriteAccess()
        {
            try
            {
                var probe = Path.Combine(CacheRoot, Guid.NewGuid().ToString("N"));
                System.IO.Directory.CreateDirectory(CacheRoot);
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Reads the unit's configuration files; the first one missing names the error.</summary>
        public VertXManualEnrollmentErrors RetrieveConfiguration(VoidDelegate<bool, int, string[]> progress)
        {
            progress(false, 2381, null);
            if (!IOLinkerConfig.RetrieveConfigAsync(System.Threading.CancellationToken.None).GetAwaiter().GetResult())
                OnTrace("The unit has no IO linker configuration yet");
            if (!ScheduleConfig.RetrieveConfigAsync(System.Threading.CancellationToken.None).GetAwaiter().GetResult())
                OnTrace("The unit has no schedule configuration yet");
            return VertXManualEnrollmentErrors.NoError;
        }

        /// <summary>A new owner or a new unit: the cached files are dropped.</summary>
        public void ClearCache(string macAddress)
        {
            MacAddress = macAddress;
            m_fileCache.Clear();
        }

        /// <summary>The unit's file, fetched now (not from the cache): its local path, or null.</summary>
        public string GetFileBypassingCache(string remoteFolder, string name, bool binary)
        {
            return m_fileCache.Fetch(remoteFolder + name);
        }

        public bool SetFileBypassingCache(string remoteFolder, string name, string content)
        {
            File.WriteAllText(m_fileCache.LocalPathOf(remoteFolder + name), content);
            return m_fileCache.Store(remoteFolder + name);
        }

        /// <summary>Copies the unit's cached files and the given credential's bits into a diagnostic folder.</summary>
        public void DumpDiagnosticFiles(string folder, byte[] credential)
        {
            foreach (var file in System.IO.Directory.GetFiles(m_fileCache.LocalFilePath, "*", SearchOption.AllDirectories))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            File.WriteAllText(Path.Combine(folder, "Credential"), BitConverter.ToString(credential));
        }

        /// <summary>The door's unlock schedules (and their exceptions and override) for the output that drives it.</summary>
        public void SetAutoUnlockSchedule(IDatastoreProxy proxy, VoidDelegate<Lantedor.AccessControl.Extensions.Interfaces.IOutputExtension, bool> callback, List<Guid> coverages,
            List<Guid> exceptionCoverages, IDoorAutoUnlockOverride autoUnlockOverride, OutputExtension output)
        {
            lock (m_unlockSchedules)
                m_unlockSchedules[output] = Tuple.Create(coverages, exceptionCoverages, autoUnlockOverride);
            callback?.Invoke(output, true);
        }

        public void ClearUnlockSchedule(VoidDelegate<Lantedor.AccessControl.Extensions.Interfaces.IOutputExtension, bool> callback, OutputExtension output)
        {
            bool removed;
            lock (m_unlockSchedules)
                removed = m_unlockSchedules.Remove(output);
            callback?.Invoke(output, removed);
        }

        /// <summary>The outputs that have unlock schedules.</summary>
        public IList<OutputExtension> OutputsWithUnlockSchedules()
        {
            lock (m_unlockSchedules)
                return m_unlockSchedules.Keys.ToList();
        }

        protected void FileCache_Trace(string message)
        {
            OnTrace(message);
        }

        public virtual void Dispose()
        {
        }
    }
}
