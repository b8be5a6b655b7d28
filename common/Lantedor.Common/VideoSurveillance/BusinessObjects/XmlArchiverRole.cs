// Written from its callers in 054 (the video unit enroller puts discovered units in the archiver's auto-discovery
// area; the archive transfer service finds the primary archiver of an auxiliary one): the archiver role's XML.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>An archiver role's own settings (its SpecificXml).</summary>
    [Serializable]
    public class XmlArchiverRole
    {
        /// <summary>The area units the role discovers are created in.</summary>
        public Guid AutodiscoverArea { get; set; }

        /// <summary>The archiver this (auxiliary) one works beside; null for a primary archiver.</summary>
        public Guid? PrimaryArchiverId { get; set; }

        /// <summary>The settings the XML holds; defaults when it is empty or null.</summary>
        public static XmlArchiverRole Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new XmlArchiverRole();
            using (var reader = new StringReader(xml))
                return (XmlArchiverRole)new XmlSerializer(typeof(XmlArchiverRole)).Deserialize(reader);
        }

        // Read and written by 054's recording settings pages.

        /// <summary>The role's default recording settings.</summary>
        public VideoRecordingXml Recording { get; set; }

        /// <summary>Whether the role encrypts what it records, and for which certificates.</summary>
        public EncryptionXml Encryption { get; set; } = new EncryptionXml();

        public class EncryptionXml
        {
            public bool Enabled { get; set; }

            /// <summary>The certificates (as text) the recordings are encrypted for.</summary>
            public System.Collections.Generic.List<string> EncryptionCertificates { get; set; } = new System.Collections.Generic.List<string>();
        }
    }
}
