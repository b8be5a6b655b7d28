/*
 * An encrypted archive file that also carries the key files belonging to it. Each key file records
 * its path, the certificate id it relates to and its root drive, which is derived the same way as
 * the archive's own drive.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal class EncryptedArchive : ArchiveVideoFileBase
    {
        readonly List<KeyFile> m_keyFiles;

        public List<KeyFile> KeyFiles => m_keyFiles;

        public EncryptedArchive(string filePath, List<Lantedor.DateTimeRange> sequences, List<KeyFile> keyFiles)
            : base(filePath, sequences)
        {
            m_keyFiles = keyFiles;
        }

        public class KeyFile
        {
            readonly string m_filePath;
            readonly Guid m_certificateId;
            readonly string m_drive;

            /// <summary>
            /// As in the base class, the root gets a trailing backslash, so "E:key" gives "E:\". A
            /// relative path leaves Drive empty.
            /// </summary>
            public KeyFile(string path, Guid certificateId)
            {
                m_filePath = path;
                m_drive = Path.GetPathRoot(m_filePath);

                if (!string.IsNullOrEmpty(m_drive) && !m_drive.EndsWith("\\"))
                {
                    m_drive += "\\";
                }

                m_certificateId = certificateId;
            }

            public string Drive => m_drive;

            public string FilePath => m_filePath;

            public Guid CertificateId => m_certificateId;
        }
    }
}
