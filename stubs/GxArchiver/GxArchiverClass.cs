// Stand-in for the COM recording engine (not here): a plain engine that keeps the configuration
// it is given, which encoders it is told to record, and answers its status. It records nothing
// to disk by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Archiver.Entities
{
    /// <summary>The recording engine as the agent drives it.</summary>
    public interface IGxArchiver
    {
        void Initialize(IArchiverConfig config);
        void UpdateConfiguration(IArchiverConfig config);
        void StartRecording(Guid encoderId);
        void StopRecording(Guid encoderId);
        bool IsRecording(Guid encoderId);
        string GetStatus();
        void Shutdown();
    }

    public class GxArchiverClass : IGxArchiver
    {
        private readonly object m_lock = new object();
        private readonly HashSet<Guid> m_recording = new HashSet<Guid>();
        private IArchiverConfig m_config;
        private string m_xml;

        public void Initialize(IArchiverConfig config)
        {
            UpdateConfiguration(config);
        }

        public void UpdateConfiguration(IArchiverConfig config)
        {
            if (config == null) throw new ArgumentNullException("config");
            lock (m_lock)
            {
                m_config = config;
                m_xml = config.ArchiverXmlConfiguration;
            }
        }

        public void StartRecording(Guid encoderId)
        {
            lock (m_lock)
            {
                if (m_config == null) throw new InvalidOperationException("The engine is not initialized.");
                m_recording.Add(encoderId);
            }
        }

        public void StopRecording(Guid encoderId)
        {
            lock (m_lock) m_recording.Remove(encoderId);
        }

        public bool IsRecording(Guid encoderId)
        {
            lock (m_lock) return m_recording.Contains(encoderId);
        }

        public string GetStatus()
        {
            lock (m_lock)
            {
                if (m_config == null) return "NotInitialized";
                return string.Format("Running agent={0} configBytes={1} recording={2}", m_config.AgentId, m_xml == null ? 0 : m_xml.Length,
                    string.Join(",", m_recording.OrderBy(x => x)));
            }
        }

        public void Shutdown()
        {
            lock (m_lock)
            {
                m_recording.Clear();
                m_config = null;
            }
        }
    }
}
