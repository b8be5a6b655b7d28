// Part of the media engine stand-in: the time slicer, which decodes a camera's archived video
// into thumbnails (051's thumbnail queries call it). Decoding is the engine's and is not rebuilt:
// every slicing is answered, after the engine's own asynchronous pattern, with an error detail
// saying that no video was decoded, over the range asked for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Lantedor.Media.Events;
using Lantedor.StreamManagement.Provider.Data;

namespace Lantedor.Media.TimeSlicing
{
    public class TimeSlicingResults
    {
        public DateTimeRange TimeRange { get; set; }
        public DateTime LatestFrame { get; set; }
        public ErrorDetails ErrorDetails { get; set; }
        public IDictionary<DateTime, Image> Slices { get; set; } = new Dictionary<DateTime, Image>();
    }

    public interface ITimeSlicer : IDisposable
    {
        IAsyncResult BeginSlicing(Guid camera, int userLevel, DateTimeRange range, int count, int width, AsyncCallback callback, object state, int timeoutMs, bool isHighPrecision);
        TimeSlicingResults EndSlicing(IAsyncResult result);
    }

    public sealed class TimeSlicer : ITimeSlicer
    {
        public TimeSlicer(string cachePath, IArchivePersistence persistence, bool queryEnabled)
        {
            CachePath = cachePath;
            Persistence = persistence;
            QueryEnabled = queryEnabled;
        }

        public string CachePath { get; }
        public IArchivePersistence Persistence { get; }
        public bool QueryEnabled { get; }

        public IAsyncResult BeginSlicing(Guid camera, int userLevel, DateTimeRange range, int count, int width, AsyncCallback callback, object state, int timeoutMs, bool isHighPrecision)
        {
            var result = new AsyncResult<TimeSlicingResults>(callback, state);
            Task.Run(() => result.Complete(new TimeSlicingResults
            {
                TimeRange = range,
                ErrorDetails = new ErrorDetails(ErrorCode.Error, QueryEnabled ? "No video was decoded." : "Video queries are disabled."),
            }));
            return result;
        }

        public TimeSlicingResults EndSlicing(IAsyncResult result)
        {
            return ((AsyncResult<TimeSlicingResults>)result).EndInvoke();
        }

        public void Dispose()
        {
        }
    }
}

namespace Lantedor.Media.TimeSlicing
{
    using Lantedor.Configuration;

    /// <summary>The time slicer's settings (the archiver's settings file command writes them).</summary>
    [ConfigurationClass(DefaultName = "TimeSlicing")]
    public class TimeSlicingGConfig
    {
        public static TimeSlicingGConfig Default
        {
            get { return GlobalConfigurationManager.GetConfigurationSection<TimeSlicingGConfig>("Archiver"); }
        }
    }
}
