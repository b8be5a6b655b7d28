/*
 * Runs one synchronization of a unit between the caller's enter and leave callbacks. It sends the
 * schedules. For a full synchronization it also sends as many of the unit's credentials as the
 * unit's limit allows. It then asks the task manager to restart every task that the sends touched.
 * A failed step does not throw: it adds a message to Errors and the run goes on, so callers read
 * Errors, CredentialCount, AvailableMemory and SaveDatabaseRequestFailed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Platform.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows
{
    /// <summary>
    /// Pushes to a unit what its offline work needs: its lockdown state and schedules, and (for a full
    /// synchronization) the card database of the cardholders whose rights reach it; then restarts the
    /// unit's tasks that read them.
    /// </summary>
    public class VertXWorkflowOfflineSync
    {
        private readonly OfflineSynchronizationInfo m_info;
        private readonly ConfigurationManagerBase m_configManager;
        private readonly IDatastoreProxy m_proxy;
        private readonly IAccessControlDataModel m_dataModel;
        private readonly ExtensionBase m_extension;

        public VertXWorkflowOfflineSync(OfflineSynchronizationInfo info, ConfigurationManagerBase configManager, IDatastoreProxy proxy, IAccessControlDataModel dataModel, ExtensionBase extension)
        {
            m_info = info;
            m_configManager = configManager;
            m_proxy = proxy;
            m_dataModel = dataModel;
            m_extension = extension;
            Errors = new List<string>();
        }

        /// <summary>The IO linker restarts even when nothing it reads changed.</summary>
        public bool ForceIOLinkerRestart { get; set; }

        public int CredentialCount { get; private set; }

        public long AvailableMemory { get; private set; }

        public bool SaveDatabaseRequestFailed { get; private set; }

        public IList<string> Errors { get; private set; }

        public void Run(Action enter, Action leave, DateTime startUtc, Action<TimeSpan> keepAlive)
        {
            // The check comes before enter, so a missing request throws without calling enter or
            // leave.
            if (m_info == null)
                throw new ArgumentNullException(nameof(m_info), "The synchronization names no unit");
            enter();
            try
            {
                // The set starts with whatever the file already lists, so pending restarts
                // recorded earlier are registered together with this run's, and each addition is
                // written back to the file.
                var tasksToRestart = new PersistentHashSet<GatewayTask>(m_configManager.PersistedTasksToRestartFilename);
                // keepAlive is called with one minute before the schedule send, and with five
                // minutes before the larger card database step.
                keepAlive(TimeSpan.FromMinutes(1));
                // The async save is waited on synchronously with no cancellation; a false result
                // is recorded but does not stop the card database step or the restarts.
                if (!m_configManager.ScheduleConfig.SaveConfigAsync(tasksToRestart, System.Threading.CancellationToken.None).GetAwaiter().GetResult())
                    Errors.Add("The schedules could not be sent");
                if (m_info.OperationType == OfflineSynchronizationOperationType.All)
                {
                    keepAlive(TimeSpan.FromMinutes(5));
                    var credentials = m_dataModel.GetCredentials(m_info.UnitGuid);
                    var limit = DatabaseConfigBase.CredentialsLimit(m_configManager.ExpansionType, VertXConfiguration.Config.UsePreIndexAndReloadDbCommands);
                    // Over the limit, the run still sends the first limit credentials in the order
                    // GetCredentials returned them; for example, 12000 cards against a limit of
                    // 10000 sends the first 10000.
                    if (credentials.Count > limit)
                        Errors.Add($"{credentials.Count} cards are more than the unit holds ({limit}); the first {limit} are sent");
                    var count = m_configManager.DatabaseConfig.BuildAndSend(credentials.Take(limit), tasksToRestart);
                    // A negative count marks a failed build or send.
                    SaveDatabaseRequestFailed = count < 0;
                    // On failure CredentialCount is 0, so AvailableMemory becomes the whole limit;
                    // otherwise, for example, a limit of 10000 with 7500 sent leaves 2500.
                    CredentialCount = Math.Max(count, 0);
                    AvailableMemory = limit - CredentialCount;
                    if (SaveDatabaseRequestFailed)
                        Errors.Add("The card database could not be built or sent");
                }
                // This is added after the sends, so the IO linker restarts even when neither send
                // listed it; like the other entries, it is persisted to the file.
                if (ForceIOLinkerRestart)
                    tasksToRestart.Add(GatewayTask.IO_LINKER);
                var taskManager = m_extension.VertXTaskManager;
                // While the restarts commit, the task manager is told the kind of run: Database
                // for a full synchronization, Configuration otherwise. It is reset to null
                // afterwards.
                taskManager.SynchronizationInfo = new SynchronizationInfo(m_info.OperationType == OfflineSynchronizationOperationType.All
                    ? VertXConstants.SynchronizationTypes.Database : VertXConstants.SynchronizationTypes.Configuration);
                taskManager.RegisterTaskRestartRequest(tasksToRestart);
                bool rs485Restarted;
                // A failed restart only adds an error.
                if (!taskManager.CommitTaskRestarts(keepAlive, out rs485Restarted))
                    Errors.Add("Some of the unit's tasks did not restart");
                taskManager.SynchronizationInfo = null;
            }
            finally
            {
                // leave runs even when a step throws, so every enter is paired with a leave;
                // exceptions from the steps still reach the caller.
                leave();
            }
        }
    }
}
