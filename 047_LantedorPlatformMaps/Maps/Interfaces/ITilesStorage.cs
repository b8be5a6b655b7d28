// Written from its callers: the store of a map's tiles (CloudTilesStorage, FolderTilesStorage,
// MapCruncher, MapsHelper). A file key is "<map id>\<name>".
using System.Collections.Generic;
using System.IO;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Platform.Maps.Interfaces
{
    public interface ITilesStorage
    {
        void Delete(string fileKey);

        bool Exists(string fileKey);

        /// <summary>A local file path holding the content of the key.</summary>
        string GetFileAccess(string fileKey);

        Stream GetStream(string fileKey, FileAccess access);

        bool IsValid(out IList<DiagnosticLogItem> errors);

        void Rename(string fileKey, string name);
    }
}
