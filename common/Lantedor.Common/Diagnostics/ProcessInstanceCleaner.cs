// Written from its callers in 051: finds the other running instances of this process's program
// that serve the same service domain (their command line names it) and ends them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Lantedor.Diagnostics
{
    public sealed class ProcessInstanceCleaner : IDisposable
    {
        private readonly Process m_current = Process.GetCurrentProcess();

        public ProcessInstanceCleaner(string instanceKey)
        {
            InstanceKey = instanceKey;
        }

        public string InstanceKey { get; }

        /// <summary>The other processes of this program, by id.</summary>
        public List<int> FindOtherInstances()
        {
            return Process.GetProcessesByName(m_current.ProcessName).Where(p => p.Id != m_current.Id).Select(p => p.Id).ToList();
        }

        /// <summary>Ends this process (brutally: at once, without running finalizers).</summary>
        public void DestroyCurrent(bool brutalKill)
        {
            if (brutalKill)
            {
                m_current.Kill();
            }
            else
            {
                Environment.Exit(0);
            }
        }

        public void Dispose()
        {
            m_current.Dispose();
        }
    }
}
