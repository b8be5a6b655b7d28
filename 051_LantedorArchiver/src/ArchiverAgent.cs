/*
 * Exposes debug and user commands for the archiver agent and declares the agent's fields. The
 * commands forward console text to the Omnicast archiver, list backup sets, start a restore, dump
 * the configuration as text and ping a host. Listing backup sets turns an asynchronous query into
 * a blocking call: it subscribes to the shared QueryManager's completion event, launches the query
 * and waits on a ManualResetEvent for the matching completion. Each command reads fields that must
 * be set before it runs, such as m_archiverConfig, m_sqlManager, m_omnicastArchiver and
 * m_queryManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Lantedor.Archiver.AnalogMonitorController.Database;
using Lantedor.Archiver.ArchivingAuthorizationAgent;
using Lantedor.Archiver.ArchiveTransfer;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.AnalogMonitor;
using Lantedor.Archiver.Common.Extensions;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Common.Utilities;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Encryption;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.Common;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Archiver.Entities.Entities.Application;
using Lantedor.Archiver.Entities.Query;
using Lantedor.Archiver.ExportVideo;
using Lantedor.Archiver.IdentityManagement.ArchivingAuthorizationAgent.Data;
using Lantedor.Archiver.Managers;
using Lantedor.Archiver.Overlay;
using Lantedor.Archiver.Overlay.Encryption;
using Lantedor.Archiver.StreamProvider;
using Lantedor.Archiver.StreamProvider.Data.Queries;
using Lantedor.Archiver.StreamProvider.Notifications;
using Lantedor.Archiving.Encryption;
using Lantedor.Cryptography.Crypto;
using Lantedor.Cryptography.Key;
using Lantedor.Cryptography.OpenSSL;
using Lantedor.Cryptography.SRTP;
using Lantedor.Cryptography.SRTP.Interop;
using Lantedor.Data.Dal;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Dump;
using Lantedor.Diagnostics.Logging;
using Lantedor.Directory.Proxy;
using Lantedor.HealthMonitoring.Agent;
using Lantedor.HealthMonitoring.Entities;
using Lantedor.HealthMonitoring.Providers;
using Lantedor.IdentityManagement.Common.Archiver.SecureCommunication.ConnectMessages;
using Lantedor.Media.Dvsd;
using Lantedor.Platform;
using Lantedor.Platform.Common;
using Lantedor.Platform.Common.SRTP;
using Lantedor.Platform.Configuration;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.DataModel.Encoders;
using Lantedor.Platform.LicenseInterface.Entities;
using Lantedor.Platform.Security.Background;
using Lantedor.RoleManagement;
using Lantedor.RoleManagement.Interfaces;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.Services;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.StreamManagement.Provider.Data;
using Lantedor.StreamManagement.Security;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Sys.Backup;
using Lantedor.Synergis.Routables;
using Lantedor.VideoGeneration.Webcam;
using Lantedor.VideoSurveillance.Archiver.Common;
using Lantedor.VideoSurveillance.Archiver.Common.Agent;
using Lantedor.VideoSurveillance.Archiver.ConfigurationAgent;
using Lantedor.VideoSurveillance.Archiver.Database;
using Lantedor.VideoSurveillance.Archiver.Entities;
using Lantedor.VideoSurveillance.Archiver.Entities.Query;
using Lantedor.VideoSurveillance.Archiver.Entities.Query.BackupQuery;
using Lantedor.VideoSurveillance.Archiver.Entities.QueueMessages.AnalogActionProcessor;
using Lantedor.VideoSurveillance.Archiver.Entities.QueueMessages.BlockArchiveDialer;
using Lantedor.VideoSurveillance.Archiver.Entities.QueueMessages.DiskSpaceMonitor;
using Lantedor.VideoSurveillance.Archiver.Entities.QueueMessages.DisplayMonitor;
using Lantedor.VideoSurveillance.Archiver.Entities.QueueMessages.PeriodicJob;
using Lantedor.VideoSurveillance.Archiver.Entities.Reporting;
using Lantedor.VideoSurveillance.Archiver.Entities.Reporting.VideoBackup;
using Lantedor.VideoSurveillance.Archiver.Entities.Reporting.VideoSourceData;
using Lantedor.VideoSurveillance.Archiver.Overlay;
using Lantedor.VideoSurveillance.Archiver.StreamProvider;
using Lantedor.VideoSurveillance.Archiver.StreamProvider.Notifications;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Common.SRTP;
using Lantedor.VideoSurveillance.Common.SRTP.SecondChance;
using Lantedor.VideoSurveillance.Common.VideoTransfer;
using Lantedor.VideoSurveillance.Common.VideoTransfer.Results;
using Lantedor.VideoSurveillance.CoreServerApplication.SRTP;
using Lantedor.VideoSurveillance.DataModel.DataSet;
using Lantedor.VideoSurveillance.GxUIProxyAdapter;
using Lantedor.VideoSurveillance.Interfaces.VideoGeneration;
using Lantedor.VideoSurveillance.PtzManagement;
using Lantedor.VideoSurveillance.Routables;
using Lantedor.VideoSurveillance.Tracker.Common;
using Lantedor.VideoSurveillance.Tracker.SendMessageToTracker;
using Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface;
using Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface.Server;
using Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy;
using Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy.Proxies;
using Microsoft.Ccr.Core;
using StreamUsage = Lantedor.Synergis.Common.Enumerations.StreamUsage;
using Timer = System.Timers.Timer;

namespace Lantedor.Archiver
{
    public partial class ArchiverAgent : LantedorService, IDiagnosticToolService, IDisposable, IArchiverAgent, IDatabaseManager, IArchiverAgentDebug, IArchiverAgentService, IArchiverAgentWorkerThread
    {
        #region enum, constant, exception

        /// <summary>
        /// Maps a string key to an IDiagnosticTool under normal Dictionary rules: Add with a
        /// duplicate key throws, and the indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        private Dictionary<string, IDiagnosticTool> m_tools;

        /// <summary>
        /// Being const, this value is compiled into every assembly that reads it, so changing it
        /// means rebuilding those callers too.
        /// </summary>
        public const string TestHookServiceId = "TestHook";

        /// <summary>
        /// Matches the literal "ArchiverAgent_" followed by a GUID-shaped token in 8-4-4-4-12
        /// groups, captured as "agent"; for "ArchiverAgent_0a1b2c3d-0000-1111-2222-333344445555"
        /// the group holds everything after the underscore. \w also accepts letters beyond hex and
        /// underscores, so only the shape is checked.
        /// </summary>
        private const string AgentDomainPattern = @"ArchiverAgent_(?<agent>[\w]{8}(-[\w]{4}){3}-[\w]{12})";

        /// <summary>
        /// readonly fixes only the reference; entries in the list can still be added or removed.
        /// </summary>
        public readonly List<StreamUsage> AllStreamUsages;

        private readonly ArchiverManager m_archiverManager;

        /// <summary>
        /// Private monitor object for synchronizing disposal; because it is private and readonly,
        /// no outside code can lock on it or replace it.
        /// </summary>
        private readonly object m_disposeLock = new object();

        /// <summary>
        /// List of messages that were already sent to the directory.
        /// Used to ensure only valid messages are sent.
        /// </summary>
        private readonly Dictionary<string, HealthMessage> m_healthMessages;

        /// <summary>
        /// Holds non-sent transfer health events. They are sent as soon as archiver information is ready.
        /// </summary>
        private readonly List<TransferStatusHealthEventArgs> m_transferStatusHealthEvents = new List<TransferStatusHealthEventArgs>();

        /// <summary>
        /// Manager to handler the periodic creation of Memory Dumps.
        /// </summary>
        private readonly MemoryDumpManager m_memoryDumpManager;

        private readonly PtzManager m_ptzManager;

        /// <summary>
        /// Used to launch queries
        /// </summary>
        private readonly QueryManager m_queryManager;

        private readonly TestHookManager m_testHookManager;

        private readonly Dictionary<Guid, DateTime> m_reannounce = new Dictionary<Guid, DateTime>();
        /// <summary>
        /// readonly with no initializer, so it is set in a constructor or stays TimeSpan.Zero; it
        /// cannot change afterwards.
        /// </summary>
        private readonly TimeSpan m_reannounceThreshold;

        /// <summary>
        /// Timer for verify database ownership periodically.
        /// </summary>
        private readonly Timer m_timerDatabaseOwnershipVerification;

        /// <summary>
        /// System.Timers.Timer through the alias above, so its Elapsed handlers run on thread-pool
        /// threads, not on the thread that started the timer.
        /// </summary>
        private readonly Timer m_timerDelayedDump;

        private ProcessInstanceCleaner m_processInstanceCleaner;
        private readonly int DiagnosticDomainConnectionAttempts = 3;
        private readonly int DiagnosticDomainReconnectionTimeout = 1000; // ms
        private readonly int OmnicastArchiverStopTaskTimeout = 300000; // 5 minutes.

        private readonly VideoFileImporterManager m_videoFileImporterManager;
        private Lantedor.Archiver.ArchiveGeneration.ArchiveGenerationManager m_archiveGenerationManager;
        private ArchiverPersistence m_archiverPersistence;
        private int m_alreadyConnectedCount;


        /// <summary>
        /// Every line of Configuration dereferences this object and its sub-objects, so it must be
        /// assigned before that command runs or a NullReferenceException reaches the caller.
        /// </summary>
        private OmnicastArchiverConfig m_archiverConfig;

        /// <summary>
        /// Printed as the agentId in the header of the backup-set listing.
        /// </summary>
        private Guid m_archiverGuid;

        private IArchiverProxy m_archiverProxy;

        private ArchivingStatusProvider m_archiverStatusProvider;

        private ArchiveUsageStatusProvider m_archiveUsageStatusProvider;

        private ArchiveTransferManager m_archiveTransferManager;

        // ArchivingAuthorizationProxy is declared once, in ArchiverAgentClass.cs.

        private BlockCameraManager m_blockCameraManager;

        private DispatcherQueue m_dispatcherQueue;

        private string m_dumpExceptionString;

        private HealthMonitorAgentObserver m_healthMonitorObserver;

        private BackupPresenceNotificationEventArgs m_lastBackupPresenceNotification;

        /// <summary>
        /// Receives console commands and restore actions. If it is still null,
        /// ArchiverConsoleCommand throws, while the restore command catches the exception and
        /// returns its message.
        /// </summary>
        private OmnicastArchiver m_omnicastArchiver;

        private OverlayStreamProvider m_overlayStreamProvider;

        private EncryptionKeyStreamProvider m_encryptionStreamProvider;

        private OmnicastArchiverResponsivenessWatcher m_responsivenessWatcher;

        private ILantedorService m_roleService;

        /// <summary>
        /// Configuration shows "&lt;not connected&gt;" when this is null or empty.
        /// </summary>
        private string m_roleServiceUri;

        private ISqlAccess m_sqlAdapter;

        /// <summary>
        /// Configuration reads its database state, current and expected versions, and connection
        /// string.
        /// </summary>
        private ArchiverSqlManager m_sqlManager;

        private IArchiverStreamProvider m_streamProvider;

        /// <summary>
        /// Like the other System.Timers.Timer fields, its Elapsed event fires on a pool thread.
        /// </summary>
        private Timer m_timerStreamProviderInitialization;

        private UnitControlProxy m_unitControlProxy;

        private Guid m_unitControlProxyAssociationId;

        /// <summary>
        /// readonly, so the timer instance is created once and only started or stopped afterwards.
        /// </summary>
        private readonly Timer m_timerUnitControlProxyConnect;

        private bool m_rtspErrorLogged;

        private RtspSecurityTokenValidator m_tokenValidator;

        /// <summary>
        /// Separate lock object for diagnostic-service work, kept apart from m_disposeLock so the
        /// two areas do not block each other.
        /// </summary>
        private readonly object m_diagServiceLock = new object();

        #region Archiver access

        /// <summary>
        /// Sends Omnicast archiver telnet console redirection.
        /// </summary>
        /// <param name="archiverCommand"></param>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "ArchiverConsoleCommand", Description = "Send Omnicast archiver telnet console redirection")]
        public void ArchiverConsoleCommand(string archiverCommand)
        {
            // Forwards the command text unchanged with no checking here; anything the archiver
            // throws reaches the debug caller.
            m_omnicastArchiver.OmnicastArchiverConsoleCommand(archiverCommand);
        }

        /// <summary>
        /// Lists all available backup sets for restore.
        /// </summary>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "ArchiverListBackupSets", Description = "List backup sets available for restore")]
        public string ArchiverListBackupSets()
        {
            // Stays null until the matching completion arrives; it is read only after WaitOne
            // returns true, and the Set/WaitOne pair makes the handler's write visible to this
            // thread.
            string result = null;
            var sync = new ManualResetEvent(false);
            // Built with an empty camera list and default arguments; the handler below matches
            // completions on this query's QueryContext.
            ArchiverBackupQuery query = new ArchiverBackupQuery(new List<Guid>(), null, Guid.Empty, new DateTime());
            // Declared as null first so the lambda can refer to eh and unsubscribe itself, which
            // C# definite assignment would not allow in a single statement.
            EventHandler<ArchiverQueryCompletedEventArgs> eh = null;
            eh = (sender, args) =>
            {
                // QueryManager is shared, so completions of other types give null from the as-cast
                // and completions of other queries fail the context check; both are ignored.
                BackupQueryCompletedEventArgs a = args as BackupQueryCompletedEventArgs;
                if (a != null && a.QueryContext == query.QueryContext)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Available backups:   (agentId:{0})", m_archiverGuid);
                    sb.AppendLine(" --------------------------------------------------------------------------------------");
                    sb.AppendLine("   Camera Id              Start                 End                    Path");
                    sb.AppendFormat(" --------------------------------------------------------------------------------------");

                    // Groups rows by CameraGuid. For example, three rows for camera A and one for
                    // camera B give two groups, with A listing three sets. OfType skips rows that
                    // are not VideoBackupDataSetRow.
                    foreach (var camera in a.Results._VideoBackupDataSet.Rows.OfType<VideoBackupDataSet.VideoBackupDataSetRow>().GroupBy(x => x.CameraGuid, x => x, (key, bs) => new { Camera = key, BackupSets = bs.ToList() }))
                    {
                        // GroupBy only builds groups from existing rows, so First() always finds
                        // an element; the collection name shown is the one on the first row of
                        // that camera.
                        sb.AppendLine("\n - {0} ({1})", camera.Camera, camera.BackupSets.First().CollectionName);
                        // Within one camera, sets are listed by ascending StartTime whatever their
                        // order in the table.
                        foreach (var backupSet in camera.BackupSets.OrderBy(x => x.StartTime))
                        {
                            sb.AppendLine("                         '{0}'->'{1}' ({2})", backupSet.StartTime, backupSet.EndTime, backupSet.Path);
                        }
                    }
                    sb.AppendLine();
                    // The total comes from the first table's row count, computed separately from
                    // the grouped listing above.
                    sb.AppendFormat("Total: {0}", a.Results.Tables[0].Rows.Count);
                    sb.AppendLine();

                    result = sb.ToString();
                    // Detaches before signalling, so later completions with the same context do
                    // not run the handler again.
                    m_queryManager.QueryCompleted -= eh;
                    sync.Set();
                }
            };

            // Subscribes before launching, so a completion raised quickly, even synchronously
            // inside LaunchQuery, is not missed.
            m_queryManager.QueryCompleted += eh;
            m_queryManager.LaunchQuery(query);

            // Waits at most 10000 ms (10 s); without a matching completion in that time the caller
            // gets the text "Query Timeout" instead of a listing.
            if (sync.WaitOne(10000))
            {
                return result;
            }
            return "Query Timeout";
        }

        /// <summary>
        /// Restore specified backup set file or path (complete path required).
        /// </summary>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Archiver Restore BackupSet", Description = "Restore specified backup set file or path (complete path required).")]
        public string ArchiverRestoreBackupSet(string path, int nbDaysToProtect)
        {
            // Passes Guid.Empty as text; it always parses, so the camera-id check in the method
            // below never rejects this call.
            return ArchiverRestoreBackupSetForSpecificCamera(path, nbDaysToProtect, Guid.Empty.ToString());
        }

        /// <summary>Restore specified backup set file or path (complete path required). CameraId specifies Guid of camera to restore to.
        /// </summary>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Archiver Restore BackupSet For Specific Camera", Description = "Restore specified backup set file or path (complete path required). CameraId specifies Guid of camera to restore to.")]
        public string ArchiverRestoreBackupSetForSpecificCamera(string path, int nbDaysToProtect, string cameraId)
        {
            // For example, 7 gives a seven-day protection, while 0 or -3 give TimeSpan.MinValue.
            TimeSpan protection = nbDaysToProtect <= 0 ? TimeSpan.MinValue : TimeSpan.FromDays(nbDaysToProtect);
            string result = null;
            Guid cameraFilterId;

            // Text that is not a Guid, such as "abc", makes TryParse fail and the method returns
            // null with no message.
            if (Guid.TryParse((cameraId), out cameraFilterId))
            {
                // One restore entry covering DateTime.MinValue to DateTime.MaxValue, so the file's
                // full time range is requested.
                List<VideoRestoreAction.Restore> restores = new List<VideoRestoreAction.Restore>
                {
                    new VideoRestoreAction.Restore(path, DateTime.MinValue, DateTime.MaxValue, -1)
                };
                // Each call gets a fresh TransferGroupId from Guid.NewGuid, so two restores of the
                // same file are grouped separately.
                var restoreAction = new VideoRestoreAction("Restore via DebugMethod", restores, protection, cameraFilterId) { TransferGroupId = Guid.NewGuid() };

                // File.Exists is false for a missing file and for a directory path, and both lead
                // to the "doesn't exist" message with nothing started.
                if (File.Exists(path))
                {
                    try
                    {
                        // Any exception, including a NullReferenceException when
                        // m_omnicastArchiver is unset, is returned as message text instead of
                        // propagating.
                        m_omnicastArchiver.StartTricklingAction(restoreAction);
                    }
                    catch (Exception e)
                    {
                        return e.Message;
                    }

                    // Echoes nbDaysToProtect as given, so an input of 0 reads "0 days" even though
                    // protection was set to TimeSpan.MinValue.
                    result = "Restore command sent for file '" + path + "', protection set to " + nbDaysToProtect + " days.";
                }
                else
                {
                    result = "File '" + path + "' doesn't exist!";
                }
            }
            return result;
        }


        #endregion

        #region Archiver Agent commands

        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Configuration", Description = "Display the agent configuration")]
        public string Configuration()
        {
            // Builds the whole report in one StringBuilder with no try block, so a null
            // configuration section, sql manager or telnet password throws to the caller instead
            // of producing partial text.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Archiver Agent configuration");
            sb.AppendLine("----------------------------");
            sb.AppendFormat("- Agent id: {0}\r\n", m_archiverConfig.AgentId);
            sb.AppendFormat("- Role Service URI: {0}\r\n", (string.IsNullOrEmpty(m_roleServiceUri) ? "<not connected>" : m_roleServiceUri));
            sb.AppendFormat("- Archive Encryption: {0}\r\n", m_archiverConfig.ArchiveEncryption);
            sb.AppendFormat("- Maximum Video Length (in minutes): {0}\r\n", m_archiverConfig.ArchiveFileLength);
            sb.AppendFormat("- Maximum Video Size in (MB): {0}\r\n", m_archiverConfig.ArchiveFileSize);
            sb.AppendFormat("- Archive file size enabled: {0}\r\n", m_archiverConfig.ArchiveFileSizeEnabled);
            sb.AppendFormat("- Archiving enabled: {0}\r\n", m_archiverConfig.ArchivingEnabled);
            sb.AppendFormat("- Edge Recording/Playback Supported: {0}\r\n", m_archiverConfig.EdgeRecordingSupported);
            sb.AppendFormat("- Archive consolidation enabled: {0}\r\n", m_archiverConfig.EnableArchiveConsolidation);
            sb.AppendFormat("\r\nDatabase\r\n");
            sb.AppendFormat(" - AutomaticBackupFileCount: {0}\r\n", m_archiverConfig.DatabaseConfiguration.AutomaticBackupFileCount);
            sb.AppendFormat(" - AutomaticBackupFrequency: {0}\r\n", m_archiverConfig.DatabaseConfiguration.AutomaticBackupFrequency);
            sb.AppendFormat(" - AutomaticBackupTime: {0}\r\n", m_archiverConfig.DatabaseConfiguration.AutomaticBackupTime);
            sb.AppendFormat(" - BackupFolder: {0}\r\n", m_archiverConfig.DatabaseConfiguration.BackupFolder);
            sb.AppendFormat(" - DatabaseFolder: {0}\r\n", m_archiverConfig.DatabaseConfiguration.DatabaseFolder);
            sb.AppendFormat(" - DatabaseInstance: {0}\r\n", m_archiverConfig.DatabaseConfiguration.DatabaseInstance);
            sb.AppendFormat(" - DatabaseName: {0}\r\n", m_archiverConfig.DatabaseConfiguration.DatabaseName);
            sb.AppendFormat(" - DatabaseUsageAsPercentage: {0}\r\n", m_archiverConfig.DatabaseConfiguration.DatabaseUsageAsPercentage);
            sb.AppendFormat(" - EnableAutomaticBackup: {0}\r\n", m_archiverConfig.DatabaseConfiguration.EnableAutomaticBackup);
            sb.AppendFormat(" - NotifyDatabaseUsage: {0}\r\n", m_archiverConfig.DatabaseConfiguration.NotifyDatabaseUsage);
            sb.AppendFormat(" - NotifyDiskSpace: {0}\r\n", m_archiverConfig.DatabaseConfiguration.NotifyDiskSpace);
            sb.AppendFormat(" - RemainingGb: {0}\r\n", m_archiverConfig.DatabaseConfiguration.RemainingGb);
            // State and versions come from the sql manager at call time, not from the stored
            // configuration.
            sb.AppendFormat(" - Database layer state: {0}\r\n", m_sqlManager.CurrentDatabaseState);
            sb.AppendFormat(" - Database current version: {0} (expected: {1})\r\n", m_sqlManager.CurrentDatabaseVersion, m_sqlManager.ExpectedDatabaseVersion);
            sb.AppendFormat(" - Database connection string: {0}\r\n", m_sqlManager.ConnectionString);

            sb.AppendLine("");
            sb.AppendFormat("- Default automatic cleanup: {0}\r\n", m_archiverConfig.DefaultAutomaticCleanup);
            sb.AppendFormat("- Default retention period: {0}\r\n", m_archiverConfig.DefaultRetentionPeriod);
            sb.AppendFormat("- Delete Old Files On Drive Full: {0}\r\n", m_archiverConfig.DeleteOldestFiles);
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendFormat("Drive groups:\r\n");
            sb.AppendLine("");
            sb.AppendFormat(" Default disk group:\r\n");
            sb.AppendFormat(" - Name: {0} (Id: {1})\r\n", m_archiverConfig.DefaultDiskGroup.Name, m_archiverConfig.DefaultDiskGroup.Guid);
            sb.AppendLine(" -------------------------------------------------------------------");
            sb.AppendLine(" Enabled Name       Path                 Local Min disk space (MB)");
            sb.AppendLine(" -------------------------------------------------------------------");
            // {1,-10} and {2,-20} left-align name and path into 10 and 20 characters; longer
            // values are not cut, so they push the later columns right. Enabled and Local show as
            // "x" or a blank.
            foreach (var disk in m_archiverConfig.DefaultDiskGroup.Disks)
            {
                sb.AppendFormat(" [{0}]     {1,-10} {2,-20} [{3}]   {4}\r\n", disk.Enabled ? "x" : " ", disk.DiskName, disk.Path, disk.Local ? "x" : " ", disk.MinDiskSpace);
            }

            sb.AppendLine("");
            // Each extra drive group gets its own disk table followed by the cameras associated
            // with it, along with their retention flag and value.
            foreach (var diskList in m_archiverConfig.DiskGroups)
            {
                sb.AppendFormat("  Drive list:\r\n");
                sb.AppendFormat("   - Name: {0} (Id: {1})\r\n", diskList.Name, diskList.Guid);
                sb.AppendLine("   -------------------------------------------------------------------");
                sb.AppendLine("   Enabled Name       Path                 Local Min disk space (MB)");
                sb.AppendLine("   -------------------------------------------------------------------");
                foreach (var disk in diskList.Disks)
                {
                    sb.AppendFormat("   [{0}]     {1,-10} {2,-20} [{3}]   {4}\r\n", disk.Enabled ? "x" : " ", disk.DiskName, disk.Path, disk.Local ? "x" : " ", disk.MinDiskSpace);
                }
                sb.AppendLine("   -------------------------------------------------------------------");
                sb.AppendLine("   Video Encoder                         Enabled   Retention          ");
                sb.AppendLine("   -------------------------------------------------------------------");
                foreach (var encoder in diskList.AssociatedCameras)
                {
                    sb.AppendFormat("   {0}    [{1}]        {2}\r\n", encoder.EncoderId, encoder.RetentionEnabled ? "x" : " ", encoder.Retention);
                }
                sb.AppendLine("");
            }

            sb.AppendFormat("- Encryption default values: {0}\r\n", m_archiverConfig.EncryptionDefaultValues);
            sb.AppendFormat("- Hostname: {0}\r\n", m_archiverConfig.HostName);
            sb.AppendFormat("- Initial digest path: {0}\r\n", m_archiverConfig.InitialDigestPath);
            sb.AppendFormat("- Limit archiving enc: {0}\r\n", m_archiverConfig.LimitArchivingEnc);
            // Endpoints are joined with commas; an empty collection prints an empty value.
            sb.AppendFormat("- Locator endpoints: {0}\r\n", string.Join(",", m_archiverConfig.LocatorEndPoints));
            sb.AppendFormat("- Log folder: {0}\r\n", m_archiverConfig.LogFolder);
            sb.AppendFormat("- LogWriteLogFile: {0}\r\n", m_archiverConfig.LogWriteLogFile);
            sb.AppendFormat("- LogPrefix: {0}\r\n", m_archiverConfig.LogPrefix);
            sb.AppendFormat("- LogMaxLine: {0}\r\n", m_archiverConfig.LogMaxLine);
            sb.AppendFormat("- LogDaysToKeep: {0}\r\n", m_archiverConfig.LogDaysToKeep);
            sb.AppendFormat("- Max archiver end: {0}\r\n", m_archiverConfig.MaxArchiverEnd);
            sb.AppendFormat("- Number of archiving thread: {0}\r\n", m_archiverConfig.NbArchivingThread);
            sb.AppendFormat("- Network physical address: {0}\r\n", m_archiverConfig.NetworkPhysicalAddress);
            sb.AppendLine("");
            sb.AppendFormat("- Id: {0}\r\n", m_archiverConfig.PrivateKeyPath);
            sb.AppendFormat("- Protected video threshold: {0}\r\n", m_archiverConfig.ProtectedVideoThreshold);
            sb.AppendFormat("- Archiving load threshold: {0}\r\n", m_archiverConfig.ArchivingLoadThreshold);
            sb.AppendFormat("- Rtsp port: {0}\r\n", m_archiverConfig.RtspPort);
            sb.AppendFormat("- Rtsp secure: {0}\r\n", m_archiverConfig.SecureCommunication);
            sb.AppendFormat("- Server: {0}\r\n", m_archiverConfig.ServerId);
            sb.AppendFormat("- System events lifetime: {0}\r\n", m_archiverConfig.SystemEventsLifetime);
            sb.AppendLine("");
            sb.AppendFormat(" Telnet configuration:\r\n");
            sb.AppendFormat(" - enabled: {0}\r\n", m_archiverConfig.TelnetConfiguration.Enabled);
            sb.AppendFormat(" - port: {0}\r\n", m_archiverConfig.TelnetConfiguration.Port);
            // Prints one '*' per character of the decrypted password, so a three-character
            // password shows as "***" and only its length can be seen.
            sb.AppendFormat(" - Password: {0}\r\n", string.Empty.PadRight(m_archiverConfig.TelnetConfiguration.TelnetEncryptedPassword.DecryptedPassword.Length, '*'));
            sb.AppendLine("");

            // The whole edge-transfer section is skipped when EdgeTransfer is null; inside it,
            // EdgeTransferStatus is used without a null check.
            if (m_archiverConfig.EdgeTransfer != null)
            {
                sb.AppendFormat(" Edge Transfer:\r\n");
                sb.AppendFormat(" - SimultaneousDownload: {0}\r\n", m_archiverConfig.EdgeTransfer.SimultaneousDownload);
                sb.AppendFormat(" - XML: {0}\r\n", m_archiverConfig.EdgeTransfer.XML);
                sb.AppendFormat(" - Edge transfer encoders ({0}):\r\n", m_archiverConfig.EdgeTransfer.EdgeTransferEncoders.Length);
                // The table header is printed only when there is at least one encoder; the count
                // line above is printed either way.
                if (m_archiverConfig.EdgeTransfer.EdgeTransferEncoders.Length > 0)
                {
                    sb.AppendFormat("   -------------------------------------------------------------------------------------------------\r\n");
                    sb.AppendFormat("   | Video Encoder                        | Transfer On Connection | Transfer On Schedule | Group  |\r\n");
                    sb.AppendFormat("   -------------------------------------------------------------------------------------------------\r\n");
                    foreach (var encoder in m_archiverConfig.EdgeTransfer.EdgeTransferEncoders)
                    {
                        sb.AppendFormat("   | {0} | {1}                   | {2}                 | {3}     |\r\n", encoder.Encoder, encoder.TransferOnConnection, encoder.TransferOnSchedule, encoder.Group);
                    }
                    sb.AppendFormat("   ----------------------------------------------------------------------------------------\r\n");
                }
                sb.AppendFormat(" - Groups ({0}):\r\n", m_archiverConfig.EdgeTransfer.EdgeTransferGroups.Length);
                foreach (var group in m_archiverConfig.EdgeTransfer.EdgeTransferGroups)
                {
                    sb.AppendFormat("   Group : key={0}  Name={1}\r\n", group.GroupKey, group.GroupName);
                    sb.AppendFormat("    - GroupSimultaneousDownload: {0}\r\n", group.GroupSimultaneousDownload);
                    sb.AppendFormat("    - AllBlnValues: {0}\r\n", group.AllBlnValues);
                    sb.AppendFormat("    - DaysOfWeek: {0}\r\n", DaysOfWeekToString(group.SelectedDaysOfWeek));
                    sb.AppendFormat("    - BufferLast: {0}\r\n", group.BufferLast);
                    sb.AppendFormat("    - NbTimeInterval: {0}\r\n", group.NbTimeInterval);
                    sb.AppendFormat("    - RecordAfterEventTime: {0}\r\n", group.RecordAfterEventTime);
                    sb.AppendFormat("    - RecordBeforeEventTime: {0}\r\n", group.RecordBeforeEventTime);
                    sb.AppendFormat("    - ScheduleConfigTime: {0}\r\n", group.ScheduleConfigTime);
                    sb.AppendFormat("    - ScheduleTimeUnit: {0}\r\n", group.ScheduleTimeUnit);
                    // Builds a TimeSpan from hours, minutes and seconds, so 8, 30, 0 prints
                    // "08:30:00"; an hour value of 25 rolls over into days and prints
                    // "1.01:00:00".
                    sb.AppendFormat("    - TimeIntervalFrom: {0}\r\n", new TimeSpan(0, group.TimeIntervalFromHour, group.TimeIntervalFromMin, group.TimeIntervalFromSec));
                    sb.AppendFormat("    - TimeIntervalOption: {0}\r\n", group.TimeIntervalOption);
                    sb.AppendFormat("    - TimeIntervalStart: {0}\r\n", new TimeSpan(0, group.TimeIntervalStartHour, group.TimeIntervalStartMin, group.TimeIntervalStartSec));
                    sb.AppendFormat("    - TimeIntervalTo: {0}\r\n", new TimeSpan(0, group.TimeIntervalToHour, group.TimeIntervalToMin, group.TimeIntervalToSec));
                    sb.AppendFormat("    - TimeIntervalUnit: {0}\r\n", group.TimeIntervalUnit);
                    sb.AppendFormat("    - TricklingDelay (Hysterisis): {0}\r\n", group.TricklingDelay);
                }
                sb.AppendLine("");
                sb.AppendFormat(" - Encoder status ({0}):\r\n", m_archiverConfig.EdgeTransferStatus.EdgeTransferEncoderStatusList.Count);
                foreach (var status in m_archiverConfig.EdgeTransferStatus.EdgeTransferEncoderStatusList)
                {
                    sb.AppendFormat("   {0}\r\n", status.ToStringEx());
                }
            }
            sb.AppendLine("");
            // Appends the archiving authorization proxy's state as the last block of the report.
            sb.Append(ArchivingAuthorizationProxy.GetState());
            sb.AppendLine("");
            return sb.ToString();
        }

        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "DebugPing", Description = "Ping using the debug")]
        public void DebugPing(string hostNameOrAddress)
        {
            try
            {
                // Trim comes first, so " ? " counts as a help request, but the comparison is
                // case-sensitive and "HELP" is pinged as a host name. A null argument throws at
                // Trim and is reported by the catch below.
                if (hostNameOrAddress.Trim() == "?" || hostNameOrAddress.Trim() == "help")
                {
                    DebugMethodContext.Output.AppendLine("Usage:");
                    DebugMethodContext.Output.AppendLine("Only param is the host name or address to ping.");
                }
                else
                {
                    var pingSender = new System.Net.NetworkInformation.Ping();
                    // Ping.Send blocks the debug call until a reply arrives or the ping times out.
                    var reply = pingSender.Send(hostNameOrAddress);

                    // Details are printed only for a non-null reply with Success status; any other
                    // status goes to the else branch.
                    if (reply != null && reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        // Display the information in reply object returned.
                        DebugMethodContext.Output.AppendFormat("Address: {0}\r\n", reply.Address);
                        DebugMethodContext.Output.AppendFormat("RoundTrip time: {0}\r\n", reply.RoundtripTime);
                        DebugMethodContext.Output.AppendFormat("Time to live: {0}\r\n", reply.Options.Ttl);
                        DebugMethodContext.Output.AppendFormat("Buffer size: {0}\r\n", reply.Buffer.Length);
                    }
                    else
                    {
                        DebugMethodContext.Output.AppendLine("Ping not successful.");
                        // A non-null reply whose status is not Success still shows that status,
                        // for example TimedOut.
                        if (reply != null)
                        {
                            DebugMethodContext.Output.AppendFormat("Status: {0}\r\n", reply.Status);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as a PingException for a host name that cannot be resolved, are
                // written into the debug output instead of propagating.
                DebugMethodContext.Output.AppendFormat("Exception in DebugPing:\r\n{0}", e);
            }
        }

        #endregion
        #endregion
    }
}
