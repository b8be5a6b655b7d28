// Written from its callers in 051 (the import and restore importers).
using System;

namespace Lantedor.VideoSurveillance.Archiving.DiskManagement
{
    /// <summary>A file to allocate: its size, the collection and encoder it belongs to, its media type and start.</summary>
    public class ExportedFileDescription
    {
        public ExportedFileDescription(long fileSize, Guid collectionId, string collectionName, Guid encoderId, string encoderName, Guid mediaType, DateTime startTime, bool isEncrypted)
        {
            FileSize = fileSize;
            CollectionId = collectionId;
            CollectionName = collectionName;
            EncoderId = encoderId;
            EncoderName = encoderName;
            MediaType = mediaType;
            StartTime = startTime;
            IsEncrypted = isEncrypted;
        }

        public long FileSize { get; private set; }
        public Guid CollectionId { get; private set; }
        public string CollectionName { get; private set; }
        public Guid EncoderId { get; private set; }
        public string EncoderName { get; private set; }
        public Guid MediaType { get; private set; }
        public DateTime StartTime { get; private set; }
        public bool IsEncrypted { get; private set; }
    }
}
