using System;
using System.Data;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// A row of the collection search: a collection (camera) and, when the search asked for
    /// emptiness, whether any of its sources has a video file or an event (the highest source
    /// number found, -1 for none).
    /// </summary>
    public sealed class CollectionIdWithEmptinessState : ArchiverData
    {
        public Guid CollectionId { get; private set; }

        public bool IsEmpty { get; private set; }

        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            RowNo = 0;
            CollectionId = record.GetGuid(0);
            IsEmpty = record.FieldCount > 1 && Convert.ToInt32(record.GetValue(1)) == -1;
        }
    }
}
