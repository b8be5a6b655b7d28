// Written from its callers in 051: a diagnostic tool runs its steps in order on a worker thread,
// reports each step's outcome, collects files into its output folder and lists them in its manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Diagnostics;

namespace Lantedor.Diagnostics.Common
{
    /// <summary>
    /// Subclasses fill diagnosticMethodList in LoadDiagnosticToolSteps. Initialize must run before
    /// Start because it is the only place that loads the steps. Since it clears the list first,
    /// calling Initialize again never duplicates steps.
    /// </summary>
    public abstract class DiagnosticToolBase : IDiagnosticTool
    {
        /// <summary>
        /// The list's order is the run order; Run indexes it on the worker thread without a lock.
        /// </summary>
        protected readonly List<Func<DiagnosticToolProgressReport>> diagnosticMethodList = new List<Func<DiagnosticToolProgressReport>>();
        protected readonly Manifest m_manifest = new Manifest();
        protected ILogger m_logger;
        protected string m_outputFolder;
        /// <summary>
        /// Volatile, so the worker thread sees a Stop made on another thread at its next check
        /// without needing a lock.
        /// </summary>
        private volatile bool m_stopped;

        protected DiagnosticToolBase(string name, string collectorName)
        {
            Name = name;
            CollectorInfo = new CollectorInfo(name, collectorName);
        }

        public string Name { get; }
        public string SessionId { get; private set; }
        public CollectorInfo CollectorInfo { get; }
        public Manifest Manifest => m_manifest;
        public Dictionary<string, string> ExecutionParameters { get; private set; }

        public event EventHandler<DiagnosticToolCompletedEventArgs> Completed;
        public event EventHandler<DiagnosticToolProgressEventArgs> ProgressUpdated;

        public abstract void LoadDiagnosticToolSteps();

        public void Initialize(string sessionId, Dictionary<string, string> executionParameters, string outputFolder)
        {
            SessionId = sessionId;
            // A null parameter set becomes an empty dictionary, so steps can look up keys without
            // a null check.
            ExecutionParameters = executionParameters ?? new Dictionary<string, string>();
            m_outputFolder = outputFolder;
            // CreateDirectory does nothing when the folder already exists, so initializing again
            // into the same folder keeps the files already collected there.
            System.IO.Directory.CreateDirectory(outputFolder);
            diagnosticMethodList.Clear();
            LoadDiagnosticToolSteps();
        }

        public void Start()
        {
            // Reset here so a tool stopped earlier can run again; this also means a Stop made
            // before Start is lost.
            m_stopped = false;
            // A background thread does not keep the process alive, so a run still in progress ends
            // with the process.
            new Thread(Run) { IsBackground = true, Name = Name }.Start();
        }

        public void Stop(bool userCancellation)
        {
            // Only raises the flag: the step in progress finishes, and Run ends as Cancelled
            // before the next step starts.
            m_stopped = true;
        }

        /// <summary>Runs the steps in order; stops after the current step once stopped.</summary>
        public void Run()
        {
            var state = DiagnosticToolState.Success;
            for (int i = 0; i < diagnosticMethodList.Count; i++)
            {
                // Checked before each step only, so a Stop during the last step is never seen and
                // Completed reports Success or Error.
                if (m_stopped)
                {
                    state = DiagnosticToolState.Cancelled;
                    break;
                }
                var report = diagnosticMethodList[i]();
                // An Error step does not end the run: later steps still run, and the final state
                // stays Error unless a later Stop turns it into Cancelled.
                if (report.DiagToolProgressStatus == DiagnosticToolState.Error)
                {
                    state = DiagnosticToolState.Error;
                }
                // Integer percent of steps done. With 3 steps the reports carry 33, 66 and 100
                // (100/3, 200/3 and 300/3, rounded down).
                ProgressUpdated?.Invoke(this, new DiagnosticToolProgressEventArgs(report, (i + 1) * 100 / diagnosticMethodList.Count));
            }
            // Raised on the worker thread. With no steps it is raised at once with Success.
            Completed?.Invoke(this, new DiagnosticToolCompletedEventArgs(state));
        }

        /// <summary>The name its DiagnosticMethod attribute gives the step, else the method's name.</summary>
        protected string GetDiagnosticMethodName(Func<DiagnosticToolProgressReport> method)
        {
            // Reads the attribute from the method the delegate points to, not from the delegate
            // itself.
            var attribute = method.Method.GetCustomAttribute<DiagnosticMethodAttribute>();
            return attribute != null ? attribute.Name : method.Method.Name;
        }
    }
}
