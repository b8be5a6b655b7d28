using Lantedor.AccessControl.AccessManager.Monitoring;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.Utils;
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>
    /// Subscribes to IMeasurement events from the locator <see cref="System.IObservable{T}">observable</see> and feeds
    /// the events into the sinks.
    /// </summary>
    /// <remarks>
    /// We use this class to subscribe to the locator's observable object and
    /// dispatch the events to the different consumer of the IMeasurement observables.
    /// </remarks>
    internal class SystemMeasurementsConsumerService : IMeasurementConsumerService, IDisposable
    {
        /// <summary>
        /// Every sink receives the same source; the order in the list is the subscription and
        /// disposal order.
        /// </summary>
        private readonly IEnumerable<IMeasurementConsumerService> m_sinks;

        public SystemMeasurementsConsumerService(FeedIntoPerformanceCounters performanceCounterSink,
                                                 ShowLastMeasurement showLatestStatistics,
                                                 ShowStatistics showStats,
                                                 FeedIntoApplicationInsights applicationInsightsSink)
        {
            m_sinks = new List<IMeasurementConsumerService> { showLatestStatistics,performanceCounterSink, showStats, applicationInsightsSink};
        }

        /// <summary>
        /// Only sinks that implement IDisposable are disposed; the others are skipped.
        /// </summary>
        public void Dispose()
        {
            foreach (var sink in m_sinks)
            {
                (sink as IDisposable)?.Dispose();
            }
        }

        public void Subscribe(IObservable<IMeasurement> source)
        {
            foreach (var sink in m_sinks)
            {
                sink.Subscribe(source);
            }
        }
    }
}
