// Written from its callers (TilesMapProvider, MapCruncher): tiles kept in a local folder, a file key
// being a path under the root folder.
using System;
using System.Collections.Generic;
using System.IO;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Platform.Maps.Storage
{
    public sealed class FolderTilesStorage : ITilesStorage
    {
        /// <summary>
        /// Every key resolves under this folder; IsValid creates it on demand.
        /// </summary>
        private readonly string m_rootFolder;

        public FolderTilesStorage(string rootFolder)
        {
            m_rootFolder = rootFolder;
        }

        public void Delete(string fileKey)
        {
            string path = GetPath(fileKey);
            // A key may name a folder of tiles or a single file. A folder is removed with
            // everything in it, and a key that names nothing is ignored.
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public bool Exists(string fileKey)
        {
            // Only files count, so a key that names a folder gives false.
            return File.Exists(GetPath(fileKey));
        }

        public string GetFileAccess(string fileKey)
        {
            // The access string is the full local path, so callers can open the file themselves.
            return GetPath(fileKey);
        }

        /// <summary>Read gives null for a missing file; Write creates the folders and replaces the file.</summary>
        public Stream GetStream(string fileKey, FileAccess access)
        {
            string path = GetPath(fileKey);
            if (access == FileAccess.Read)
            {
                // Read access on a missing file returns null instead of throwing.
                return File.Exists(path) ? File.OpenRead(path) : null;
            }

            // A written path may name folders that do not exist yet, so they are created first.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Write truncates or creates the file with FileMode.Create; ReadWrite keeps existing
            // content and creates the file only if it is missing.
            return new FileStream(path, access == FileAccess.Write ? FileMode.Create : FileMode.OpenOrCreate, access);
        }

        public bool IsValid(out IList<DiagnosticLogItem> errors)
        {
            errors = new List<DiagnosticLogItem>();
            try
            {
                // Creating the root both checks that the folder can be made and prepares it; an
                // existing folder passes as it is.
                System.IO.Directory.CreateDirectory(m_rootFolder);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure becomes a single error item that names the root folder.
                errors.Add(new DiagnosticLogItem(ex.Message, Result.Error, m_rootFolder));
                return false;
            }
        }

        public void Rename(string fileKey, string name)
        {
            string path = GetPath(fileKey);
            // The new name stays in the same parent folder and only the last segment changes. For
            // example, key a\b renamed to c moves to root/a/c.
            string target = Path.Combine(Path.GetDirectoryName(path), name);
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Move(path, target);
            }
            else if (File.Exists(path))
            {
                File.Move(path, target);
            }
        }

        public override string ToString()
        {
            return m_rootFolder;
        }

        private string GetPath(string fileKey)
        {
            // Keys use backslashes, which become the platform separator; for example, z3\x1\y2.png
            // becomes root/z3/x1/y2.png on Unix.
            return Path.Combine(m_rootFolder, fileKey.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
