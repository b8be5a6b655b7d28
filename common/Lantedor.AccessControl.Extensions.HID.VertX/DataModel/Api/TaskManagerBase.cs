using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>
    /// Collects the gateway tasks that configuration changes require to restart and restarts them in
    /// order when committed. Requests not yet carried out are kept (persisted) for the next commit.
    /// </summary>
    public abstract class TaskManagerBase
    {
        /// <summary>Every task and the ones that restart with it, in restart order.</summary>
        protected static readonly Dictionary<GatewayTask, VertXTask> s_taskLookup = new Dictionary<GatewayTask, VertXTask>
        {
            { GatewayTask.DB_TMP_INDEX, new VertXTask(GatewayTask.DB_TMP_INDEX, "database pre-index", 1) },
            { GatewayTask.DB_INDEX, new VertXTask(GatewayTask.DB_INDEX, "database index", 2, GatewayTask.DB_DISTRIBUTION) },
            { GatewayTask.DB_DISTRIBUTION, new VertXTask(GatewayTask.DB_DISTRIBUTION, "database distribution", 3) },
            { GatewayTask.IO_LINKER, new VertXTask(GatewayTask.IO_LINKER, "IO linker", 4) },
            { GatewayTask.TCP_SOCKET_MANAGER, new VertXTask(GatewayTask.TCP_SOCKET_MANAGER, "TCP socket manager", 5) },
            { GatewayTask.TCP_SOCKET_MONITOR, new VertXTask(GatewayTask.TCP_SOCKET_MONITOR, "TCP socket monitor", 6) },
            { GatewayTask.RemoteSysLog, new VertXTask(GatewayTask.RemoteSysLog, "remote syslog", 7) },
            { GatewayTask.LOAD_COMPLETED, new VertXTask(GatewayTask.LOAD_COMPLETED, "load completed", 8) },
        };

        protected readonly object m_lockCommit = new object();
        protected readonly HashSet<GatewayTask> m_requestTaskRestarts = new HashSet<GatewayTask>();
        protected ISet<GatewayTask> m_persistedOriginalTasks = new HashSet<GatewayTask>();
        protected string m_ShortMac;
        protected ILogger m_logger;
        protected BoardType? m_unitType;

        /// <summary>A task restarted by a commit.</summary>
        public event Action<GatewayTask> OnTaskStarted;

        public abstract VertXApiBase VertxManager { get; set; }

        public Version FirmwareVersion { get; set; }

        /// <summary>The gateway's type, which decides what tasks it runs.</summary>
        public BoardType? UnitType
        {
            get { return m_unitType; }
            set { m_unitType = value; }
        }

        /// <summary>The synchronization under way, if any (a database one rebuilds the index itself).</summary>
        public SynchronizationInfo SynchronizationInfo { get; set; }

        /// <summary>Queues the tasks (and the ones that restart with them); the set given keeps them until restarted.</summary>
        public void RegisterTaskRestartRequest(ISet<GatewayTask> tasks)
        {
            m_persistedOriginalTasks = tasks;
            foreach (var task in tasks.ToList())
                RegisterTaskRestartRequest(task);
        }

        public bool CommitTaskRestarts()
        {
            bool rs485Restarted;
            return CommitTaskRestarts(_ => { }, out rs485Restarted);
        }

        protected abstract void RegisterTaskRestartRequest(GatewayTask task);

        public abstract bool CommitTaskRestarts(Action<TimeSpan> keepAlive, out bool rs485_0WasRestarted);

        protected abstract void FilterUnNeededTaskRestart(ISet<GatewayTask> tasksToRestart);

        protected abstract void Trace(string format, params object[] arguments);

        /// <summary>The queued tasks in restart order; they leave the queue.</summary>
        protected List<GatewayTask> GetOrderedRestartList()
        {
            lock (m_requestTaskRestarts)
            {
                var ordered = m_requestTaskRestarts.OrderBy(t => s_taskLookup[t].Order).ToList();
                m_requestTaskRestarts.Clear();
                return ordered;
            }
        }

        /// <summary>A restart list names each task once.</summary>
        protected void PerformSanityChecks(List<GatewayTask> orderedRestartList)
        {
            if (orderedRestartList.Distinct().Count() != orderedRestartList.Count)
                throw new InvalidOperationException("A task is named twice in the restart list");
        }

        /// <summary>Adds to the list the tasks that restart with those in it, in order.</summary>
        protected void GetInclusiveListOfAllTasks(List<GatewayTask> orderedRestartList)
        {
            var all = new HashSet<GatewayTask>();
            foreach (var task in orderedRestartList)
                s_taskLookup[task].CopyTasksInto(all);
            orderedRestartList.Clear();
            orderedRestartList.AddRange(all.OrderBy(t => s_taskLookup[t].Order));
        }

        /// <summary>Drops the tasks that the gateway does not run (LOAD_COMPLETED marks the end only).</summary>
        protected void FilterFakeTasks(ISet<GatewayTask> tasks)
        {
            if (tasks.Count == 1 && tasks.Contains(GatewayTask.LOAD_COMPLETED))
                tasks.Clear();
        }

        protected void FireTaskStarted(GatewayTask task)
        {
            OnTaskStarted?.Invoke(task);
        }

        protected void TraceDebug(Func<string> message)
        {
            if (m_logger != null && m_logger.IsDebugEnabled)
                m_logger.TraceDebug(message());
        }
    }
}
