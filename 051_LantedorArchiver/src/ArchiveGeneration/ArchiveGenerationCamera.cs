/*
 * Describes one camera taking part in an archive generation: its identity, name, encoder and
 * encryption settings, all fixed in the constructor and read back through getter-only properties.
 * The class is a data contract, and the DataMember attributes sit on the private readonly fields,
 * so serialization reads and writes the fields themselves rather than the properties. The
 * constructor does no checking, so nulls or empty Guids are stored as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.ArchiveGeneration
{
    /// <summary>
    /// Defined a Camera configuration for ArchiveGeneration. A ArchiveGenerationCamera is
    /// defined by a camera Guid and also it's associated encoder. 
    /// </summary>
    [DataContract]
    public class ArchiveGenerationCamera
    {
        // Filtered camera ID
        [DataMember]
        private readonly Guid m_id;

        [DataMember]
        private readonly string m_name;

        [DataMember]
        private readonly Guid m_encoderId;

        [DataMember]
        private readonly bool m_encryptionEnabled;

        [DataMember]
        private readonly List<string> m_encryptionCertificates;

        [DataMember]
        private readonly uint m_encryptionKeyChangeFrequency;

        public Guid Id
        {
            get
            {
                return m_id;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public Guid EncoderId
        {
            get
            {
                return m_encoderId;
            }
        }

        public bool EncryptionEnabled
        {
            get
            {
                return m_encryptionEnabled;
            }
        }

        /// <summary>
        /// Returns the same list instance that was passed to the constructor, so changes made
        /// through it, or by whoever supplied it, are seen by every holder of this camera.
        /// </summary>
        public List<string> EncryptionCertificates
        {
            get
            {
                return m_encryptionCertificates;
            }
        }

        public uint EncryptionKeyChangeFrequency
        {
            get
            {
                return m_encryptionKeyChangeFrequency;
            }
        }

        public ArchiveGenerationCamera( Guid id, string name, Guid encoderId, bool encryptionEnabled, List<string> encryptionCertificates, uint encryptionKeyChangeFrequency )
        {
            m_id           = id;
            m_name         = name;
            m_encoderId    = encoderId;
            m_encryptionEnabled = encryptionEnabled;
            m_encryptionCertificates = encryptionCertificates;
            m_encryptionKeyChangeFrequency = encryptionKeyChangeFrequency;
        }
    }
}
