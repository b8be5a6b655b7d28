// Written from its callers in 054: who exported or snapped video, where and when (kept in an export or a
// snapshot's user comment, shown by the vault's audit view).
using Lantedor.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.Reporting.Video
{
    public class G64xAuditMetadata
    {
        public string WorkstationName { get; set; }
        /// <summary>The export's local time and zone, as text.</summary>
        public string ExportTime { get; set; }
        public string OperatorName { get; set; }

        /// <summary>What the metadata holds (054's snapshots: the standard data with locations).</summary>
        public MetadataType MetadataType { get; set; }

        /// <summary>The sequences of video the metadata tells of.</summary>
        public System.Collections.Generic.List<G64xSequence> Sequences { get; set; } = new System.Collections.Generic.List<G64xSequence>();

        public string Serialize() => XmlHelpers.Serialize(this, false, true);

        /// <exception cref="System.InvalidOperationException">The text is not audit metadata.</exception>
        public static G64xAuditMetadata Deserialize(string xml) => XmlHelpers.Deserialize<G64xAuditMetadata>(xml);
    }
}
