using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    /// <summary>
    /// A timeline event.
    /// </summary>
    public interface ITimelineEvent
    {
        /// <summary>
        /// The time when the event occurs.
        /// </summary>
        DateTime EventTime { get; }

        /// <summary>
        /// The duration of the event. Zero if the event is a single occurrence.
        /// </summary>
        TimeSpan Duration { get; }
    }

    /// <summary>
    /// Provider of events for a timeline window.
    /// </summary>
    interface ITimelineSource : IDisposable
    {
        /// <summary>
        /// Raised when the <see cref="FetchAsync"/> will return different values.
        /// </summary>
        event EventHandler SourceInvalidated;

        /// <summary>
        /// Fetches a list of events that occured within the specified time window.
        /// </summary>
        /// <param name="scope">The date/time window.</param>
        /// <param name="token">Passed to cancel asynchronous operation.</param>
        /// <returns>A list of events that occurred within the specified time window.</returns>
        Task<IEnumerable<ITimelineEvent>> FetchAsync(Lantedor.IDateTimeRange scope, CancellationToken token);
    }

    /// <summary>
    /// Factory for timeline sources.
    /// </summary>
    interface ITimelineSourceFactory
    {
        /// <summary>
        /// Instantiates new timeline sources.
        /// </summary>
        /// <returns>A list of new timelines sources, as defined by the given gateway.</returns>
        List<ITimelineSource> CreateTimelineSources();
    }
}
