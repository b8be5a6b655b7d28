// Written from its callers (IOmnicastArchiver.SourceUnregistered, the agent's handler).
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Common.Interfaces
{
    /// <summary>A source (collection, encoder, usage, origin) the recording engine no longer records.</summary>
    public class OmnicastArchiverSourceUnregisteredEventArgs : System.EventArgs
    {
        public OmnicastArchiverSourceUnregisteredEventArgs(UniqueSource source)
        {
            Source = source;
        }

        public UniqueSource Source { get; private set; }
    }
}
