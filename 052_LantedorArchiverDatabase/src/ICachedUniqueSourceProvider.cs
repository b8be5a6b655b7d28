/*
 * Maps unique sources to integer ids and back, and lets callers cache a source under a known id.
 */
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database
{
    public interface ICachedUniqueSourceProvider
    {
        int GetUniqueSourceId(UniqueSource src);

        int? GetUniqueSourceId(UniqueSource src, bool createIfMissing);

        UniqueSource GetUniqueSource(int nSourceNo);

        void CacheSource(UniqueSource uniqueSource, int p);
    }
}
