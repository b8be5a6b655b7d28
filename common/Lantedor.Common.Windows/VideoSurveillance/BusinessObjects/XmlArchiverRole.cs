// Written from its callers in 054 (the archive transfer service, the unit enroller and the recording
// settings page read an archiver role's specific XML).
using System;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>An archiver role's specific XML.</summary>
    public class XmlArchiverRole : XmlBusinessObjectBase
    {
        /// <summary>The role's primary archiver agent; null when the XML names none.</summary>
        public Guid? PrimaryArchiverId { get; set; }

        /// <summary>The area units found by the role's discovery go to.</summary>
        public Guid AutodiscoverArea { get; set; }

        /// <summary>The role's default recording settings.</summary>
        public VideoRecordingXml Recording { get; set; }

        /// <summary>Whether the role encrypts what it records, and for which certificates.</summary>
        public EncryptionXml Encryption { get; set; } = new EncryptionXml();

        /// <summary>The role's specific XML read; null when it is empty or is not one.</summary>
        public static XmlArchiverRole Deserialize(string xml)
        {
            return (XmlArchiverRole)Deserialize(xml, typeof(XmlArchiverRole));
        }
    }
}
