/*
 * Stores transfer state and imported media: video file and event rows, unique sources, transfer
 * results and per-source transfer markers. Most members are synchronous and return counts or
 * lists. The transfer result and marker members instead return IEnumerator<IContinuation>
 * sequences that the caller must drive. The connection can be dropped and re-established through
 * Disconnect and Reconnect.
 */
using System;
using System.Collections.Generic;

using Lantedor.VideoSurveillance.Archiving.DiskManagement;

using Lantedor.Concurrency;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.Archiver.Entities;
using Lantedor.VideoSurveillance.Archiver.Common.Database.Data;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    public interface ITransferStatusPersistence : IDisposable
    {
        int AddEvents(List<Event> eventsList);
        int AddVideoFiles(List<VideoFile> videoFileList);
        int DeleteVideoFiles(List<VideoFile> listOverlappingFiles);
        UniqueSource GetUniqueSource(Guid guidColl, Guid guidEnc, Guid guidUsage, Guid guidOrigin, Guid guidMediaType, int nOriginType);
        /// <summary>
        /// Like the other enumerator members, this gives back a sequence of continuations for the
        /// caller to step through, not a direct result.
        /// </summary>
        IEnumerator<IContinuation> GetLastTransferResult(Guid transferGroupId, Guid collectionId);
        IEnumerator<IContinuation> UpdateTransferResult(TransferResult transferResultDbRow);
        IEnumerator<IContinuation> GetLastTransferMarkers(Guid transferGroupId, Guid collectionId, Guid archiveSource);
        List<VideoFile> GetVideofiles(UniqueSource source, DateTime startTimeUtc, DateTime endTimeUtc);
        List<VideoFile> GetInvalidVideoFiles();
        IEnumerator<IContinuation> UpdateTransferMarker(TransferMarker transferMarkerDbRow, DateTime newTime);
        List<TransferSequence> GetSequences(UniqueSource source, DateTime startTimeUtc, DateTime endTimeUtc);
        void DeleteTransferGroupData(Guid transferGroupId);
        int UpdateVideoFile(VideoFile videoFile);
        int UpdateCollectionEvent(UniqueSource source, List<Event> listEvents);
        List<Guid> GetPreviousRestoreSetGuids(Guid collectionId);
        bool IsOriginGuidOverlaping(Guid collectionGuid, Guid restoreGuid, DateTime startTime, DateTime endTime);

        void Disconnect();
        bool Reconnect();

        /// <summary>
        /// Returns an ITransferStatusPersistence, so callers should keep using the returned
        /// instance, which need not be the one the method was called on.
        /// </summary>
        ITransferStatusPersistence UpdateConfig(OmnicastArchiverConfig config);

        List<Guid> GetPreviousImportSetGuids(Guid collectionId);

        void DeleteSource(UniqueSource source);

        List<UniqueSource> SearchUniqueSources(SourceFilter sourceFilter);
    }
}
