// Stand-in for the COM recording engine (not here): a plain engine that keeps the configuration
// it is given, which encoders it is told to record, and answers its status. The frames it is
// handed for an encoder it records go to one file per encoder and recording under the first
// disk path of its settings XML (<Path>), else the temporary folder, as archive files
// (G64FileWriter in common/Lantedor.Common/Video/IO: "G64S", a header of the encoder, then each
// frame's time, length and data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Video.IO;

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
        void WriteFrame(Guid encoderId, DateTime time, byte[] data);
        IList<string> GetFiles(Guid encoderId);
    }

    public class GxArchiverClass : IGxArchiver
    {
        private readonly object m_lock = new object();
        private readonly HashSet<Guid> m_recording = new HashSet<Guid>();
        private readonly Dictionary<Guid, string> m_currentFiles = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, List<string>> m_files = new Dictionary<Guid, List<string>>();
        private string m_folder;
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
                m_folder = ArchiveFolder(m_xml);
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
            lock (m_lock)
            {
                m_recording.Remove(encoderId);
                m_currentFiles.Remove(encoderId);
            }
        }

        /// <summary>Appends the frame to the encoder's current file; frames of an encoder not recorded are dropped.</summary>
        public void WriteFrame(Guid encoderId, DateTime time, byte[] data)
        {
            lock (m_lock)
            {
                if (!m_recording.Contains(encoderId) || data == null)
                    return;
                string file;
                if (!m_currentFiles.TryGetValue(encoderId, out file))
                {
                    var folder = Path.Combine(m_folder, encoderId.ToString());
                    System.IO.Directory.CreateDirectory(folder);
                    file = Path.Combine(folder, time.ToUniversalTime().Ticks + ".g64");
                    new G64FileWriter(file, new G64FileInfo { CollectionGuid = encoderId, EncoderGuid = encoderId, UsageGuid = StreamingType.Archiving, MediaTypeGuid = StreamingType.Video }).Close();
                    m_currentFiles.Add(encoderId, file);
                    List<string> files;
                    if (!m_files.TryGetValue(encoderId, out files))
                        m_files.Add(encoderId, files = new List<string>());
                    files.Add(file);
                }
                G64FileWriter.Append(file, time, data);
            }
        }

        /// <summary>The files written for the encoder, oldest first.</summary>
        public IList<string> GetFiles(Guid encoderId)
        {
            lock (m_lock)
            {
                List<string> files;
                return m_files.TryGetValue(encoderId, out files) ? files.ToList() : new List<string>();
            }
        }

        private static string ArchiveFolder(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                var document = new XmlDocument();
                document.LoadXml(xml);
                var path = document.GetElementsByTagName("Path").Cast<XmlNode>().Select(n => n.InnerText).FirstOrDefault(p => !string.IsNullOrWhiteSpace(p));
                if (path != null)
                    return path;
            }
            return Path.Combine(Path.GetTempPath(), "GxArchiver");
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
                m_currentFiles.Clear();
                m_config = null;
            }
        }
    }
}
