/*
 * Offers user and debug commands that list, view and restore configuration backups for two files,
 * "AccessManager" and "VertxConfig". Each file gets its own ConfigBackupManager, built in the
 * constructor through CreateConfigBackupManager. That helper synchronizes each manager and starts
 * watching for file changes before the constructor returns. Every command writes its result as
 * text to DebugMethodContext.Output, and the commands differ only in which of the two managers
 * they use.
 */
using System;
using Lantedor.AccessControl.AccessManager.Config.Backup;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Configuration;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.AccessManager.Services
{
    public class ConfigBackupContainerService
    {
        /// <summary>
        /// Backs the List, Restore and View File commands in the "AccessManager gconfig commands"
        /// group.
        /// </summary>
        private readonly ConfigBackupManager m_configBackupManager;
        /// <summary>
        /// Backs the VertxConfig commands; it is built the same way as m_configBackupManager but
        /// for the file named by VertxConfigFileName.
        /// </summary>
        private readonly ConfigBackupManager m_vertxConfigBackupManager;
        private const string VertxConfigFileName = "VertxConfig";
        private ILogger Logger;
        
        public ConfigBackupContainerService(IDatastoreProxy proxy,
                                            Guid roleGuid,
                                            IProxyEntityUpdaterService updaterService)
        {
            // Created first, before either manager is built and synchronized.
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_configBackupManager = CreateConfigBackupManager(proxy, roleGuid, updaterService, "AccessManager");
            m_vertxConfigBackupManager = CreateConfigBackupManager(proxy, roleGuid, updaterService, VertxConfigFileName);
        }

        /// <summary>
        /// Commands that share a UserCommand group string are listed together, so the AccessManager
        /// and VertxConfig commands form two separate groups.
        /// </summary>
        [UserCommand("AccessManager gconfig commands")]
        [DebugMethod(DisplayName = "List")]
        public void DumpGconfig()
        {
            DebugMethodContext.Output.AppendLine(m_configBackupManager.DumpList());
        }

        [UserCommand("AccessManager gconfig commands")]
        [DebugMethod(DisplayName = "Restore")]
        public void RestoreGconfig(Guid guid)
        {
            // The id is echoed before Restore runs, so the output shows which backup the restore
            // text that follows belongs to.
            DebugMethodContext.Output.AppendLine("Restore AccessManager gconfig with id: {0}", guid);
            DebugMethodContext.Output.AppendLine(m_configBackupManager.Restore(guid));
        }

        [UserCommand("VertxConfig gconfig commands")]
        [DebugMethod(DisplayName = "List VertxConfigs")]
        public void VertxConfigDumpGconfig()
        {
            DebugMethodContext.Output.AppendLine(m_vertxConfigBackupManager.DumpList());
        }

        [UserCommand("VertxConfig gconfig commands")]
        [DebugMethod(DisplayName = "Restore  VertxConfig")]
        public void VertxConfigRestoreGconfig(Guid guid)
        {
            DebugMethodContext.Output.AppendLine("Restore VertxConfig gconfig with id: {0}", guid);
            DebugMethodContext.Output.AppendLine(m_vertxConfigBackupManager.Restore(guid));
        }

        [UserCommand("VertxConfig gconfig commands")]
        [DebugMethod(DisplayName = "View VertxConfig File")]
        public void VertxConfigViewGconfig(Guid guid)
        {
            DebugMethodContext.Output.AppendLine("Dumping VertxConfig gconfig with id: {0}", guid);
            DebugMethodContext.Output.AppendLine(m_vertxConfigBackupManager.GetGconfig(guid));
        }

        [UserCommand("AccessManager gconfig commands")]
        [DebugMethod(DisplayName = "View File")]
        public void ViewGconfig(Guid guid)
        {
            DebugMethodContext.Output.AppendLine("Dumping AccessManager gconfig with id: {0}", guid);
            DebugMethodContext.Output.AppendLine(m_configBackupManager.GetGconfig(guid));
        }

        /// <summary>
        /// Passes fileName twice, once as the file name and again as the last constructor argument,
        /// with GlobalConfigurationManager.Instance.ConfigurationFolderOverride between them.
        /// </summary>
        private ConfigBackupManager CreateConfigBackupManager(IDatastoreProxy proxy, Guid roleguid, IProxyEntityUpdaterService entityUpdater,
            string fileName)
        {
            var configBackupManager = new ConfigBackupManager(proxy, entityUpdater, roleguid, fileName, GlobalConfigurationManager.Instance.ConfigurationFolderOverride,
                fileName);
            // Synchronization runs before monitoring starts, so each manager has already
            // synchronized when it is stored in its field.
            configBackupManager.SynchronizeConfiguration();
            configBackupManager.MonitorConfigFileChanges();

            return configBackupManager;
        }
    }
}
