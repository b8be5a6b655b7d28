/*
 * Restarts gateway tasks on a VertX unit through a one-time-assigned API wrapper. Restart requests
 * are collected in a shared set, then filtered by board type, synchronization mode and blackout
 * configuration. A commit orders the remaining tasks and restarts them one by one under a commit
 * lock. Each success is removed from the persisted task set and reported through FireTaskStarted.
 * The keep-alive callback is pinged with a five-minute window before, during and after the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel;
using Lantedor.Diagnostics.Logging;
using Lantedor.AccessControl.Extensions.HID.VertX.Common;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure
{
    internal class TaskManager : TaskManagerBase
    {
        /// <summary>
        /// Holds the concrete wrapper behind VertxManager and is set at most once by that
        /// property's setter.
        /// </summary>
        private VertXApiWrapper m_vertxManager;
        private ICommunicationClient m_communicationClient;

        public override VertXApiBase VertxManager
        {
            get { return m_vertxManager; }
            // Write-once: the first non-null value is kept and every later assignment is ignored.
            // A value that is not a VertXApiWrapper makes the cast throw InvalidCastException.
            set
            {
                if (m_vertxManager == null && value != null)
                {
                    m_vertxManager = (VertXApiWrapper)value;
                }
            }
        }

        public TaskManager(string shortMac, ILogger logger, ICommunicationClient communicationClient)
        {
            if (communicationClient == null)
            {
                throw new ArgumentNullException("communicationClient cannot be null");
            }
            m_ShortMac = shortMac;
            m_logger = logger;
            m_communicationClient = communicationClient;
        }

        protected override void RegisterTaskRestartRequest(GatewayTask task)
        {
            // Requests are added under a lock on the request set, so concurrent registrations do
            // not corrupt it.
            lock (m_requestTaskRestarts)
            {
                if (task == GatewayTask.TCP_SOCKET_MONITOR || task == GatewayTask.TCP_SOCKET_MANAGER)
                {
                    // On EH400 both TCP tasks are added to the persisted and requested sets,
                    // whichever of the two was asked for.
                    if (m_unitType == BoardType.EH400) // need to restart both EH400 tcp tasks to get connections restored
                    {
                        m_persistedOriginalTasks.Add(GatewayTask.TCP_SOCKET_MONITOR);
                        m_persistedOriginalTasks.Add(GatewayTask.TCP_SOCKET_MANAGER);
                        m_requestTaskRestarts.Add(GatewayTask.TCP_SOCKET_MONITOR);
                        m_requestTaskRestarts.Add(GatewayTask.TCP_SOCKET_MANAGER);
                    }
                }
                // The lookup entry for the requested task copies its tasks into the request set,
                // so each request can bring in more than the named task.
                s_taskLookup[task].CopyTasksInto(m_requestTaskRestarts);
            }
        }

        public override bool CommitTaskRestarts(Action<TimeSpan> keepAlive, out bool rs485_0WasRestarted)
        {
            // Pinged before filtering and before each task, so a long commit stays within a
            // five-minute window.
            keepAlive(TimeSpan.FromMinutes(5));
            rs485_0WasRestarted = false;
            // Filtering runs first, so unsupported or blacked-out tasks never reach ordering or
            // the sanity checks.
            FilterUnNeededTaskRestart(m_requestTaskRestarts);

            List<GatewayTask> orderedRestartList = GetOrderedRestartList();
            PerformSanityChecks(orderedRestartList);
            // Nothing left to restart counts as success without taking the commit lock.
            if (!orderedRestartList.Any())
            {
                return true;
            }
            GetInclusiveListOfAllTasks(orderedRestartList);

            lock (m_lockCommit)
            {
                TraceDebug(() =>
                {
                    // Builds the list lazily for the debug trace. For example, [A, B] becomes "A,
                    // B, " and the trailing ", " is cut to give "A, B". An empty list gives
                    // "None".
                    var taskRestartsCsv = orderedRestartList.Aggregate(string.Empty,
                        (a, c) => a + string.Format("{0}, ", c), (a) => (a == string.Empty ? "None" : a.Substring(0, a.Length - 2)));
                    return string.Format("Performing VertX tasks commit restarting tasks: {0}", taskRestartsCsv);
                });

                bool success = true;
                foreach (GatewayTask task in orderedRestartList)
                {
                    keepAlive(TimeSpan.FromMinutes(5));
                    VertXTask t = s_taskLookup[task];
                    Trace("Restarting {0} task", t.FriendlyName);
                    // LOAD_COMPLETED is logged like the other tasks but never sent to the API.
                    if (task != GatewayTask.LOAD_COMPLETED) // Denotes an empty task
                    {
                        // The flag is set before the restart call, so it reads true even if the
                        // TCP_SOCKET_MONITOR restart then fails.
                        if (task == GatewayTask.TCP_SOCKET_MONITOR)
                        {
                            rs485_0WasRestarted = true;
                        }

                        int errorCode;
                        var result = VertxManager.RestartTask(task, out errorCode);
                        // A failure only clears the overall result. The loop still goes on with
                        // the remaining tasks, and the failed task stays in the persisted set.
                        if (result != VertXApiBase.RestartTaskResult.SUCCESS)
                        {
                            Trace("ERROR Task {0} could not be restarted.  RestartTask returned: {1}, with error code: {2}.", task, result, errorCode);
                            success = false;
                        }
                        else
                        {
                            m_persistedOriginalTasks.Remove(task);
                            FireTaskStarted(task);
                        }
                    }
                }
                keepAlive(TimeSpan.FromMinutes(5));
                return success;
            }
        }

        /// <summary>
        /// Restarting through the API needs both the configuration switch and a connected manager.
        /// A null manager yields false.
        /// </summary>
        protected bool UseVertxAPIToRestartTasks()
        {
            if (!VertXConfiguration.Config.UseVertxApiToRestartTasks)
                return false;
            else
                return VertxManager != null && VertxManager.IsConnected;
        }

        protected override void FilterUnNeededTaskRestart(ISet<GatewayTask> tasksToRestart)
        {
            // When the API path is not available, TCP_SOCKET_MONITOR is dropped for V1000 boards
            // and for boards of unknown type.
            if (!UseVertxAPIToRestartTasks())
            {
                if (!m_unitType.HasValue || m_unitType == BoardType.V1000)
                {
                    if (tasksToRestart.Remove(GatewayTask.TCP_SOCKET_MONITOR))
                    {
                        m_persistedOriginalTasks.Remove(GatewayTask.TCP_SOCKET_MONITOR);
                        TraceDebug(() => string.Format("Removed task {0} because EH400 doesn't support it.", GatewayTask.TCP_SOCKET_MONITOR));
                    }
                }
            }

            // A board type of null also differs from EH400 here, so an unknown unit loses
            // TCP_SOCKET_MANAGER as well.
            if (m_unitType != BoardType.EH400)
            {
                if (tasksToRestart.Remove(GatewayTask.TCP_SOCKET_MANAGER))
                {
                    m_persistedOriginalTasks.Remove(GatewayTask.TCP_SOCKET_MANAGER);
                    TraceDebug(() => string.Format("Removed task {0} because it is only supported by V1000.", GatewayTask.TCP_SOCKET_MANAGER));
                }
            }

            // A requested DB_TMP_INDEX drops DB_DISTRIBUTION and DB_INDEX unless synchronization
            // info exists with the Database type.
            if (tasksToRestart.Contains(GatewayTask.DB_TMP_INDEX))
            {
                //if not data synchronization will rebuild the database and will handle the restart of the task on 16 to 14+2
                if (SynchronizationInfo == null || SynchronizationInfo.SynchronizationType != VertXConstants.SynchronizationTypes.Database)
                {
                    if (tasksToRestart.Remove(GatewayTask.DB_DISTRIBUTION))
                    {
                        m_persistedOriginalTasks.Remove(GatewayTask.DB_DISTRIBUTION);
                        TraceDebug(() => string.Format("Removed task {0} because db pre-index is requested.", GatewayTask.DB_DISTRIBUTION));
                    }
                    if (tasksToRestart.Remove(GatewayTask.DB_INDEX))
                    {
                        m_persistedOriginalTasks.Remove(GatewayTask.DB_INDEX);
                        TraceDebug(() => string.Format("Removed task {0} because db pre-index is requested.", GatewayTask.DB_INDEX));
                    }
                }
            }

            FilterFakeTasks(m_requestTaskRestarts);

            // Verify in case blackout coverage is active, no tasks that must not be restarted ar left in the list
            // This is needed as if items are persisted and we are in a blackout period, we must wait for the next blackout window.
            if (VertXConfiguration.Config.IsIOLinkerRestartBlackoutInCoverage(m_ShortMac))
            {
                // Each removal also clears the task from the persisted set, so it is not kept for
                // a later commit.
                if (tasksToRestart.Remove(GatewayTask.IO_LINKER))
                {
                    m_persistedOriginalTasks.Remove(GatewayTask.IO_LINKER);
                    TraceDebug(() => string.Format("Removed task {0} because blackout coverage is in effect for the restart of this task.", GatewayTask.IO_LINKER));
                }
            }
        }

        /// <summary>
        /// Every trace from this class goes out at debug level through the logger passed to the
        /// constructor.
        /// </summary>
        protected override void Trace(string format, params object[] arguments)
        {
            m_logger.TraceDebug(format, arguments);
        }
    }
}
