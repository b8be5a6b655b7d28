/*
 * Holds part of the archiver agent: accessors for its configuration and managers, a set of
 * operator commands, the diagnostic-tool service plumbing and the agent's public events. Each
 * command is marked with UserCommand and DebugMethod attributes, and most of them write their
 * result into DebugMethodContext.Output rather than returning it. Diagnostic tools pass through a
 * fixed cycle keyed by session id. Initialize creates a tool and stores it in m_tools, then Start
 * and Stop look it up there. OnToolProgressUpdated and OnToolCompleted stamp the agent's tool id
 * onto each tool event and raise it again through the agent's own ProgressUpdated and Completed
 * events, and completion also unregisters the tool.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Lantedor.Archiver.ArchiveArbitrator;
using Lantedor.Archiver.ArchiveGeneration;
using Lantedor.Archiver.ArchiveGeneration.Backup;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.ArchiveTransfer.Interface;
using Lantedor.Archiver.ArchivingAuthorizationAgent;
using Lantedor.Archiver.AutomaticOverlaps;
using Lantedor.Archiver.ClientLicense;
using Lantedor.Archiver.ClientSession;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.CaptureStatisticsModel;
using Lantedor.Archiver.Common.Debugging;
using Lantedor.Archiver.Common.Diagnostic.Enum;
using Lantedor.Archiver.Common.Diagnostic.Model;
using Lantedor.Archiver.Common.Diagnostic.Parameter;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Common.Interfaces.ArchiverQuery;
using Lantedor.Archiver.Common.Security;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Archiver.Entities.Entities.ArchiverCollection;
using Lantedor.Archiver.Entities.Entities.Controller;
using Lantedor.Archiver.Entities.Entities.GetStreamDataAvailability;
using Lantedor.Archiver.Entities.Exporters;
using Lantedor.Archiver.Entities.Exporters.UnitControl;
using Lantedor.Archiver.Entities.FailOverRelated;
using Lantedor.Platform.BusinessObjects;
using Lantedor.Archiver.Filters;
using Lantedor.Archiver.GapBackup.Contracts;
using Lantedor.Archiver.GetPreRecordedStream.REST;
using Lantedor.Archiver.GetStreamData;
using Lantedor.Archiver.GetStreamsInventory;
using Lantedor.Archiver.HAArchiverSync.Common.Entities;
using Lantedor.Archiver.HAArchiverSync.Common.Entities.FailOverInput;
using Lantedor.Archiver.Messages_Renaud;
using Lantedor.Archiver.Overlaps;
using Lantedor.Archiver.PreviewStream;
using Lantedor.Archiver.UnitControlFramework.Common;
using Lantedor.Cameras;
using Lantedor.Configuration;
using Lantedor.Cryptography.SRTP.Interop;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.HealthMonitoring.Client;
using Lantedor.Media;
using Lantedor.Net;
using Lantedor.Net.Streaming;
using Lantedor.Platform.Common;
using Lantedor.Platform.Diagnostics;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Resources;
using Lantedor.Platform.Routables;
using Lantedor.Platform.Security;
using Lantedor.RoleManagement.Utilities;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.Resources;
using Lantedor.RoleManagement.Utilities.Services;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using IQueryable = Lantedor.Archiver.Entities.Interfaces.IQueryable;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Archiver.StreamSynchronizationAgent;
using Lantedor.Archiver.TimestampOpenSSL;
using Lantedor.Archiver.UnitControlFramework.Peer.Client;
using Lantedor.Concurrency;
using Lantedor.Data;
using Lantedor.Archiver.Entities.Entities.Diagnostics;
using Lantedor.Media.TimeSlicing;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.DataModel.Entities;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Provider;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.VideoSurveillance;
using Lantedor.VideoSurveillance.Archiver.Database;
using Lantedor.VideoSurveillance.Common.BusinessObjects;
using Lantedor.Archiver.Entities.Entities.Application;
using Lantedor.Archiver.IntegrationFramework;
using Lantedor.VideoSurveillance.Common.BusinessObjects.Streams;
using Lantedor.Archiver.Common.Configurator;
using Lantedor.VideoSurveillance.Media.Common;
using Lantedor.Archiver.ArchiverTransferRelated;
using Lantedor.Logging;
using Lantedor.Archiver.Timestamping;
using Lantedor.Archiver.DatabaseQuery.Core;
using Lantedor.Archiver.DatabaseQuery.Media;
using Lantedor.Archiver.DatabaseQuery.Metadata;
using Lantedor.Archiver.DatabaseQuery.Core.Hardware.HealthMonitoring;
using Lantedor.Archiver.DatabaseQuery.Stream;
using Lantedor.VideoGeneration;
#endregion

namespace Lantedor.Archiver
{
    #region Class

    public partial class ArchiverAgent : LantedorService, IDiagnosticToolService, IDisposable, IArchiverAgent, IDatabaseManager, IArchiverAgentDebug, IArchiverAgentService, IArchiverAgentWorkerThread
    {
        #region Members
        /// <summary>
        /// Static accessor that hands back ArchiverAgentConfiguration.Default on every read, so
        /// callers see the live shared configuration object. EnableEffectiveRetention changes a
        /// flag on this same object.
        /// </summary>
        public static Lantedor.Archiver.Common.ArchiverAgentConfiguration Settings
        {
            get { return ArchiverAgentConfiguration.Default;  }
        }
        /// <summary>
        /// Read-only exposure of the archive generation manager field; it has no setter, so the
        /// field is assigned elsewhere in the class.
        /// </summary>
        public ArchiveGenerationManager ArchiveGenerationManager
        {
            get
            {
                return m_archiveGenerationManager;
            }
        }
        /// <summary>
        /// Gets the id of the manager.
        /// </summary>
        public Guid AgentId { get; private set; }

        /// <summary>
        /// Gets the implementation of the archiver manager.
        /// </summary>
        public IArchiver IArchiver => m_archiverManager;

        /// <summary>
        /// Gets the implementation of the playback controls.
        /// </summary>
        public IPTZ IPTZ => m_ptzManager;

        /// <summary>
        /// Gets whether the agent is running.
        /// </summary>
        public bool IsRunning => true;

        /// <summary>
        /// Gets whether the agent is valid.
        /// </summary>
        public bool IsValid => true;

        /// <summary>
        /// Gets whether is primary archiver or not.
        /// </summary>
        public bool IsPrimaryArchiver => m_archiverConfig.IsPrimaryArchiver;

        /// <summary>
        /// Gets the query manager interface.
        /// </summary>
        public IQueryable QueryManager => m_queryManager;

        private ArchivingAuthorizationProxy ArchivingAuthorizationProxy { get; set; }

        private bool IsDisposing { get; set; }

        private Lantedor.Threading.WorkerThread WorkerThread { get; set; }

        private Lantedor.VideoSurveillance.Common.Security.SecurityTokenRequester TokenRequester { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Displays the regional settings
        /// </summary>
        /// <returns></returns>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "DisplayRegionalSettings", Description = "Display the regional settings")]
        public string DisplayRegionalSettings()
        {
            // Everything is collected in one builder, so if a property read throws partway
            // through, the lines already appended are still returned together with the exception
            // text.
            StringBuilder sb = new StringBuilder();

            // Wrap everything in a try/catch since we cannot fail.
            try
            {
                // Regional settings section
                sb.AppendLine("Regional Settings:");
                sb.AppendLine("-------------------------------------");
                // All culture values come from the calling thread's CurrentCulture, so the report
                // describes the thread that runs the command and not necessarily the one the
                // archiver works on.
                sb.AppendFormat("DisplayName:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DisplayName);
                sb.AppendFormat("LCID:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.LCID);
                sb.AppendFormat("Name:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.Name);
                sb.AppendFormat("ThreeLetterISOLanguageName:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.ThreeLetterISOLanguageName);
                sb.AppendFormat("ThreeLetterWindowsLanguageName:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.ThreeLetterWindowsLanguageName);
                sb.AppendFormat("TwoLetterISOLanguageName:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName);
                sb.AppendFormat("FullDateTimePattern:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DateTimeFormat.FullDateTimePattern);
                sb.AppendFormat("LongDatePattern:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongDatePattern);
                sb.AppendFormat("LongTimePattern:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern);
                sb.AppendFormat("ShortDatePattern:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern);
                sb.AppendFormat("ShortTimePattern:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern);
                sb.AppendFormat("UniversalSortableDateTimePattern:\t{0}\r\n", Thread.CurrentThread.CurrentCulture.DateTimeFormat.UniversalSortableDateTimePattern);

                // Time settings
                sb.AppendFormat("Time zone:\t{0}\r\n", TimeZone.CurrentTimeZone.StandardName);
                // Local time, UTC time and the offset are printed together so they can be
                // compared. For example, a local time of 10:00 beside a UTC time of 15:00 should
                // match an offset of -05:00.
                sb.AppendFormat("Current datetime:\t{0}\r\n", DateTime.Now);
                sb.AppendFormat("Current universal datetime:\t{0}\r\n", DateTime.UtcNow);
                sb.AppendFormat("Utc Offset:\t{0}\r\n", TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
            }
            catch (Exception e)
            {
                // Any exception is caught and appended to the output so the command always returns
                // a string to its caller.
                sb.AppendFormat("Exception in display regional settings:\r\n{0}", e);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sends an edge transfer action to the archiver manager
        /// </summary>
        /// <param name="TrueForStart_FalseForStop"></param>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "EdgeTransfer", Description = "Send an EdgeTransferAction to the archiver")]
        public void EdgeTransfer(bool TrueForStart_FalseForStop)
        {
            // A new transfer group id is made on every call and printed afterwards, which lets the
            // operator match this command to later transfer activity.
            Guid currentGroup = Guid.NewGuid();

            // The bool is inverted into RequestToStop. Passing true therefore sends RequestToStop
            // = false, which is a start, and passing false sends a stop.
            m_archiverManager.StartTricklingAction(new EdgeTransferAction()
            {
                RequestToStop = !TrueForStart_FalseForStop,
                TransferGroupId = currentGroup
            });

            DebugMethodContext.Output.AppendFormat("Command sent with group {0}.", currentGroup);
        }

        /// <summary>
        /// Enables debug through the console
        /// </summary>
        /// <param name="true_or_false"></param>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "ArchiverConsoleRedirection", Description = "Enable Omnicast archiver telnet console redirection")]
        public void EnableConsoleRedirection(bool true_or_false)
        {
            // Passes the flag straight to the Omnicast archiver object, which turns its console
            // redirection on or off.
            m_omnicastArchiver.EnableOmnicastArchiverConsole(true_or_false);
        }

        /// <summary>
        /// Writes the config to a file
        /// </summary>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "GenerateConfigFile", Description = "Generate the Archiver.gconfig file.")]
        public void GenerateConfigFile()
        {
            // Six configuration sections are written, all under the same "Archiver" section name:
            // the agent, thumbnail dispatcher, archiving authorization, time slicing, archive
            // transfer and archiver collection settings. The message that follows reports the file
            // as Archiver.gconfig.
            GlobalConfigurationManager.SetConfigurationSection("Archiver", ArchiverAgentConfiguration.Default);
            GlobalConfigurationManager.SetConfigurationSection("Archiver", ThumbnailQueryDispatcher.ThumbnailQueryDispatcherConfiguration.Default);
            GlobalConfigurationManager.SetConfigurationSection("Archiver", ArchivingAuthorizationConfig.Default);
            GlobalConfigurationManager.SetConfigurationSection("Archiver", TimeSlicingGConfig.Default);
            GlobalConfigurationManager.SetConfigurationSection("Archiver", ArchiveTransferStaticConfiguration.Instance);
            GlobalConfigurationManager.SetConfigurationSection("Archiver", ArchiverCollectionStaticConfiguration.Instance);
            DebugMethodContext.Output.AppendFormat("File {0}.gconfig written.", "Archiver");
        }

        /// <summary>
        /// Checks if the archiver agent is running
        /// </summary>
        /// <returns></returns>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "IsRunningCheck", Description = "Is the agent running")]
        public bool IsRunningCheck()
        {
            // Reports the Omnicast archiver's own running state, unlike the IsRunning property of
            // this class, and also echoes "yes" or "no" to the debug output.
            bool result = m_omnicastArchiver.IsRunning;
            DebugMethodContext.Output.AppendFormat("{0}\r\n", result ? "yes" : "no");
            return result;
        }

        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "PingWorkingThread", Description = "Time a function execution time on the Archiver Agent working thread.")]
        public void PingWorkingThread()
        {
            DebugMethodContext.Output.AppendLine("Pinging Archiver Agent working thread.");

            // The event starts unsignalled, so WaitOne can only return true after the delegate
            // given to Push has run and set it.
            ManualResetEvent ping = new ManualResetEvent(false);

            Stopwatch sw = new Stopwatch();
            // The stopwatch starts before Push, so the measured time covers queuing the delegate,
            // waiting for it to be picked up, and running it.
            sw.Start();
            Push(() => ping.Set());

            // The wait is capped at 5000 ms. When it times out, the elapsed time is discarded and
            // "Timed out." is printed instead.
            bool pingDone = ping.WaitOne(5000);

            sw.Stop();

            DebugMethodContext.Output.AppendFormat("Ping time: {0}\r\n", pingDone ? sw.Elapsed.ToString() : "Timed out.");
        }

        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "StreamState", Description = "Query stream state")]
        public string QueryStreamState(string deviceId, string streamId)
        {
            // Both ids must parse as Guids. The stream id is parsed first, and if either one fails
            // the command returns the parse error message without contacting the unit control
            // proxy.
            Guid streamGuid;
            Guid deviceGuid;
            if (Guid.TryParse(streamId, out streamGuid) && Guid.TryParse(deviceId, out deviceGuid))
            {
                if (m_unitControlProxy != null)
                {
                    var streamStateTask = m_unitControlProxy.QueryStreamingStateAsync(deviceGuid, streamGuid);

                    // The wait blocks the calling thread for up to 10 seconds. On timeout only a
                    // message is returned and the task is left running. If the task faults inside
                    // that window, Task.Wait throws an AggregateException to the caller.
                    if (!streamStateTask.Wait(TimeSpan.FromSeconds(10)))
                    {
                        return "Query did not finish in 10 seconds.";
                    }

                    // Returns the proxy's text answer once the query has finished within the time
                    // limit.
                    return streamStateTask.Result;
                }
            }
            else
            {
                return "Error parsing supplied guids.";
            }

            return "query launched";
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forces a full garbage collection
        /// </summary>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "GCCollect", Description = "GC.Collect(3, GCCollectionMode.Forced)")]
        public void GCCollect()
        {
            // Forces a blocking collection across all generations and then reports completion to
            // the debug output.
            GC.Collect(3, GCCollectionMode.Forced);
            DebugMethodContext.Output.AppendLine("GC.Collect Done.");
        }

        /// <summary>
        /// Turns on or off effective retention 
        /// </summary>
        /// <param name="true_or_false"></param>
        /// <returns></returns>
        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "EnableEffectiveRetention", Description = "Enable/Disable effective retention")]
        public bool EnableEffectiveRetention(bool true_or_false)
        {
            try
            {
                // The flag is first set on the shared static configuration. The archiver
                // configuration is then rebuilt and pushed, so that the update runs with the new
                // flag in place.
                ArchiverAgentConfiguration.Default.IncludeProtectedVideoInRetentionPeriod = true_or_false;

                // A configuration object is rebuilt from the serialized form of the Omnicast
                // archiver's current configuration. That result, rather than the live
                // OmnicastArchiverConfig instance, is what gets handed to UpdateConfig.
                var archiverConfig = OmnicastArchiverConfig.Deserialize(m_omnicastArchiver.OmnicastArchiverConfig.Serialize());

                UpdateConfig(archiverConfig);
                
                DebugMethodContext.Output.AppendLine(string.Format("Effective retention has been {0}",
                    true_or_false ? "enabled" : "disabled"));
                // Returns true only after UpdateConfig has completed. Any exception from setting,
                // serializing, deserializing or updating falls through to the catch, which prints
                // it and returns false.
                return true;
            }
            catch (Exception e)
            {
                DebugMethodContext.Output.AppendFormat("Could not {0} effective retention.\r\n{1}",
                    true_or_false ? "enabled" : "disabled", e);
            }

            return false;
        }
        /// <summary>
        /// Converts DayOfTheWeeks into a string
        /// </summary>
        /// <param name="bitfieldValue"></param>
        /// <returns></returns>
        private string DaysOfWeekToString(int bitfieldValue)
        {
            // Create an empty HashSet to store the DayOfWeek enumerations
            HashSet<DayOfWeek> daysOfWeekSet = new HashSet<DayOfWeek>();

            // Check the flag of each DayOfWeek
            int bitfield = bitfieldValue;
            // Each DayOfWeek value (Sunday = 0 through Saturday = 6) is used as a bit position.
            // For example, 34 (binary 0100010) has bits 1 and 5 set, which gives Monday and
            // Friday. Bits above 6 are ignored.
            if ((bitfieldValue & (1 << (int)DayOfWeek.Sunday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Sunday);
            if ((bitfield & (1 << (int)DayOfWeek.Monday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Monday);
            if ((bitfield & (1 << (int)DayOfWeek.Tuesday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Tuesday);
            if ((bitfield & (1 << (int)DayOfWeek.Wednesday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Wednesday);
            if ((bitfield & (1 << (int)DayOfWeek.Thursday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Thursday);
            if ((bitfield & (1 << (int)DayOfWeek.Friday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Friday);
            if ((bitfield & (1 << (int)DayOfWeek.Saturday)) != 0)
                daysOfWeekSet.Add(DayOfWeek.Saturday);

            // Day names are joined with commas, so 34 becomes "Monday,Friday". A value with none
            // of the low seven bits set, such as 0, produces an empty string.
            string daysOfWeekString = string.Join(",", daysOfWeekSet);

            return daysOfWeekString;
        }

        #endregion

        #region IDiagnosticToolService Members

        /// <summary>
        /// Diagnostic Tool Identifier.
        /// </summary>
        public string DiagnosticToolId
        {
            get
            {
                // The id combines a fixed prefix with the agent's Guid in its default hyphenated
                // format, which keeps it distinct between agents. OnToolCompleted and
                // OnToolProgressUpdated stamp this value onto every event they forward.
                string id = AgentId.ToString();
                return "ArchiverAgent_" + id;
            }
        }

        /// <summary>
        /// Diagnostic Tool Name.
        /// </summary>
        public string DiagnosticToolName
        {
            // Fixed display name for this diagnostic tool service.
            get { return "Archiver Agent"; }
        }

        /// <summary>
        /// Diagnostic Tool Description.
        /// </summary>
        public string DiagnosticToolDescription
        {
            get { return "Archiver Agent Diagnostic Service Description"; }
        }

        /// <summary>
        /// Event raised when a tool has finished.
        /// </summary>
        public event EventHandler<DiagnosticToolCompletedEventArgs> Completed;

        /// <summary>
        /// Event raised when the tool's progress has changed.
        /// </summary>
        public event EventHandler<DiagnosticToolProgressEventArgs> ProgressUpdated;

        /// <summary>
        /// Called when tool is completed.
        /// </summary>
        private void OnToolCompleted(object sender, DiagnosticToolCompletedEventArgs e)
        {
            // The args' Id is always overwritten with this agent's tool id, whatever the tool put
            // there, so listeners see the service id and tell tools apart by SessionId.
            e.Id = DiagnosticToolId;
            IDiagnosticTool tool = sender as IDiagnosticTool;
            // Cleanup happens only when the sender is a diagnostic tool. The handlers are detached
            // and the session entry is removed, so a finished tool receives no further forwarding
            // and its session id is no longer found by Start or Stop. When the sender is the agent
            // itself, as in the catch blocks of Start and Stop, the session id already set by the
            // caller is kept.
            if (tool != null)
            {
                e.SessionId = tool.SessionId;
                tool.Completed -= OnToolCompleted;
                tool.ProgressUpdated -= OnToolProgressUpdated;
                m_tools.Remove(tool.SessionId);
            }
            // The event is checked for subscribers before it is raised, so completion with no
            // listeners does nothing beyond the cleanup above.
            if (Completed != null)
            {
                Completed(this, e);
            }
        }

        /// <summary>
        /// Called when tool progress is updated.
        /// </summary>
        private void OnToolProgressUpdated(object sender, DiagnosticToolProgressEventArgs e)
        {
            // Works like OnToolCompleted: it stamps the service id and, when possible, the tool's
            // session id. It does no unregistering, because progress does not end a session.
            e.Id = DiagnosticToolId;
            IDiagnosticTool tool = sender as IDiagnosticTool;
            if (tool != null)
            {
                e.SessionId = tool.SessionId;
            }

            if (ProgressUpdated != null)
            {
                // Progress is raised again through the agent's own event, so subscribers only need
                // to listen to the agent and not to each tool.
                ProgressUpdated(this, e);
            }
        }

        /// <summary>
        /// Initializes the Diagnostic Tool Service.
        /// </summary>
        /// <param name="toolDescriptor">Type of tool to instantiate.</param>
        /// <param name="sessionId">Id of session for the new tool instance.</param>
        /// <param name="outputFolder">Output folder for the new tool instance.</param>
        public void Initialize(DiagnosticToolDescriptor toolDescriptor, string sessionId, string outputFolder)
        {
            // Every call creates an ArchiverAgentDiagnosticTool, whatever the descriptor holds.
            // Only the descriptor's execution parameters are passed on.
            ArchiverAgentDiagnosticTool tool = new ArchiverAgentDiagnosticTool();
            if (tool != null)
            {
                // The log folder from the archiver configuration and the cache path from Settings
                // are set before Initialize runs, so the tool has both paths when it initializes.
                tool.ArchiverLogsPath = m_archiverConfig.LogFolder;
                tool.ArchiverCachePath = Settings.CachePath;
                // The tool is registered under the caller's session id before it is initialized.
                // Its event handlers are attached only after Initialize returns, so progress or
                // completion raised during Initialize is not forwarded.
                m_tools.Add(sessionId, tool);
                tool.Initialize(sessionId, toolDescriptor.ExecutionParameters, outputFolder);
                tool.ProgressUpdated += OnToolProgressUpdated;
                tool.Completed += OnToolCompleted;
            }
            else
            {
                throw new ArgumentException("Type specified is not a valid tool.", "toolDescriptor");
            }
        }

        /// <summary>
        /// Starts the Diagnostic tool with the specified Session Id.
        /// </summary>
        /// <param name="sessionId">Diagnostic tool session Id to start.</param>
        public void Start(string sessionId)
        {

            try
            {
                IDiagnosticTool tool = null;
                // An unknown session id, or a null entry, is ignored without error, and the tool
                // is only started if it was registered by Initialize.
                if (m_tools.TryGetValue(sessionId, out tool) && tool != null)
                {
                    tool.Start();
                }
            }
            catch (Exception ex)
            {
                // A start failure is reported as a completion that carries the exception. Because
                // the agent is passed as sender, OnToolCompleted keeps the session id set here but
                // does not unregister the tool.
                DiagnosticToolCompletedEventArgs eventArgs = new DiagnosticToolCompletedEventArgs(ex);
                eventArgs.SessionId = sessionId;
                OnToolCompleted(this, eventArgs);
            }
        }

        /// <summary>
        /// Stops the Diagnostic tool with the specified Session Id.
        /// </summary>
        /// <param name="sessionId">Diagnostic tool session Id to stop.</param>
        /// <param name="userCancellation">Indicates if the cancel was called by the user</param>
        public void Stop(string sessionId, bool userCancellation)
        {
            try
            {
                IDiagnosticTool tool = null;
                // As with Start, a session id that is not in m_tools is silently ignored.
                if (m_tools.TryGetValue(sessionId, out tool) && tool != null)
                {
                    tool.Stop(userCancellation);
                    // On a user cancellation the tool stays registered and keeps its handlers, so
                    // a later Completed event from the tool still passes through OnToolCompleted,
                    // which unregisters it. Any other stop detaches the handlers and removes the
                    // tool at once, so nothing it raises afterwards reaches the agent's listeners.
                    if (!userCancellation)
                    {
                        tool.Completed -= OnToolCompleted;
                        tool.ProgressUpdated -= OnToolProgressUpdated;
                        m_tools.Remove(tool.SessionId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while stopping are reported the same way as start failures, as a
                // completion carrying the exception under the requested session id.
                DiagnosticToolCompletedEventArgs eventArgs = new DiagnosticToolCompletedEventArgs(ex);
                eventArgs.SessionId = sessionId;
                OnToolCompleted(this, eventArgs);
            }
        }

        #endregion

        #region Events


        /// <summary>
        /// Event triggered for disk usage, used by remote server
        /// </summary>
        public event EventHandler<Lantedor.Data.AvailableDiskSpaceEventArgs> AvailableDiskSpace;


        /// <summary>
        /// Event triggered when the blocking of a camera is changed
        /// </summary>
        public event EventHandler<BlockingStateChangedArgs> BlockingStateChanged;

        /// <summary>
        /// Event triggered for use by local or remote DMS    
        /// </summary>
        public event EventHandler<DatabaseNotificationEventArgs> DatabaseNotificationReceived;

        /// <summary>
        /// Event triggered for disk usage, used by remote server
        /// </summary>
        public event EventHandler<Lantedor.Data.DatabaseUsageEventArgs> DatabaseUsage;

        /// <summary>
        /// Raised to inform of the deletion status of dead local ghost files
        /// </summary>
        public event EventHandler<DeadGhostsFoundEventArgs> DeadGhostsFound;

        /// <summary>
        /// Event triggered by the archiver to get important health monitoring updates, used by the archiver monitor
        /// Also used by the fail over fct
        /// </summary>
        public event EventHandler<Lantedor.Archiver.Entities.HealthMonitoringArgs> HealthMonitoring;


        /// <summary>
        /// Raised to inform of multicast assignation
        /// </summary>
        public event EventHandler<MulticastAssignationEventArgs> MulticastAssigned;

        /// <summary>
        /// New trickling status
        /// </summary>
        public event EventHandler<TransferStatusHealthEventArgs> TransferStatusHealthEvent;

        /// <summary>
        /// Raised when a stream request failed
        /// </summary>
        public event EventHandler<StreamRequestFailedEventArgs> StreamRequestFailed;
        #endregion
    }

    #endregion
}
