/*
 * Tracks worker threads by id and feeds a keep-alive for each into a ResponsivenessWatcher,
 * raising UnresponsivenessDetected when a watch times out. The first PingThread for an id
 * registers a watch named from the id and description with the current ThreadTimeout; later pings
 * only refresh the last-ping time and keep that watch alive. The two dictionaries share keys and
 * change together under a lock on m_subscribedThread, which also guards rebuilding the inner
 * watcher in Reset. When the watchdog section disables the watcher or a debugger is attached, a
 * timeout is logged and the watch is added back instead of being forwarded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using Lantedor.Archiver.Common;
using Lantedor.Configuration;
using Lantedor.Configuration.Core;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.Synergis.Configuration.Settings.Sections;

namespace Lantedor.Archiver
{
    public class OmnicastArchiverResponsivenessWatcher : IDisposable
    {
        private ILogger m_logger;
        public int ThreadTimeout { get; set; }

        /// <summary>
        /// Last ping time per thread id, also used as the lock object for all subscription state;
        /// its keys must always match m_subscribedThreadName.
        /// </summary>
        private readonly Dictionary<int, DateTime> m_subscribedThread;
        /// <summary>
        /// Watch name per thread id, fixed at first subscription, so later pings with another
        /// description keep the original name.
        /// </summary>
        private readonly Dictionary<int, string> m_subscribedThreadName;
        private ResponsivenessWatcher m_responsivenessWatcher;
        private SectionContainer<WatchdogSection> m_watchdogSectionContainer;

        public bool IsDisposed { get; private set; }

        public event EventHandler<ResponsivenessDetectionEventArgs> UnresponsivenessDetected;

        public OmnicastArchiverResponsivenessWatcher(IInstanceLogger serviceLogger)
        {
            Guard.ArgumentNotNull(serviceLogger, "serviceLogger");

            m_watchdogSectionContainer = GlobalConfigurationManager.Instance.GetSectionContainer<WatchdogSection>("LantedorWatchdog");

            m_responsivenessWatcher = new ResponsivenessWatcher();
            m_responsivenessWatcher.UnresponsivenessDetected += OnUnresponsivenessDetected;
            m_subscribedThread = new Dictionary<int, DateTime>();
            m_subscribedThreadName = new Dictionary<int, string>();
            m_logger = GlobalLogManager.CreateInstanceLogger(this, serviceLogger.Name);
            // Existing watches keep the timeout they were added with, so changing ThreadTimeout
            // later affects only threads subscribed afterwards.
            ThreadTimeout = ArchiverAgentConfiguration.Default.ThreadTimeout;
            m_logger.TraceDebug("OmnicastArchiverResponsivenessWatcher created with time out of " + ThreadTimeout + " ms.");
        }

        private void OnUnresponsivenessDetected(object sender, ResponsivenessDetectionEventArgs e)
        {
            // The watchdog section is read at each detection rather than once at construction.
            if (!m_watchdogSectionContainer.Section.ResponsivenessWatcherEnabled || Debugger.IsAttached)
            {
                m_logger.TraceWarning("Unresponsiveness of more than {0} ms detected on thread {1}. Shutdown skipped.", e.TimeoutValue, e.WatchName);
                // The watch is added back under the same name and timeout before returning, so
                // subscribers never see this detection.
                m_responsivenessWatcher?.AddWatch(e.WatchName, e.TimeoutValue);
                return;
            }

            UnresponsivenessDetected?.Invoke(this, e);
        }

        public void PingThread(int threadId, string description)
        {
            lock (m_subscribedThread)
            {
                // Subscribing first guarantees that GetWatchName below finds an entry for this id.
                SubscribeThreadId(threadId, description);

                if (m_logger.IsPerformanceEnabled)
                {
                    m_logger.TracePerformance("PingThread {0}", GetWatchName(threadId));
                }

                m_responsivenessWatcher.KeepAlive(GetWatchName(threadId));
            }
        }

        public void Reset()
        {
            lock (m_subscribedThread)
            {
                m_logger.TraceDebug("OmnicastResponsivenessWatcher reset");
                m_subscribedThread.Clear();
                m_subscribedThreadName.Clear();

                // Detaching before disposal stops the old watcher calling back; the new one starts
                // with no watches, so each thread registers again on its next ping.
                m_responsivenessWatcher.UnresponsivenessDetected -= OnUnresponsivenessDetected;
                m_responsivenessWatcher.Dispose();
                m_responsivenessWatcher = new ResponsivenessWatcher();
                m_responsivenessWatcher.UnresponsivenessDetected += OnUnresponsivenessDetected;
            }
        }

        public void UnsubscribeThread(int threadId)
        {
            lock (m_subscribedThread)
            {
                if (m_subscribedThread.ContainsKey(threadId))
                {
                    string watchName = m_subscribedThreadName[threadId];
                    // The stored name is used, not one rebuilt from a description, because only
                    // the name from first subscription matches the registered watch.
                    m_responsivenessWatcher.RemoveWatch(GetWatchName(threadId));
                    m_subscribedThread.Remove(threadId);
                    m_subscribedThreadName.Remove(threadId);
                    m_logger.TraceDebug("Responsiveness unsubscription from thread {0} - {1}", threadId, watchName);
                }
                else
                {
                    m_logger.TraceWarning("Tried to unsubscribe a non subscribed thread " + threadId + " from responsiveness.");
                }
            }
        }

        private static string BuildWatchName(int threadId, string description)
        {
            // Example: thread id 42 with description "Reader" gives "OmnicastArchiver 42_Reader".
            return string.Concat("OmnicastArchiver ", threadId, "_", description);
        }

        private string GetWatchName(int threadId)
        {
            // Throws KeyNotFoundException for an id that is not subscribed, so callers subscribe
            // or check first.
            return m_subscribedThreadName[threadId];
        }

        private void SubscribeThreadId(int threadId, string description)
        {
            // The monitor is re-entrant, so taking it again when called from PingThread, which
            // already holds it, does not block.
            lock (m_subscribedThread)
            {
                if (!m_subscribedThread.ContainsKey(threadId))
                {
                    string watchName = BuildWatchName(threadId, description);
                    m_responsivenessWatcher.AddWatch(watchName, ThreadTimeout);
                    m_subscribedThread.Add(threadId, DateTime.Now);
                    m_subscribedThreadName.Add(threadId, watchName);
                    m_logger.TraceDebug("Responsiveness subscription from thread {0} - {1}", threadId, watchName);
                }
                else
                {
                    // An already subscribed id only gets its ping time updated; the description
                    // argument is ignored.
                    m_subscribedThread[threadId] = DateTime.Now;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (m_responsivenessWatcher != null)
                    {
                        // After the field is set to null, the ?. in OnUnresponsivenessDetected
                        // skips the re-add for any late detection.
                        m_responsivenessWatcher.UnresponsivenessDetected -= OnUnresponsivenessDetected;
                        m_responsivenessWatcher.Dispose();
                        m_responsivenessWatcher = null;
                    }
                    m_logger?.Dispose();
                }
                // Indicate that the instance has been disposed.    
                IsDisposed = true;
            }
        }

        #endregion

        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "ArchiverResponsiveness", Description = "Display the archiver agent responsiveness status")]
        public string DisplayResponsiveness()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Thread\t\t\tLast Ping time");
            foreach (KeyValuePair<int, DateTime> pair in m_subscribedThread)
            {
                string watchName = m_subscribedThreadName[pair.Key];
                // One row per thread: id padded to four digits (7 becomes 0007), last ping time,
                // time elapsed since then, and watch name.
                sb.AppendFormat("{0:0000}\t\t\t{1}\t({2})\t\t{3}\r\n", pair.Key, pair.Value, (DateTime.Now - pair.Value).ToString(), watchName);
            }
            return sb.ToString();
        }
    }
}
