/*
 * Keeps a settings file on disk, named after the file name with a .gconfig extension, in step with
 * a copy held in the role entity in the datastore. The role's XML has a configuration node whose
 * attributes give a file-cache id and a version date; the cached entry is an XML wrapper around
 * the file text and its timestamp. Synchronize checks which side exists or is newer and copies in
 * that direction. A FileSystemWatcher pushes later disk edits upward. Each copy runs as a work
 * item on the proxy entity updater, queued under one shared lock. Restore, DumpList and GetGconfig
 * read or reinstate archived cache entries.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Configuration;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.FileChache;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;

namespace Lantedor.AccessControl.AccessManager.Config.Backup
{
    /// <summary>
    /// Implements a process that watches for changes to AcaasConfigFile (.gconfig) and updates the DB entry. 
    /// It also watches for changes in DB and downloads a new config file to the disk
    /// </summary>
    public class ConfigBackupManager
    {
        private const string CONFIGURATION_SUFFIX = "Configuration";
        /// <summary>
        /// Set from the constructor's prefix, so the node name becomes prefix followed by
        /// "Configuration"; an empty prefix gives plain "Configuration".
        /// </summary>
        private readonly string CONFIGURATION_PREFIX = "";
        private readonly IDatastoreProxy m_proxy;
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor's folder argument
        /// always replaces this value.
        /// </summary>
        private readonly string _configurationFolder = GlobalConfigurationManager.Instance.ConfigurationFolderOverride;
        private readonly string _settingsFileName = "AccessManager";
        private readonly ILogger _logger;
        private readonly IProxyEntityUpdaterService m_proxyEntityUpdater;
        
        private string ConfigurationNodeName => CONFIGURATION_PREFIX + CONFIGURATION_SUFFIX;

        public IProxyEntityUpdaterService ProxyEntityUpdater => m_proxyEntityUpdater;

        /// <summary>
        /// Computed once in the constructor, so the path stays fixed for the life of the instance.
        /// </summary>
        private readonly string _configFilePath;
        /// <summary>
        /// Stays null until MonitorConfigFileChanges succeeds, which is why every use checks for
        /// null first.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher; // filesystem watcher
        /// <summary>
        /// Shared by FromDiskToDirectory, FromDirectoryToDisk and Restore, so only one of them
        /// queues its work item at a time.
        /// </summary>
        private readonly object _updateSyncObject = new object();
        private readonly Guid m_roleGuid;

        public ConfigBackupManager(IDatastoreProxy proxy, IProxyEntityUpdaterService proxyEntityUpdater, Guid roleGuid,
            string prefix, string folder, string fileName)
        {
            m_proxyEntityUpdater = proxyEntityUpdater;
            m_proxy = proxy;
            m_roleGuid = roleGuid;
            _logger = GlobalLogManager.CreateInstanceLogger(this);
            _configurationFolder = folder;
            _settingsFileName = fileName;
            // Must follow the folder and file name assignments; run earlier, the property would
            // combine the initializer values instead of the arguments.
            _configFilePath = ConfigFilePath;
            CONFIGURATION_PREFIX = prefix;
        }

        /// <summary>
        /// Initializes the file watcher component that observes gconfig files
        /// </summary>
        public void MonitorConfigFileChanges()
        {
            // If the watcher cannot be built, for example because the folder does not exist, the
            // error is only logged. The field then stays null and disk edits are not pushed.
            try
            {
                SetupFileChangeHandler();
            }
            catch (Exception e)
            {
                _logger.TraceError($"{_settingsFileName}: {e}");
            }
        }

        /// <summary>
        /// Perform synchronization between disk and DirectoryEntity.
        /// </summary>
        public void SynchronizeConfiguration()
        {
            // Errors from Synchronize, including those GetBoRoleConfigInfo logs and rethrows, end
            // here as a log entry and never reach the caller.
            try
            {
                Synchronize();
            }
            catch (Exception e)
            {
                _logger.TraceError($"{_settingsFileName}: {e}");
            }
        }

        private void SetupFileChangeHandler()
        {
            var filter = $"{_settingsFileName}.gconfig";
            // The filter matches only this instance's own .gconfig file in the folder.
            _fileSystemWatcher = new FileSystemWatcher(_configurationFolder, filter);
            _fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            _fileSystemWatcher.EnableRaisingEvents = true;
            // Each Changed event queues its own upload; the event arguments are ignored because
            // the path is fixed.
            _fileSystemWatcher.Changed += (sender, e) => FromDiskToDirectory();
        }

        private void Synchronize()
        {
            if (_fileSystemWatcher != null)
            {
                // Watcher events are paused while the direction is chosen and work is queued. The
                // finally block turns them back on even if reading throws.
                _fileSystemWatcher.EnableRaisingEvents = false;
            }
            try
            {
                _logger.TraceDebug($"{_settingsFileName}: Synchronizing configuration");
                var fileInfo = GetConfigFileInfo();
                var setConfigInfo = GetBoRoleConfigInfo();

                _logger.TraceDebug($"{_settingsFileName}: Processing...");

                // nothing to do, we wil get notified when all will be ready
                if (fileInfo == null && setConfigInfo == null)
                {
                    _logger.TraceDebug($"{_settingsFileName}: gconfig does not exist on disk and is missing from directory");
                }
                // setConfig exists, file does not - restore file
                else if (setConfigInfo != null && fileInfo == null)
                {
                    // Nothing is stored in the datastore but a file exists there, so the stored
                    // copy is written back to disk.
                    FromDirectoryToDisk();
                }
                // file exists, setConfig does not - typical first time export,  backup file
                else if (setConfigInfo == null && fileInfo != null)
                {
                    FromDiskToDirectory();
                }
                // both exist, compare date to and update
                else if (fileInfo.LastModificationTime > setConfigInfo.LastModificationTime)
                {
                    // When both sides exist, the newer one wins. A file written at 10:05 against a
                    // stored 10:00 is uploaded, and the reverse case downloads. Equal times match
                    // neither branch, so nothing is done.
                    FromDiskToDirectory();
                }
                else if (fileInfo.LastModificationTime < setConfigInfo.LastModificationTime)
                {
                    FromDirectoryToDisk();
                }
            }
            finally
            {
                if (_fileSystemWatcher != null)
                {
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }
            }
            // Reached only when nothing threw; otherwise the exception goes on to
            // SynchronizeConfiguration.
            _logger.TraceDebug($"{_settingsFileName}: configuration synchronization is done");
        }

        /// <summary>
        /// fetches the config date info from BoRole, if existing
        /// </summary>
        private ConfigFileInfo GetBoRoleConfigInfo()
        {
            // Stays null when the node is missing or the file id is not a Guid, and callers treat
            // null as nothing stored in the directory; read failures are logged and rethrown.
            ConfigFileInfo info = null;
            try
            {
                var doc = XmlConfigurationNode();
                if (doc != null)
                {
                    _logger.TraceDebug($"{_settingsFileName}: Configuration exists in BoRole");
                    // The node's version date is used only for the assertion cross-check below.
                    var versionDateVal = Helper.Attr(doc, Helper.ATTR_VERSION_DATE);
                    // A file id that is not a Guid counts as nothing stored. Synchronize then
                    // treats the disk file, if any, as the only copy and uploads it.
                    if (!Guid.TryParse(Helper.Attr(doc, Helper.ATTR_FILE_ID).Value, out var cacheGuid))
                    {
                        return null;
                    }

                    // The Undefined category matches the one SetFile uses when uploading.
                    var fCacheInfo = m_proxy.FileCacheManager.GetFile(m_roleGuid, cacheGuid,
                        FileCacheCategories.Undefined);

                    // The cached entry is an XML wrapper holding the settings text and its
                    // timestamp, decoded as UTF-8 so non-ASCII characters survive the round trip.
                    var xmlFile = XElement.Parse(Encoding.UTF8.GetString(fCacheInfo.FileContents));
                    Guard.NotNull(xmlFile, "file node");
                    Guard.NotNull(xmlFile.Element(Helper.FILE_CONTENTS), "contents node of file node");
                    Guard.NotNull(xmlFile.Element(Helper.LAST_MODIFICATION_DATETIME), "lastmodificationtime node of file node");

                    var configContents = Helper.Node(xmlFile, Helper.FILE_CONTENTS).Value;
                    // A bad date comes back as DateTime.MinValue, so the stored copy then looks
                    // older than any file on disk.
                    var lastModification = ParseDateTime(Helper.Node(xmlFile, Helper.LAST_MODIFICATION_DATETIME).Value);

                    info = new ConfigFileInfo(configContents, lastModification, cacheGuid);
                    // The timestamp inside the cached wrapper and the node's version date should
                    // agree; the assertion only reports a mismatch.
                    _logger.Assert(info.LastModificationTime == ParseDateTime(versionDateVal.Value),
                        $"{_settingsFileName}: DateTime missmatch in BoRole Config {Helper.Node(xmlFile, Helper.LAST_MODIFICATION_DATETIME).Value} != {versionDateVal.Value}");
                }
            }
            catch (Exception e)
            {
                _logger.TraceError(e, $"{_settingsFileName}: Error getting configuration form DB");
                // The error is logged here and rethrown, so the caller's catch decides what
                // happens next.
                throw;
            }

            return info;
        }

        /// <summary>
        /// Parses with the exact Helper.FMT pattern and the invariant culture. On failure it logs
        /// and returns DateTime.MinValue instead of throwing.
        /// </summary>
        private DateTime ParseDateTime(string strDate)
        {
            DateTime dateTime = DateTime.MinValue;
            try
            {
                dateTime = DateTime.ParseExact(strDate, Helper.FMT, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                _logger.TraceError(e, $"{_settingsFileName}: Failed to parse date-time string");
            }

            return dateTime;
        }

        /// <summary>
        /// Gets file name and last modification time stored in the file on the disk
        /// </summary>
        private ConfigFileInfo GetConfigFileInfo()
        {
            ConfigFileInfo info = null;
            // Missing file gives null, which Synchronize reads as no copy on disk.
            if (File.Exists(_configFilePath))
            {
                _logger.TraceDebug($"{_settingsFileName}: Config file exists");
                info = ReadFileContents();
            }
            return info;
        }

        /// <summary>
        /// Reads config file content, and gets last modification time of the file
        /// </summary>
        private ConfigFileInfo ReadFileContents()
        {
            ConfigFileInfo info = null;
            if (File.Exists(_configFilePath))
            {
                string content;
                DateTime lastModificationTime;

                // FileShare.ReadWrite lets the read go ahead while another process still has the
                // file open for writing.
                using (var fs = new FileStream(_configFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var reader = new StreamReader(fs))
                    {
                       content = reader.ReadToEnd();
                    }
                    // The disk side has no cache id, hence Guid.Empty in the result below. Its
                    // time is the file's local last-write time.
                    lastModificationTime = File.GetLastWriteTime(_configFilePath);
                }

                info = new ConfigFileInfo(content, lastModificationTime, Guid.Empty);
            }
            return info;
        }

        private string ConfigFilePath => Path.Combine(_configurationFolder, $"{_settingsFileName}.gconfig");

        private void FromDiskToDirectory()
        {
            _logger.TraceDebug($"{_settingsFileName}: FromDiskToDirectory");

            // The lock and the watcher pause only cover queueing the work item.
            lock (_updateSyncObject)
            {
                if (_fileSystemWatcher != null)
                {
                    _fileSystemWatcher.EnableRaisingEvents = false;
                }

                // The catch is inside the work item, so upload errors are logged there and never
                // reach the event handler or Synchronize.
                ProxyEntityUpdater.QueueWorkItem("StoreRoleConfiguration", cancellation =>
                {
                    try
                    {

                        var entity = m_proxy.EntityManager.GetEntity<IBORole>(m_roleGuid);
                        Guard.NotNull(entity, "role");
                        XmlRole role = XmlRole.Deserialize(entity.XmlInfo);

                        var xmlDoc = XDocument.Parse(role.XmlInfo);
                        var accRole = xmlDoc.Element(Helper.ACCESS_MANAGER);
                        Guard.NotNull(accRole, "Role - XmlAccessManager");
                        var configNode = Helper.Node(accRole, ConfigurationNodeName);
                        // Passes the currently stored entry, read fresh from the entity, before
                        // this method replaces the entity's XmlInfo.
                        Helper.UpdateVersionInfoList(configNode, m_proxy.FileCacheManager, m_roleGuid, GetBoRoleConfigInfo());

                        // A new id for each upload, so the previous cache entry keeps its own id.
                        var cacheGuid = Guid.NewGuid();
                        // If the file vanished, info is null and the resulting exception is caught
                        // and logged below.
                        var info = ReadFileContents();

                        Helper.Attr(configNode, Helper.ATTR_FILE_ID).Value = cacheGuid.ToString();
                        m_proxy.FileCacheManager.SetFile(
                            m_roleGuid,
                            cacheGuid,
                            info.ContentBytes,
                            FileCacheCategories.Undefined
                        );
                        // Stored in Helper.FMT, the same pattern ParseDateTime expects when
                        // reading back.
                        Helper.Attr(configNode, Helper.ATTR_VERSION_DATE).Value =
                            info.LastModificationTime.ToString(Helper.FMT);

                        // Changes go inward to outward: the inner XML into the role, the
                        // serialized role into the entity, and then SafeUpdateDS persists it.
                        role.XmlInfo = xmlDoc.ToString();
                        entity.XmlInfo = role.Serialize();
                        var ret = m_proxy.EntityManager.SafeUpdateDS();

                        AccessManagerRole.Instance.MainProxyWatch.KeepAlive();
                        _logger.TraceDebug($"{_settingsFileName}: Update RoleConfiguration SafeUpdateDS result: {ret}");
                    }
                    catch (Exception e)
                    {
                        _logger.TraceError($"{_settingsFileName}: Exception FromDiskToDirectory: {e}");
                    }

                }
                );
                if (_fileSystemWatcher != null)
                {
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }
            }
            _logger.TraceDebug($"{_settingsFileName}: FromDiskToDirectory - end");
        }

        /// <summary>
        /// The refresh runs inside the queued work, after the write has reached the disk.
        /// </summary>
        private void FromDirectoryToDisk()
        {
            _logger.TraceDebug($"{_settingsFileName}: FromDirectoryToDisk");
            lock (_updateSyncObject)
            {
                ProxyEntityUpdater.QueueWorkItem("LoadRoleConfiguration", cancellation =>
                {
                    try
                    {
                        // Reads the stored copy when the work item runs, so whatever is stored at
                        // that moment gets written.
                        var info = GetBoRoleConfigInfo();
                        if (info != null)
                        {
                            File.WriteAllText(_configFilePath, info.Contents);
                            // Must follow WriteAllText, which would otherwise overwrite the time.
                            // Matching the stored time means the file does not look newer
                            // afterwards.
                            File.SetLastWriteTime(_configFilePath, info.LastModificationTime);
                            // Reloads the configuration only after both the text and the timestamp
                            // are on disk.
                            RefreshConfigurations();
                            _logger.TraceDebug($"{_settingsFileName}: File is restored");
                        }
                        else
                        {
                            _logger.TraceError($"{_settingsFileName}: Error RoleConfiguration is not found");
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.TraceError($"{_settingsFileName}: Exception while Update RoleConfiguration: {e}");
                    }
                }
                );
            }
            _logger.TraceDebug($"{_settingsFileName}: FromDirectoryToDisk - end");
        }

        private static void RefreshConfigurations()
        {
            // Always refreshes the configuration registered as "AccessManager", whatever file name
            // this instance was given.
            var fileConfig = GlobalConfigurationManager.Instance.GetConfiguration("AccessManager");
            fileConfig.Refresh();
        }

        /// <summary>
        /// Walks from the role entity to its deserialized XmlRole, then to the inner XML document
        /// and its access-manager element, and returns the configuration node under it.
        /// Guard.NotNull throws when the entity or that element is missing.
        /// </summary>
        private XElement XmlConfigurationNode()
        {
            var entity = m_proxy.EntityManager.GetEntity<IBORole>(m_roleGuid);
            Guard.NotNull(entity, "role");
            XmlRole role = XmlRole.Deserialize(entity.XmlInfo);
            var xmlDoc = XDocument.Parse(role.XmlInfo);
            var accRole = xmlDoc.Element(Helper.ACCESS_MANAGER);
            Guard.NotNull(accRole, "Role - XmlAccessManager");
            return Helper.Node(accRole, ConfigurationNodeName);

        }

        /// <summary>
        /// Reinstates an archived cache entry. The node's file id is pointed at it and its date
        /// copied, the text and time are written to disk, and the role is persisted and refreshed.
        /// Problems are appended to the returned log text, not thrown.
        /// </summary>
        internal string Restore(Guid fileGuid)
        {
            var log = new StringBuilder();
            _logger.TraceDebug(_settingsFileName + ": Restoring file with id " + fileGuid);

            lock (_updateSyncObject)
            {
                if (_fileSystemWatcher != null)
                {
                    _fileSystemWatcher.EnableRaisingEvents = false;
                }

                ProxyEntityUpdater.QueueWorkItem("StoreRoleConfiguration", cancellation =>
                {
                    try
                    {
                        var fCacheInfo = m_proxy.FileCacheManager.GetFile(m_roleGuid, fileGuid, FileCacheCategories.Undefined);
                        if (fCacheInfo == null)
                        {
                            // Empty lookups return early without touching the role or the disk.
                            log.AppendLine("Wrong parameter - the entry does not exist");
                            return;
                        }

                        var xmlFile = XElement.Parse(Encoding.UTF8.GetString(fCacheInfo.FileContents));
                        // Only entries wrapping file contents can be restored.
                        if (xmlFile.Element(Helper.FILE_CONTENTS) == null)
                        {
                            log.AppendLine("Wrong entry type");
                            return;
                        }

                        var entity = m_proxy.EntityManager.GetEntity<IBORole>(m_roleGuid);
                        Guard.NotNull(entity, "role");
                        XmlRole role = XmlRole.Deserialize(entity.XmlInfo);

                        var xmlDoc = XDocument.Parse(role.XmlInfo);
                        var accRole = xmlDoc.Element(Helper.ACCESS_MANAGER);
                        Guard.NotNull(accRole, "Role - XmlAccessManager");
                        var configNode = Helper.Node(accRole, ConfigurationNodeName);
                        // The current stored version goes into the version list before the file id
                        // is switched below.
                        Helper.UpdateVersionInfoList(configNode, m_proxy.FileCacheManager, m_roleGuid, GetBoRoleConfigInfo());


                        //using guid from the archived list 
                        Helper.Attr(configNode, Helper.ATTR_FILE_ID).Value = fileGuid.ToString();
                        // The date is copied as text from the archived wrapper, so it keeps the
                        // exact stored format.
                        Helper.Attr(configNode, Helper.ATTR_VERSION_DATE).Value = Helper.Node(xmlFile, Helper.LAST_MODIFICATION_DATETIME).Value;

                        role.XmlInfo = xmlDoc.ToString();
                        entity.XmlInfo = role.Serialize();

                        File.WriteAllText(_configFilePath, Helper.Node(xmlFile, Helper.FILE_CONTENTS).Value);
                        // ParseExact throws on a malformed date; the catch below then records it
                        // in the log.
                        File.SetLastWriteTime(_configFilePath, DateTime.ParseExact(Helper.Node(xmlFile, Helper.LAST_MODIFICATION_DATETIME).Value, Helper.FMT, CultureInfo.InvariantCulture));

                        log.AppendLine()
                            .AppendFormat("File restored {0}", _configFilePath).AppendLine()
                            .AppendLine().AppendFormat("Last modified date: {0}", Helper.Node(xmlFile, Helper.LAST_MODIFICATION_DATETIME).Value).AppendLine().AppendLine("File contents:")
                            .AppendLine(Helper.Node(xmlFile, Helper.FILE_CONTENTS).Value).AppendLine();

                        // The disk is written before the datastore update, so a failure here
                        // leaves the file already restored.
                        var ret = m_proxy.EntityManager.SafeUpdateDS();
                        AccessManagerRole.Instance.MainProxyWatch.KeepAlive();
                        log.AppendFormat("Update RoleConfiguration SafeUpdateDS result: {0}", ret).AppendLine();

                        RefreshConfigurations();
                    }
                    catch (Exception e)
                    {
                        log.AppendFormat("Exception during gconfig restore: {0}", e).AppendLine();
                    }

                }
                );
                if (_fileSystemWatcher != null)
                {
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }
            }
            log.AppendLine("Restore - end");
            _logger.TraceDebug($"{_settingsFileName}: {log}");
            return log.ToString();
        }

        /// <summary>
        /// Shows the list of gconfig versions from BoRole
        ///    <LastModificationTime>2016/04/22 14:44:00</LastModificationTime>
        ///    <LastModificationTime>2016/04/22 14:18:54</LastModificationTime>
        ///    <LastModificationTime>2016/04/20 16:34:31</LastModificationTime>
        /// </summary>
        internal string DumpList()
        {
            // This attribute holds the cache id of a separate entry that lists the stored
            // versions.
            var versionAttr = Helper.Attr(XmlConfigurationNode(), Helper.ATTR_VERSIONS_LIST);

            if (string.IsNullOrWhiteSpace(versionAttr.Value))
            {
                return "There is no backup stored yet";
            }

            // Guid.Parse throws on non-Guid text, and nothing in this method catches it.
            var guid = Guid.Parse(versionAttr.Value);
            FileCacheInfo fCacheInfo = m_proxy.FileCacheManager.GetFile(m_roleGuid, guid, FileCacheCategories.Undefined);
            // The list entry is decoded as ASCII, while file entries elsewhere use UTF-8.
            return Encoding.ASCII.GetString(fCacheInfo.FileContents);

        }

        /// <summary>
        /// Gets gconfig file contents to the textBox
        /// </summary>
        internal string GetGconfig(Guid fileGuid)
        {
            // Uses the same existence and shape checks as Restore but only returns text, with a
            // date header followed by the contents.
            var fCacheInfo = m_proxy.FileCacheManager.GetFile(m_roleGuid, fileGuid, FileCacheCategories.Undefined);
            if (fCacheInfo == null)
            {
                return "Wrong parameter - the entry does not exist";
            }

            var xmlFile = XElement.Parse(Encoding.UTF8.GetString(fCacheInfo.FileContents));
            if (xmlFile.Element(Helper.FILE_CONTENTS) == null)
            {
                return "Wrong entry type";
            }

            return $"\r\nLast modified date: {Helper.Node(xmlFile, Helper.LAST_MODIFICATION_DATETIME).Value}\r\n\r\n{Helper.Node(xmlFile, Helper.FILE_CONTENTS).Value}";
        }

    }
}
