/*
 * Turns the completion event of a WorkItemTimeMeasuringThreadPool into a stream of measurements
 * tagged with an instance name. Each completed work item produces two values on the stream, a
 * latency measurement and a work-time measurement, built by the factory functions of the two
 * nested measurement classes. Subscribing to the returned observable attaches handlers to the pool
 * event, and disposing the subscription detaches them.
 */
using Lantedor.AccessControl.Utils;
using Lantedor.Diagnostics.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    internal static class InstrumentedThreadPoolPublishingMeasurements
    {
        /// <summary>
        /// Each subscriber attaches two handlers to CompletedWorkItemMeasurement, one per merged
        /// branch, so it gets both a latency value and a work value for every completed item.
        /// </summary>
        public static IObservable<IMeasurement> GetMeasurements(WorkItemTimeMeasuringThreadPool instrumentedThreadPool,
            string instanceName)
        {
            // The factories capture instanceName once, so every measurement they produce carries
            // it as its SourceIdentifier.
            var makeLatency = ThreadPoolLatencyMeasurement.Construct(instanceName);
            var makeWork = ThreadPoolWorkMeasurement.Construct(instanceName);

            // Note: We only construct the measurement at the moment we have an observer, the motivation being that
            // we don't have to think too hard about detaching from the measurement event when we are no longer interested
            // in them.
            return Observable.FromEvent<WorkItemTimeMeasuringThreadPool.InstrumentedThreadPoolMeasurement>(
                    x => instrumentedThreadPool.CompletedWorkItemMeasurement += x,
                    x => instrumentedThreadPool.CompletedWorkItemMeasurement -= x)
                .Select(combinedMeasurement => makeLatency(combinedMeasurement.Latency))
                .Merge(Observable.FromEvent<WorkItemTimeMeasuringThreadPool.InstrumentedThreadPoolMeasurement>(
                    x => instrumentedThreadPool.CompletedWorkItemMeasurement += x,
                    x => instrumentedThreadPool.CompletedWorkItemMeasurement -= x)
                .Select(combinedMeasurement => makeWork(combinedMeasurement.Work)));
        }

        public class ThreadPoolLatencyMeasurement : IMeasurement<Stopwatch>, ISourceIdentifiedMeasurement
        {
            public Stopwatch Value { get; }
            public string SourceIdentifier { get; }

            public ThreadPoolLatencyMeasurement(Stopwatch Value, string Instance)
            {
                this.Value = Value;
                this.SourceIdentifier = Instance;
            }

            /// <summary>
            /// Returns a factory rather than a measurement, so the Select in GetMeasurements can
            /// wrap each Stopwatch as it arrives.
            /// </summary>
            public static Func<Stopwatch, IMeasurement> Construct(string instance)
            {
                return Value => new ThreadPoolLatencyMeasurement(Value, instance);
            }
        }

        /// <summary>
        /// Same shape as the latency class; the separate type is what lets consumers tell work time
        /// from queue latency.
        /// </summary>
        public class ThreadPoolWorkMeasurement : IMeasurement<Stopwatch>, ISourceIdentifiedMeasurement
        {
            public Stopwatch Value { get; }
            public string SourceIdentifier { get; }

            public ThreadPoolWorkMeasurement(Stopwatch Value, string Instance)
            {
                this.Value = Value;
                this.SourceIdentifier = Instance;
            }

            public static Func<Stopwatch, IMeasurement> Construct(string instance)
            {
                return Value => new ThreadPoolWorkMeasurement(Value, instance);
            }
        }
    }
}
