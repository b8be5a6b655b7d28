/*
 * Publishes in-process measurements to Windows performance counters under one multi-instance
 * category. The constructor checks that the category holds a counter for every whitelisted
 * measurement type, plus base counters, and rebuilds the category when any is missing. Only if
 * that succeeds does it build a dispatch map from measurement type to a write callback. Subscribe
 * then sends each measurement from the observable to the callback for its exact runtime type,
 * which writes the value to a default-instance counter or to a per-source instance cached on first
 * use. The static constructor checks the whitelist against the value interfaces the callbacks cast
 * to, and Dispose ends the subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Lantedor.AccessControl.AccessManager.HostServer.Monitoring;
using Lantedor.AccessControl.AccessManager.Tools;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Services;
using Lantedor.AccessControl.Domain.Common;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.LowLevelSDKProxy;
using Lantedor.AccessControl.Domain.Monitoring;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Infrastructure.Interfaces;
using Lantedor.AccessControl.Interfaces;
using Lantedor.AccessControl.Logging;
using Lantedor.AccessControl.Reporting.Monitoring;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.AccessControl.UnitManagement.Data;
using Lantedor.AccessControl.UnitManagement.Model;
using Lantedor.AccessControl.UnitManagement.Monitoring;
using Lantedor.AccessControl.Utils;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Performance;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;

namespace Lantedor.AccessControl.AccessManager.Services
{
    internal class FeedIntoPerformanceCounters : IDisposable, IMeasurementConsumerService
    {
        /// <summary>
        /// Per-source counter wrappers, keyed by "counterName sourceIdentifier:instanceName" so
        /// that different counters can share one dictionary; entries are added on first use and are
        /// not removed here.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> m_instanceSpecifiedCounters =
            new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The injected instanceName is the counter instance used whenever a measurement has no
        /// per-source instance.
        /// </summary>
        public FeedIntoPerformanceCounters(
            [Dependency("InstanceName")] string instanceName
            )
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_instanceName = instanceName;
            m_disposables = new List<IDisposable>();

            // This flag gates creation of m_measurementDispatch; if it stays false the map stays
            // null and Subscribe attaches nothing, so a failed registration turns publishing off
            // rather than failing the host.
            bool successfulRegistration = false;

            try
            {
                // Flattens the whitelist into creation data: one counter per entry, or two when
                // its counter type needs a base, e.g. CommandProcessingRate<Area> yields
                // "CommandProcessingRate<Area>" and then "CommandProcessingRate<Area> base".
                var countersToCreate = s_measurementTypeWhiteList.SelectMany(
                    kvp => GetCounterCreationData(kvp.Key, kvp.Value)).ToList();

                var counterCategory =
                    PerformanceCounterCategory.GetCategories()
                        .Where(x => x.CategoryName == s_categoryName)
                        .FirstOrDefault();

                try
                {
                    // Rebuilds when the category is absent or when any expected counter is
                    // missing; an existing category with extra counters is kept as is, because the
                    // check only looks for the expected names.
                    if (!PerformanceCounterCategory.Exists(s_categoryName) ||
                        !countersToCreate.All(target =>
                            PerformanceCounterCategory.CounterExists(target.CounterName, s_categoryName)))
                    {
                        // Counters cannot be added to an existing category, and Create throws if
                        // the category already exists, so the old one is deleted and the whole set
                        // is created again.
                        if (PerformanceCounterCategory.Exists(s_categoryName))
                            PerformanceCounterCategory.Delete(s_categoryName);

                        CreateCounters(countersToCreate);

                        successfulRegistration = true;
                    }
                    else
                    {
                        //Counters exist.
                        successfulRegistration = true;
                    }
                }
                catch (Exception ex1)
                {
                    // Any failure in the first attempt leads to exactly one more unconditional
                    // delete-and-create; if that fails too it is only logged, and
                    // successfulRegistration stays false.
                    m_logger.TraceDebug(ex1, "Error while creating counters, retrying once");

                    try
                    {
                        if (PerformanceCounterCategory.Exists(s_categoryName))
                            PerformanceCounterCategory.Delete(s_categoryName);

                        CreateCounters(countersToCreate);

                        successfulRegistration = true;
                    }
                    catch (Exception ex2)
                    {
                        m_logger.TraceWarning(ex2, "Error while retrying to create counters");
                    }
                }
            }
            catch (Exception ex)
            {
                // Also catches failures while building countersToCreate or listing categories,
                // e.g. a NotSupportedException from FormatTypeName for a whitelisted type.
                m_logger.TraceWarning(ex, "Error while retrying to create counters");
            }

            if (successfulRegistration)
            {
                // Keys are exact measurement types; each callback opens its default-instance
                // counter immediately inside PrepareMeasurementRecorder, outside that method's
                // try, so an error while opening propagates out of this constructor.
                m_measurementDispatch = new ConcurrentDictionary<Type, Action<IMeasurement>>(
                    s_measurementTypeWhiteList.Select(
                        kvp =>
                        {
                            var callback = MakeWriteMeasurementCallback(kvp.Key, kvp.Value,
                                s_multiInstanceMeasurements.Contains(kvp.Key));
                            return new KeyValuePair<Type, Action<IMeasurement>>(kvp.Key, callback);
                        }));
            }
        }

        /// <summary>
        /// Creates every counter in one call; MultiInstance lets each counter take the named
        /// instances used below, and the order from GetCounterCreationData keeps each base counter
        /// directly after the counter that uses it.
        /// </summary>
        private void CreateCounters(IEnumerable<CounterCreationData> counters)
        {
            var createCommand = new CounterCreationDataCollection();
            createCommand.AddRange(counters.ToArray());
            PerformanceCounterCategory.Create(s_categoryName, string.Empty,
                PerformanceCounterCategoryType.MultiInstance, createCommand);
        }

        #region IMeasurementConsumerService

        /// <summary>
        /// Ends each subscription added by Subscribe.
        /// </summary>
        public void Dispose()
        {
            foreach (var disposable in m_disposables)
                disposable.Dispose();
        }

        public void Subscribe(IObservable<IMeasurement> allMeasurements)
        {
            // Each call adds another subscription, so subscribing twice writes every measurement
            // twice; the empty error handler keeps a faulting stream from throwing into Rx and
            // simply stops the feed.
            if (m_measurementDispatch != null)
                m_disposables.Add(allMeasurements.Subscribe(onNext =>
                {
                    //Get the dynamic runtime type of the measurement
                    var runtimeType = onNext.GetType();

                    Action<IMeasurement> callback;
                    // Lookup is by exact runtime type, so a subclass of a whitelisted type, or any
                    // type not in the whitelist, is ignored without error.
                    if (m_measurementDispatch.TryGetValue(runtimeType, out callback))
                        callback(onNext);
                }, c =>
                {
                }));
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Counter names produced here must match those in MakeWriteMeasurementCallback: the main
        /// counter is named by FormatTypeName, and the base, when yielded, is that name plus "
        /// base", which is what BaseCounterName points to.
        /// </summary>
        private IEnumerable<CounterCreationData> GetCounterCreationData(Type type,
            PerformanceCounterType counterType)
        {
            var typePrettyPrint = FormatTypeName(type);
            yield return new CounterCreationData
            {
                CounterName = typePrettyPrint,
                CounterHelp = string.Empty,
                CounterType = counterType
            };

            // Only the three rate or average types get a base, yielded directly after the main
            // counter; NumberOfItems32 entries yield a single counter.
            switch (counterType)
            {
                case PerformanceCounterType.RateOfCountsPerSecond32:
                    //This rate over time makes us need a base counter
                    yield return new CounterCreationData
                    {
                        CounterName = $"{typePrettyPrint} base",
                        CounterHelp = string.Empty,
                        CounterType = PerformanceCounterType.NumberOfItems32
                    };
                    break;
                case PerformanceCounterType.AverageTimer32:
                case PerformanceCounterType.AverageCount64:
                    //This rate over time makes us need a base counter
                    yield return new CounterCreationData
                    {
                        CounterName = $"{typePrettyPrint} base",
                        CounterHelp = string.Empty,
                        CounterType = PerformanceCounterType.AverageBase
                    };
                    break;
            }
        }

        /// <summary>
        /// Returns a writer that picks which counter to update per measurement and applies doit to
        /// it; any exception while writing is swallowed, so one bad measurement neither reaches the
        /// observable nor stops later ones.
        /// </summary>
        private Action<IMeasurement> PrepareMeasurementRecorder<T>(bool multiInstance, string counterName,
            Func<string, T> prepareSingleInstance, Action<T, IMeasurement> doit) where T : PerformanceCounterWrapper
        {
            // Passing null makes the open lambdas in MakeWriteMeasurementCallback fall back to
            // m_instanceName, giving the default instance that is shared by all measurements
            // without a source.
            var noInstanceCounter = prepareSingleInstance.Invoke(null);

            return m =>
            {
                try
                {
                    if (!multiInstance)
                    {
                        doit(noInstanceCounter, m);
                        return;
                    }

                    // A measurement takes the per-source path only if the type is flagged
                    // multi-instance, it implements IHasMeasurementSource and its SourceIdentifier
                    // is non-empty; otherwise it writes to the default instance.
                    var sourceIdentifier = (m as IHasMeasurementSource)?.MeasurementSource.SourceIdentifier;

                    if (string.IsNullOrEmpty(sourceIdentifier))
                    {
                        doit(noInstanceCounter, m);
                        return;
                    }

                    // Example: counter "ThreadPoolLatencyMeasurement", source "Pool1", instance
                    // "AM" gives cache key "ThreadPoolLatencyMeasurement Pool1:AM" and counter
                    // instance "Pool1:AM"; under concurrency GetOrAdd may run the factory more
                    // than once, but only one result is stored and returned.
                    var counter =
                            (T)m_instanceSpecifiedCounters.GetOrAdd(
                                $"{counterName} {sourceIdentifier}:{m_instanceName}",
                                b => prepareSingleInstance($"{sourceIdentifier}:{m_instanceName}"));

                    doit(counter, m);
                }
                catch (Exception)
                {
                }
            };
        }

        /// <summary>
        /// Builds the definition and writer for one whitelist entry; hasBase must list the same
        /// types as the switch in GetCounterCreationData, or BaseCounterName would name a counter
        /// that was never created.
        /// </summary>
        private Action<IMeasurement> MakeWriteMeasurementCallback(Type measurementType,
            PerformanceCounterType counterType, bool multiInstanceFlag)
        {
            var counterName = FormatTypeName(measurementType);
            var hasBase = counterType == PerformanceCounterType.AverageCount64 ||
                          counterType == PerformanceCounterType.AverageTimer32 ||
                          counterType == PerformanceCounterType.RateOfCountsPerSecond32;

            // The definition is captured by the open lambdas below, so every instance of this
            // counter, default or per-source, is opened from the same settings.
            var definition = new PerformanceCounterDefinition
            {
                CategoryName = s_categoryName,
                CounterName = counterName,
                HelpString = counterName,
                CounterType = counterType,
                BaseCounterName = hasBase ? $"{counterName} base" : null
            };

            switch (counterType)
            {
                // Each case casts the measurement to the value interface that the static
                // constructor checked for this counter type.
                case PerformanceCounterType.RateOfCountsPerSecond32:
                    return PrepareMeasurementRecorder<RateOfCountsPerSecondPerformanceCounter>(
                        multiInstanceFlag,
                        definition.CounterName,
                        instanceName => definition.Open<RateOfCountsPerSecondPerformanceCounter>(instanceName ?? m_instanceName, true),
                        (counter, m) =>
                        {
                            // Adds the reported count; the rate per second is derived from these
                            // increments over the sampling interval.
                            counter.IncrementBy(((IMeasurement<int>)m).Value);
                        });
                case PerformanceCounterType.AverageTimer32:
                    return PrepareMeasurementRecorder<AverageTimer32PerformanceCounter>(
                        multiInstanceFlag,
                        definition.CounterName,
                        instanceName => definition.Open<AverageTimer32PerformanceCounter>(instanceName ?? m_instanceName, true),
                        (counter, m) =>
                        {
                            // Hands the Stopwatch itself to the wrapper, which records the timing
                            // sample together with its base.
                            counter.Increment(((IMeasurement<Stopwatch>)m).Value);
                        });
                case PerformanceCounterType.AverageCount64:
                    return PrepareMeasurementRecorder<AverageCount64PerformanceCounter>(
                        multiInstanceFlag,
                        definition.CounterName,
                        instanceName => definition.Open<AverageCount64PerformanceCounter>(instanceName ?? m_instanceName, true),
                        (counter, m) =>
                        {
                            // Adds the value as one sample of the average, e.g. queue depths 4 and
                            // 6 in one interval average to 5.
                            counter.IncrementBy(((IMeasurement<int>)m).Value);
                        });
                case PerformanceCounterType.NumberOfItems32:
                    return PrepareMeasurementRecorder<NumberOfPerformanceCounter>(
                        multiInstanceFlag,
                        definition.CounterName,
                        instanceName => definition.Open<NumberOfPerformanceCounter>(instanceName ?? m_instanceName, true),
                        (counter, m) =>
                        {
                            // Sets the absolute value instead of accumulating, so the counter
                            // shows the latest reported level, such as a count of connected units.
                            counter.RawValue = ((IMeasurement<int>)m).Value;
                        } );
                // Any counter type other than the four handled here throws while the constructor
                // builds the dispatch map.
                default:
                    throw new NotSupportedException(
                        $"{counterName} doesn't implement a supported interface");
            }
        }

        /// <summary>
        /// Example: CommandQueueDepth&lt;Area&gt; has Name "CommandQueueDepth`1"; the regex keeps
        /// "CommandQueueDepth", and the arguments are formatted recursively, giving
        /// "CommandQueueDepth&lt;Area&gt;". Type.Name omits the namespace and any enclosing type,
        /// so two types with the same simple name and arguments map to one counter name.
        /// </summary>
        private static string FormatTypeName(Type type)
        {
            var genericArguments = type.GetGenericArguments();
            if (genericArguments.Any())
            {
                var builder = new StringBuilder();
                // The greedy group captures everything before the last backtick-and-digits arity
                // suffix; a type with generic arguments but no such suffix in its own name makes
                // this throw below.
                var match = Regex.Match(type.Name, @"^(.*)`\d+");
                if (match.Success)
                {
                    builder.Append(match.Groups[1].Value);
                    builder.Append("<");
                    builder.Append(string.Join(",", genericArguments.Select(FormatTypeName)));
                    builder.Append(">");

                    return builder.ToString();
                }
                throw new NotSupportedException("Unexpected generic type name");
            }
            return type.Name;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Logger created for this instance; the constructor uses it for counter-creation errors.
        /// </summary>
        private readonly IInstanceLogger m_logger;
        /// <summary>
        /// Subscriptions created by Subscribe, released in Dispose.
        /// </summary>
        private readonly List<IDisposable> m_disposables;
        /// <summary>
        /// Default counter instance name, also appended to every per-source instance name.
        /// </summary>
        private readonly string m_instanceName;
        /// <summary>
        /// Null when counter registration failed, which Subscribe checks before attaching.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Action<IMeasurement>> m_measurementDispatch;

        #endregion

        #region Statics

        /// <summary>
        /// Every counter created or opened by this service lives in this one category.
        /// </summary>
        public static string s_categoryName = "Lantedor.AccessManager.Measurements";

        /// <summary>
        /// The single source of truth for which counters exist, how measurements are dispatched and
        /// what the static constructor checks. A new entry must use one of the four counter types
        /// handled in MakeWriteMeasurementCallback and a type implementing
        /// IMeasurement&lt;Stopwatch&gt; for AverageTimer32 or IMeasurement&lt;int&gt; for the
        /// others.
        /// </summary>
        public static Dictionary<Type, PerformanceCounterType> s_measurementTypeWhiteList =
            new Dictionary<Type, PerformanceCounterType>
            {
        #region HostServerMeasurements
                {typeof(HostServerMeasurements.CommandProcessingRate<AccessPointRule>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<AccessPointRule>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<AccessPointRule>), PerformanceCounterType.AverageTimer32},
                
                {typeof(HostServerMeasurements.CommandProcessingRate<Area>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Area>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Area>), PerformanceCounterType.AverageTimer32},
                
                {typeof(HostServerMeasurements.CommandProcessingRate<Cardholder>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Cardholder>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Cardholder>), PerformanceCounterType.AverageTimer32},
                
                {typeof(HostServerMeasurements.CommandProcessingRate<Credential>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Credential>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Credential>), PerformanceCounterType.AverageTimer32},
                
                {typeof(HostServerMeasurements.CommandProcessingRate<Door>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Door>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Door>), PerformanceCounterType.AverageTimer32},
                
                {typeof(HostServerMeasurements.CommandProcessingRate<Elevator>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Elevator>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Elevator>), PerformanceCounterType.AverageTimer32},

                {typeof(HostServerMeasurements.CommandProcessingRate<Unit>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Unit>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Unit>), PerformanceCounterType.AverageTimer32},

                {typeof(HostServerMeasurements.CommandProcessingRate<Zone>), PerformanceCounterType.RateOfCountsPerSecond32},
                {typeof(HostServerMeasurements.CommandQueueDepth<Zone>), PerformanceCounterType.AverageCount64},
                {typeof(HostServerMeasurements.CommandBatchProcessingDuration<Zone>), PerformanceCounterType.AverageTimer32},
        #endregion
        #region DirectoryProxyBridgeMeasurements
                {typeof(DirectoryCommitTimeMeasurement), PerformanceCounterType.AverageTimer32},
                {typeof(DirectoryCommitPendingTasksCount), PerformanceCounterType.AverageCount64},
        #endregion
        #region DomainMeasurement
                {typeof(DomainMeasurement.UnitsConnectedCountMeasurement), PerformanceCounterType.NumberOfItems32},
                {typeof(DomainMeasurement.UnitsSynchronizingCountMeasurements), PerformanceCounterType.NumberOfItems32},
        #endregion
        #region Reporting Monitoring
                {typeof(ActivityLoggerBatchWriteDurationMeasurement), PerformanceCounterType.AverageTimer32},
                {typeof(ActivityLoggerCommitDurationMeasurement), PerformanceCounterType.AverageTimer32},
                {typeof(ActivityLoggerQueueDepthMeasurement), PerformanceCounterType.AverageCount64},
        #endregion
        #region UnitManagementMeasurement
                {typeof(UnitManagementMeasurement.ExtensionEventsActivityLoggerRendezVousDuration), PerformanceCounterType.AverageTimer32},
                {typeof(UnitManagementMeasurement.ExtensionEventProcessingTimeMeasurement), PerformanceCounterType.AverageTimer32},
                {typeof(UnitManagementMeasurement.ExtensionEventsQueueDepthMeasurement), PerformanceCounterType.AverageCount64},
                {typeof(UnitManagementMeasurement.ExtensionEventBatchSizeMeasurement), PerformanceCounterType.AverageCount64},
                {typeof(UnitManagementMeasurement.ExtensionEventEventRate), PerformanceCounterType.RateOfCountsPerSecond32},
        #endregion
        #region InstrumentedThreadPoolMeasurements
                {typeof(InstrumentedThreadPoolPublishingMeasurements.ThreadPoolLatencyMeasurement), PerformanceCounterType.AverageTimer32},
                {typeof(InstrumentedThreadPoolPublishingMeasurements.ThreadPoolWorkMeasurement), PerformanceCounterType.AverageTimer32},
        #endregion
        #region BatchEventSideEffectExecutionDuration
                {typeof(BatchEventSideEffectExecutionDuration), PerformanceCounterType.AverageTimer32},
        #endregion
            };

        /// <summary>
        /// Only these types get one counter instance per measurement source; every other
        /// whitelisted type always writes to the default instance.
        /// </summary>
        public static HashSet<Type> s_multiInstanceMeasurements = new HashSet<Type>
        {
            typeof(InstrumentedThreadPoolPublishingMeasurements.ThreadPoolLatencyMeasurement),
            typeof(InstrumentedThreadPoolPublishingMeasurements.ThreadPoolWorkMeasurement)
        };

        #endregion

        #region Code validation

        //Student safe proofing (executed a single time).
        static FeedIntoPerformanceCounters()
        {
            // Runs once, before the first instance is created or a static member is used, so a bad
            // whitelist entry stops the process before any counter is created.
            bool failingCheck = false;
            foreach (var kvp in s_measurementTypeWhiteList)
            {
                var type = kvp.Key;
                var performanceCounterType = kvp.Value;

                Type measurementInterface = null;
                // This mapping mirrors the casts in MakeWriteMeasurementCallback; changing one
                // without the other would make the callbacks fail, and their errors are swallowed.
                switch (performanceCounterType)
                {
                    case PerformanceCounterType.AverageTimer32:
                        measurementInterface = typeof(IMeasurement<Stopwatch>);
                        break;
                    case PerformanceCounterType.RateOfCountsPerSecond32:
                        measurementInterface = typeof(IMeasurement<int>);
                        break;
                    case PerformanceCounterType.AverageCount64:
                        measurementInterface = typeof(IMeasurement<int>);
                        break;
                    case PerformanceCounterType.NumberOfItems32:
                        measurementInterface = typeof(IMeasurement<int>);
                        break;
                }

                //Type isn't assignable to an interface handled by the performance counter
                if (measurementInterface == null)
                {
                    failingCheck = true;
                }

                //Type doesn't operate correctly with the assigned performance counter type (but implements the interface correctly!)
                if (!measurementInterface.IsAssignableFrom(type))
                {
                    // Example: a type implementing IMeasurement<int> but listed as AverageTimer32
                    // fails here, since AverageTimer32 expects IMeasurement<Stopwatch>.
                    failingCheck = true;
                }
            }

            //Fail fast, because we will have counter inconsistencies, and
            //this is considered a bug while writing the app, not a deployment error.
            if (failingCheck)
            {
                // FailFast ends the process immediately with this message and runs no finally
                // blocks or exception handlers, so nothing can catch this failure.
                Environment.FailFast("Bug: FeedIntoPerformanceCounters code validation failed");
            }
        }

        #endregion
    }
}
