// Written from its callers in 054 (the recording settings page reads an auxiliary archiver role's default recording).
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>An auxiliary archiver role's specific XML.</summary>
    public class AuxiliaryArchiverRoleConfiguration : XmlBusinessObjectBase
    {
        /// <summary>The role's default recording settings.</summary>
        public VideoRecordingXml Recording { get; set; }

        /// <summary>The stream of its cameras the role records unless a camera says otherwise.</summary>
        public Lantedor.Synergis.Common.Enumerations.StreamUsage DefaultStreamUsage { get; set; }

        /// <summary>The role's specific XML read; null when it is empty or is not one.</summary>
        public static AuxiliaryArchiverRoleConfiguration Deserialize(string xml)
        {
            return (AuxiliaryArchiverRoleConfiguration)Deserialize(xml, typeof(AuxiliaryArchiverRoleConfiguration));
        }
    }
}
