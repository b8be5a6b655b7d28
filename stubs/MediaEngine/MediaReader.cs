// Stand-in for the media engine's reader of a recorded file (see MediaPlayerProxy.cs): what the vault, the file's
// timeline and the viewer ask of a G64 or G64x file, read with the archive formats of Lantedor.Video.IO. The stand-in
// decodes no audio, and the formats carry no watermark: a watermark validation ends at once, not validated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Lantedor.Media.Encryption;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Interfaces.Video;

namespace Lantedor.Media.Readers
{
    public class MediaReader : IDisposable
    {
        private readonly G64FileFilter m_filter;

        /// <exception cref="FileNotFoundException">The filter's file is not on disk.</exception>
        public MediaReader(G64FileFilter filter)
        {
            m_filter = filter;
            string path = filter.File.FilePath;
            if (!File.Exists(path))
                throw new FileNotFoundException("No video file at " + path, path);
            Events = ReadEvents(path, filter.Collection);
            StartTime = KnownTime(filter.File.StartTime);
            EndTime = KnownTime(filter.File.EndTime);
        }

        /// <summary>Never raised: no validation runs (see the top of this file).</summary>
        public event EventHandler<ProgressUpdateEventArgs> WatermarkValidationProgressUpdated;

        /// <summary>The events the file records (for an archive, those of the filter's collection, or of all).</summary>
        public IList<IG64Event> Events { get; }

        /// <summary>The file's first and last frame times; null when the file does not say.</summary>
        public DateTime? StartTime { get; }

        public DateTime? EndTime { get; }

        public bool HasAudio => m_filter.HasAudio;

        /// <summary>Ends at once: the formats carry no watermark, so the file is not validated (valid up to its start).</summary>
        public IAsyncResult BeginWatermarkValidation(AsyncCallback callback, object state, int timeout)
        {
            var result = new AsyncResult<WatermarkValidationResults>(callback, state);
            result.Complete(new WatermarkValidationResults(false, StartTime ?? DateTime.MinValue), true);
            return result;
        }

        public WatermarkValidationResults EndWatermarkValidation(IAsyncResult asyncResult)
        {
            return ((AsyncResult<WatermarkValidationResults>)asyncResult).EndInvoke();
        }

        public void AbortWatermarkValidation()
        {
        }

        public void Dispose()
        {
            WatermarkValidationProgressUpdated = null;
        }

        private static DateTime? KnownTime(DateTime time)
        {
            return time == DateTime.MinValue || time == DateTime.MaxValue ? (DateTime?)null : time;
        }

        private static IList<IG64Event> ReadEvents(string path, Guid collection)
        {
            try
            {
                if (VideoFile.IsValidMediaFile(path))
                {
                    using (var archive = ArchiveFile.OpenG64xArchive(path))
                    {
                        return archive.Sources
                            .Where(source => collection == Guid.Empty || source.SourceGuid == collection)
                            .SelectMany(archive.GetEventsFromSource)
                            .OrderBy(e => e.Timestamp)
                            .ToList();
                    }
                }
                using (var reader = ArchiveFile.OpenG64Archive(path))
                {
                    return reader.GetEvents().ToList();
                }
            }
            catch (InvalidDataException)
            {
                return new List<IG64Event>();
            }
        }
    }

    /// <summary>What a watermark validation found: whether the whole file is intact, or up to when it is.</summary>
    public class WatermarkValidationResults
    {
        public WatermarkValidationResults(bool validationSuccess, DateTime validUpTo)
        {
            ValidationSuccess = validationSuccess;
            ValidUpTo = validUpTo;
        }

        public bool ValidationSuccess { get; }

        public DateTime ValidUpTo { get; }
    }
}
