/*
 * Part of SqlManager that supplies fallback replies for queries that cannot be served, derives a
 * source name from a video file's folder, and adds two debug commands for video files that were
 * never closed. Both commands use the same search: unclosed files whose start time is older than
 * now minus MaxFileLength. Both block on the database's async calls and write their report to
 * DebugMethodContext.Output, and they only print a notice when m_databaseConnected is false. The
 * repair command reads each file's size from disk and its end time from the archive header, then
 * sends every corrected record in one batch.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Query;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Video;
using Lantedor.Video.IO;

namespace Lantedor.Archiver.Database.DataLayer
{
    public partial class SqlManager : SessionActivity, ISqlManager, IArchiverDatabaseContainer
    {
        /// <summary>
        /// Returns the name of the file's grandparent directory, so "D:\root\CamA\seg\f.g64" gives
        /// "CamA"; if the path has no directory two levels up, the result stays empty.
        /// </summary>
        private string GetSourceNameFromVideoFile(VideoFile file)
        {
            string sourceName = string.Empty;
            DirectoryInfo info = System.IO.Directory.GetParent(file.Path);
            if (info != null && info.Parent != null)
            {
                sourceName = info.Parent.Name;
            }
            return sourceName;
        }

        /// <summary>
        /// For the five listed query types this builds a result around a new empty collection;
        /// every other type falls back to the query's own GetResultIfDisconnected.
        /// </summary>
        private SqlQueryResult IsQueryNeedImmediateReply(SqlQuery query)
        {
            switch (query.QueryType)
            {
                case SqlQueryType.GetAllVideoFiles:
                    return new GetAllVideoFilesQueryResult(query as GetAllVideoFilesQuery, new List<VideoFile>());

                case SqlQueryType.GetVideoFilesToDelete:
                    return new GetVideoFilesToDeleteQueryResult(query as GetVideoFilesToDeleteQuery, new List<VideoFile>());

                case SqlQueryType.GetExpiredVideoFiles:
                    return new GetExpiredVideoFilesQueryResult(query as GetExpiredVideoFilesQuery, new Dictionary<UniqueSource, List<VideoFile>>());

                case SqlQueryType.GetLostVideoFiles:
                    return new GetLostVideoFilesQueryResult(query as GetLostVideoFilesQuery, new List<VideoFile>());

                case SqlQueryType.GetProtectionInfo:
                    return new GetProtectionInfoQueryResult(query as GetProtectionInfoQuery, new List<ProtectionInfo>());

                default:
                    return query.GetResultIfDisconnected();
            }
        }

        [DebugMethod(DisplayName = "List unclosed video files")]
        [UserCommand("Archiver Database commands")]
        private void Dbg_ListUnclosedVideoFiles()
        {
            System.Text.StringBuilder output = DebugMethodContext.Output;
            if (m_databaseConnected)
            {
                System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
                // Selects files still marked unclosed that started more than MaxFileLength ago, so
                // they should already have ended; with a one-hour length, an unclosed file started
                // 90 minutes ago matches and one started 30 minutes ago does not.
                VideoFileSearchCriteria criteria = new VideoFileSearchCriteria
                {
                    Unclosed = true,
                    StartTime = DateTime.UtcNow - MaxFileLength,
                    StartTimeSearchComparison = QueryCriteria.SearchComparison.Less
                };

                // Reading Result blocks this debug command until the database query completes.
                var result = m_archiverDatabase.GetDataAsync<VideoFile>(criteria).Result;
                stopWatch.Stop();
                output.AppendLine("Got {0} results in {1} ms", result.Count, stopWatch.ElapsedMilliseconds);
                foreach (VideoFile videoFile in result)
                {
                    output.AppendLine("{0}  - {1} - {2}", videoFile.Path, videoFile.StartTime.ToString("O"), videoFile.EndTime.ToString("O"));

                }
            }
            else
            {
                output.AppendLine("Database not connected.");
            }
        }

        [DebugMethod(DisplayName = "Repair unclosed video files")]
        [UserCommand("Archiver Database commands")]
        private void Dbg_RepairUnclosedVideoFiles()
        {
            System.Text.StringBuilder output = DebugMethodContext.Output;
            if (m_databaseConnected)
            {
                System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
                VideoFileSearchCriteria criteria = new VideoFileSearchCriteria
                {
                    Unclosed = true,
                    StartTime = DateTime.UtcNow - MaxFileLength,
                    StartTimeSearchComparison = QueryCriteria.SearchComparison.Less
                };

                var result = m_archiverDatabase.GetDataAsync<VideoFile>(criteria).Result;
                stopWatch.Stop();
                output.AppendLine("Got {0} results in {1} ms", result.Count, stopWatch.ElapsedMilliseconds);
                List<VideoFile> updateFiles = new List<VideoFile>();
                // Restarting the stopwatch makes the second timing cover only the file reads and
                // the database update, not the search.
                stopWatch.Restart();
                foreach (VideoFile videoFile in result)
                {
                    // Each file is handled in its own try block, so a missing or unreadable file
                    // is reported and skipped without stopping the rest.
                    try
                    {
                        long videoFileSize = new FileInfo(videoFile.Path).Length;
                        DateTime? lastFrameTimestamp = ArchiveFile.OpenG64Archive(videoFile.Path).Header.EndTimeUtc;
                        // A file is corrected only when its header holds an end time later than
                        // its start; otherwise it is reported and left out of the batch.
                        if (lastFrameTimestamp != null && lastFrameTimestamp.Value > videoFile.StartTime)
                        {
                            output.AppendLine("File {0} newEndTime {1}  newSize {2}", videoFile.Path, lastFrameTimestamp.Value.ToString("O"), videoFileSize);
                            videoFile.UpdateEndTimeAndSize(lastFrameTimestamp.Value, videoFileSize);
                            updateFiles.Add(videoFile);
                        }
                        else
                        {
                            output.AppendLine("File {0} unable to update", videoFile.Path);
                        }
                    }
                    catch (Exception)
                    {
                        output.AppendLine("File {0} unable to update (exception)", videoFile.Path);
                    }

                }

                // All corrected files go to the database in one call, even when the list is empty;
                // the returned value is not used.
                var unused = m_archiverDatabase.UpdateDataAsync(updateFiles).Result;

                stopWatch.Stop();

                // The count printed is the number of files submitted, not a count returned by the
                // database.
                output.AppendLine("Updated {0} rows in {1} ms", updateFiles.Count, stopWatch.ElapsedMilliseconds);
            }
            else
            {
                output.AppendLine("Database not connected.");
            }
        }

        /// <summary>
        /// Explicit interface implementation that exposes the class's Name through ISqlManager.
        /// </summary>
        string ISqlManager.Name => Name;
    }
}
