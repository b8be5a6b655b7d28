/*
 * Keeps an in-memory record of upload names, each with the transferred size and hash reported for
 * it. AddFile creates an entry with both values at zero, SetImported fills them in, and a size
 * above zero counts as imported. Lookups on unknown names return false or zero, and the records
 * are lost when the process ends.
 */
using System.Collections.Generic;

namespace BCamUnitDriver.BCamServer
{
    internal class FilesManager
    {
        #region UploadFile Class
        /// <summary>
        /// Both fields start at zero, which Imported reads as "not yet transferred".
        /// </summary>
        public class UploadFile
        {
            public long TransferredSize;
            public int HashCode;
        }


        #endregion

        #region Member Variables

        private readonly Dictionary<string, UploadFile> m_mapFilesImported = new Dictionary<string, UploadFile>();
        #endregion

        #region Public functions

        /// <summary>
        /// Returns true only the first time a name is seen; repeats leave the existing entry
        /// untouched.
        /// </summary>
        public bool AddFile(string fileUniqueName)
        {
            if (m_mapFilesImported.ContainsKey(fileUniqueName) == false)
            {
                m_mapFilesImported.Add(fileUniqueName, new UploadFile());
                return true;
            }

            return false;
        }

        public bool Imported(string fileUniqueName)
        {
            var imported = false;

            if (m_mapFilesImported.ContainsKey(fileUniqueName))
            {
                imported = m_mapFilesImported[fileUniqueName].TransferredSize > 0;
            }

            return imported;
        }

        /// <summary>
        /// Unknown names are ignored, so AddFile must run for a name before its import can be
        /// recorded.
        /// </summary>
        public void SetImported(string fileUniqueName, long fileSize, int hashCode)
        {
            if (m_mapFilesImported.ContainsKey(fileUniqueName))
            {
                m_mapFilesImported[fileUniqueName].TransferredSize = fileSize;
                m_mapFilesImported[fileUniqueName].HashCode = hashCode;
            }
        }

        public long GetTransferredFileSize(string fileUniqueName)
        {
            long transferredSize = 0;

            if (m_mapFilesImported.ContainsKey(fileUniqueName))
            {
                transferredSize = m_mapFilesImported[fileUniqueName].TransferredSize;
            }

            return transferredSize;
        }

        /// <summary>
        /// Returns 0 for an unknown name, which cannot be told apart from a stored hash of 0.
        /// </summary>
        public long GetFileHashCode(string fileUniqueName)
        {
            long hashCode = 0;

            if (m_mapFilesImported.ContainsKey(fileUniqueName))
            {
                hashCode = m_mapFilesImported[fileUniqueName].HashCode;
            }

            return hashCode;
        }



        #endregion
    }
}
