/*
 * Builds a diagnostic report for an exception that reached the AccessManager and hands it to the
 * shared email logger. Each call to TraceException first increments a counter shared by all
 * instances, then, for a non-null exception, gathers thread, assembly, executable, machine and
 * process figures into a text block. That block becomes the trace entry's detailed message, with
 * the exception text last. The role guid given at construction is the only instance state and tags
 * the report header. Any failure while gathering or logging is swallowed, so reporting never
 * throws to the caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.EmailBehaviors;
using Lantedor.Diagnostics.Performance;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// Traces exceptions that escaped the AccessManager, with process and machine details
    /// </summary>
    internal class SendExceptionsViaEmail
    {
        /// <summary>
        /// Printed in braces format ("B") in the first line of each report.
        /// </summary>
        private readonly Guid m_roleEntityGuid;
        /// <summary>
        /// Static, so one counter is opened for the type and every instance increments it; the
        /// increment below tolerates a null counter.
        /// </summary>
        internal static readonly NumberOfPerformanceCounter s_exceptionsEscaped = Define.PerformanceCounters.AccessManager.ExceptionsEscapedCount.Open<NumberOfPerformanceCounter>("AccessManager", true);

        public SendExceptionsViaEmail(Guid roleEntityGuid)
        {
            m_roleEntityGuid = roleEntityGuid;
        }

        /// <summary>
        /// With an empty message, the summary line starts directly with " - AccessManager
        /// exception: ...".
        /// </summary>
        internal void TraceException(Exception x)
        {
            TraceException(x, String.Empty);
        }

        /// <summary>
        /// Traces the exception out to the applicaiton log and email.
        /// </summary>
        /// <param name="x">The exception object.</param>
        /// <param name="message">An exception message that will be traced out.</param>
        public void TraceException(Exception x, string message)
        {
            // Increment the performance counter
            s_exceptionsEscaped?.Increment();

            // Everything below sits inside the catch-all, so a failing property or file read drops
            // the whole report rather than throwing.
            try
            {
                // The counter has already been incremented, so calls with a null exception are
                // still counted.
                if (x == null) return; // Exception is allowed to be empty

                // A null or empty thread name shows as "Unknown" in the summary message.
                String thread = Thread.CurrentThread.Name;

                if (string.IsNullOrEmpty(thread))
                    thread = "Unknown";

                // GetEntryAssembly can return null; the assembly line then prints "--".
                Assembly entry = Assembly.GetEntryAssembly();
                Process process = Process.GetCurrentProcess();

                StringBuilder builder = new StringBuilder();
                // The executable file's creation time, printed in general ("G") format for the
                // current culture.
                DateTime creationTime = File.GetCreationTime(Application.ExecutablePath);
                builder.AppendFormat("Exception occurred in application {0} ({1})\n", "AccessManagerRole", m_roleEntityGuid.ToString("B"));
                builder.Append("-------------------------------------------------------------------------------\n");
                builder.AppendFormat("Assembly: {0}\n", entry != null ? entry.FullName : "--");
                builder.AppendFormat("Executable: {0} ({1})\n", Application.ExecutablePath, creationTime.ToString("G"));
                builder.AppendFormat("Product name: {0}\n", Application.ProductName);
                builder.AppendFormat("Product version: {0}\n", Application.ProductVersion);
                builder.AppendFormat("Culture: {0}\n", CultureInfo.CurrentCulture.DisplayName);
                builder.AppendFormat("Operating system: {0}\n", Environment.OSVersion);
                builder.AppendFormat("CLR version: {0}\n", Environment.Version);
                builder.AppendFormat("Machine name: {0}\n", Environment.MachineName);
                builder.AppendFormat("Processor count: {0}\n", Environment.ProcessorCount);
                builder.AppendFormat("Visual styles: {0}\n", Application.RenderWithVisualStyles);

                // Environment.WorkingSet is the process working set in bytes, shown under the
                // "Physical memory" label.
                builder.AppendFormat("Physical memory: {0}\n", Environment.WorkingSet);
                builder.AppendFormat("Process name: {0}\n", process.ProcessName);
                builder.AppendFormat("Process priority: {0}\n", process.PriorityClass);
                builder.AppendFormat("Thread count: {0}\n", process.Threads.Count);
                builder.AppendFormat("Handle count: {0}\n", process.HandleCount);
                builder.AppendFormat("CPU time: {0}\n", process.TotalProcessorTime);
                builder.Append("-------------------------------------------------------------------------------\n");
                // The exception's ToString, which includes its type, message and stack trace,
                // comes last after the separator.
                builder.AppendFormat("Exception:\n{0}", x);

                // Message holds the one-line summary, DetailedMessage the full block, and the
                // exception object is attached as well.
                var traceEntry = new TraceEntry
                {
                    Message = message + $" - AccessManager exception: {x.Message} in thread {thread} for {"AccessManagerRole"}",
                    DetailedMessage = builder.ToString(),
                    Exception = x,
                };

                // Being forced to trace exceptions out to the computer's application log via its EmailLogger.
                Sentinel.Common.Config.Diagnostic.EmailLogger.Instance.TraceError(traceEntry);
            }
            catch (Exception)
            {
                // We don't really care if the exception sending fails we just make sure nothing goes boom
                // because of reporting the exception
            }
        }
    }
}
