// Written from its callers in 045 (a hotlist whose file the LPR units read).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOLprHotlistRule : IBOEntity
    {
        RunningState RunningState { get; }
        /// <summary>The file the hotlist's plates are read from.</summary>
        string ContentFilePath { get; }
    }
}
