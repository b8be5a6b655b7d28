// Written from its callers in 054: the recording of a tile attached to an incident or exported with a video file
// (the XML of XmlTileRecording), played back one sequence after the other.
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Incident;
using Lantedor.Synergis.Common.Interfaces.Incident;

namespace Lantedor.Synergis.Windows.Data.IncidentPlugins
{
    public class TileRecording
    {
        /// <param name="data">The recording's XML; no sequence when it holds none or is no recording.</param>
        public TileRecording(string data)
        {
            Edit = new TileRecordingEdit();
            XmlTileRecording xml = XmlTileRecording.Deserialize(data);
            if (xml != null)
            {
                foreach (XmlTileRecording.XmlSequence sequence in xml.Sequences)
                {
                    Edit.Add(new TilePlayback { Source = sequence.Source, SourceUri = sequence.SourceUri, StartTime = sequence.StartTime, EndTime = sequence.EndTime });
                }
            }
        }

        /// <summary>Gets the sequences, in playing order.</summary>
        public TileRecordingEdit Edit { get; }

        /// <summary>Gets the recording's XML as it stands now (sequences removed from Edit are left out).</summary>
        public string AttachedData
        {
            get
            {
                var xml = new XmlTileRecording();
                xml.Sequences.AddRange(Edit.Enumerate().Select(p => new XmlTileRecording.XmlSequence { Source = p.Source, SourceUri = p.SourceUri, StartTime = p.StartTime, EndTime = p.EndTime }));
                return xml.Serialize();
            }
        }
    }

    /// <summary>The sequences of a tile recording, in playing order; positions count from 1.</summary>
    public class TileRecordingEdit
    {
        private readonly List<TilePlayback> m_sequences = new List<TilePlayback>();

        public int Count => m_sequences.Count;

        public void Add(TilePlayback tilePlayback)
        {
            m_sequences.Add(tilePlayback);
        }

        public bool Remove(TilePlayback tilePlayback)
        {
            return m_sequences.Remove(tilePlayback);
        }

        /// <summary>The sequence at the position (1 for the first); null outside 1..Count.</summary>
        public TilePlayback GetSequenceFromPosition(int position)
        {
            return position >= 1 && position <= m_sequences.Count ? m_sequences[position - 1] : null;
        }

        /// <summary>The sequences over a copy, so that one may be removed while they are enumerated.</summary>
        public IEnumerable<TilePlayback> Enumerate()
        {
            return m_sequences.ToList();
        }
    }
}
