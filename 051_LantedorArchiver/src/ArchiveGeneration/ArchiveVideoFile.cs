/*
 * An unencrypted archive file that adds nothing to what its base class holds.
 */
using System.Collections.Generic;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal class ArchiveVideoFile : ArchiveVideoFileBase
    {
        public ArchiveVideoFile(string filePath, List<Lantedor.DateTimeRange> sequences) : base(filePath, sequences)
        {

        }
    }
}
