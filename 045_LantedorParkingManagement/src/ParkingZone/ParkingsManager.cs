/*
 * Keeps one parking operator for each running parking zone that the proxy reports as owned, keyed
 * by zone guid. InitializeAsync subscribes to the proxy's zone events and then builds operators
 * for the zones already owned; the add, remove and running-state handlers keep the map in step
 * afterwards. Every change to the map runs while holding a single-slot semaphore, and readers
 * enumerate whatever dictionary the field holds at that moment. Plate reads are fanned out to
 * operators by camera position, while inventory resets and violation enforcement are routed by
 * zone guid.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.ParkingZone
{
    public class ParkingsManager : IParkingsManager, IDisposable
    {
        private readonly ILogger m_logger;
        /// <summary>
        /// A count of one lets only one writer in at a time, and unlike a lock statement it can be
        /// awaited and held across the awaits in CreateParkingOperatorAsync.
        /// </summary>
        private readonly SemaphoreSlim m_parkingsOperatorWriterLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Writers build a new dictionary and swap the reference, so a reader iterating the old
        /// one, such as DispatchReadAsync, never sees it change mid-enumeration.
        /// </summary>
        private ImmutableDictionary<Guid, IParkingOperator> m_parkingOperators =
            ImmutableDictionary.Create<Guid, IParkingOperator>();
        private readonly IParkingOperatorFactory m_parkingOperatorFactory;
        private readonly IParkingManagementProxy m_pmProxy;
        private readonly RelativeMotionParser m_relativeMotionParser;
        private bool m_disposed;

        public ParkingsManager(IParkingManagementProxy pmProxy, IParkingOperatorFactory parkingOperatorFactory)
        {
            m_logger = LoggerFactory.Build(this);
            m_pmProxy = pmProxy;
            m_parkingOperatorFactory = parkingOperatorFactory;
            m_relativeMotionParser = new RelativeMotionParser(m_logger);
        }

        public void Dispose()
        {
            // A second call returns here, so operators and the logger are disposed only once.
            if (m_disposed)
                return;

            m_disposed = true;
            // Unsubscribing first keeps proxy events from creating or removing operators while
            // they are being disposed.
            UnsubscribePmProxy();
            foreach (var parkingOperator in ParkingOperators)
            {
                parkingOperator.Dispose();
            }
            ((IDisposable)m_logger).Dispose();
        }

        private async void OnParkingZoneAdded(object sender, ParkingEntityUpdatedEventArgs e)
        {
            // Zones the proxy does not return as owned are ignored before the semaphore is taken.
            var parkingZone = m_pmProxy.GetOwnedParkingZone(e.ParkingEntityGuid);
            if (parkingZone == null)
                return;
            // The handler is async void, so nothing awaits it; the semaphore queues it behind any
            // other writer, including InitializeAsync.
            await m_parkingsOperatorWriterLock.WaitAsync();
            try
            {
                await CreateParkingOperatorAsync(parkingZone);
            }
            finally
            {
                m_parkingsOperatorWriterLock.Release();
            }
        }

        private async void OnParkingZoneRemoved(object sender, ParkingEntityUpdatedEventArgs e)
        {
            await m_parkingsOperatorWriterLock.WaitAsync();
            try
            {
                // Not finding the guid in the map is not an error; RemoveParkingZone then does
                // nothing.
                RemoveParkingZone(e.ParkingEntityGuid);
            }
            finally
            {
                m_parkingsOperatorWriterLock.Release();
            }
        }
        
        private async void OnParkingZoneRunningStateChanged(object sender, ParkingEntityUpdatedEventArgs e)
        {
            var parkingZone = m_pmProxy.GetOwnedParkingZone(e.ParkingEntityGuid);
            if (parkingZone == null)
                return;
            await m_parkingsOperatorWriterLock.WaitAsync();

            try
            {
                // Only two transitions act: running without an operator creates one, and stopped
                // with an operator removes it; the other combinations leave the map unchanged.
                if (parkingZone.Running && !m_parkingOperators.ContainsKey(parkingZone.EntityGuid))
                {
                    m_logger.Info?.Trace(
                        $"Parking zone [{parkingZone.EntityGuid} - {parkingZone.Name}] is now running. Creating the operator");
                    await CreateParkingOperatorAsync(parkingZone);
                }
                else if (!parkingZone.Running && m_parkingOperators.ContainsKey(parkingZone.EntityGuid))
                {
                    m_logger.Info?.Trace(
                        $"Parking zone [{parkingZone.EntityGuid} - {parkingZone.Name}] is no more running. Deleting the operator");
                    RemoveParkingZone(e.ParkingEntityGuid);
                }
            }
            finally
            {
                m_parkingsOperatorWriterLock.Release();
            }
        }

        [UserCommand("Parking management commands")]
        [DebugMethod(DisplayName = "Print Parkings Overview", Description = "List the basic statistic of all the parkings")]
        public string PrintParkingsOverview()
        {
            var sb = new StringBuilder();
            sb.AppendLine();
            // The output starts with an empty line, followed by one line per operator's ToString.
            ParkingOperators.ForEach(p => sb.AppendLine(p.ToString()));
            return sb.ToString();
        }

        [UserCommand("Parking management commands")]
        [DebugMethod(DisplayName = "Print Parking Sessions", Description = "List the sessions information for a parking")]
        public string PrintParkingSessions(string parkingName)
        {
            var sb = new StringBuilder();
            sb.AppendLine();
            // The name match ignores case, and if several zones share a name the first one in
            // dictionary order is used; no match returns just the empty line.
            var parkingOperator = ParkingOperators.FirstOrDefault(p => string.Equals(p.ParkingZone.Name, parkingName, StringComparison.InvariantCultureIgnoreCase));
            if (parkingOperator is null) return sb.ToString();
            foreach (var session in parkingOperator.ParkingSessions)
            {   
                sb.AppendLine(session.ToString());
            }
            return sb.ToString();
        }

        public Task DispatchReadAsync(LprReadEvent lprReadEvent)
        {
            Guard.ArgumentNotNull(lprReadEvent, nameof(lprReadEvent));

            // The motion is parsed once per read and reused for every operator's camera lookup.
            var relativeMotion = m_relativeMotionParser.Parse(lprReadEvent.AttributesXml);
            var readTasks = new List<Task>();
            // Evaluate at runtime which parking operator owns the camera that the read came from
            foreach (var parkingOperator in ParkingOperators)
            {
                var devicePosition = parkingOperator.ParkingZone
                    .GetCameraDirectionForRead(lprReadEvent.DeviceId, relativeMotion);
                // Undefined means this zone does not use the camera for this motion. One camera
                // can serve several zones, so a single read can start several tasks; any defined
                // position other than Entry is passed as false.
                if (devicePosition != ParkingCameraPosition.Undefined)
                {
                    readTasks.Add(parkingOperator.ProcessReadEventAsync(lprReadEvent, devicePosition == ParkingCameraPosition.Entry));
                }
            }

            if (readTasks.Any() == false)
            {
                m_logger.Debug?.Trace($"Ignoring read {lprReadEvent.Plate?.Value ?? "Unknown"} from device {lprReadEvent.DeviceId} with " +
                                      $"relative motion {relativeMotion}. No assigned devices are associated with the read.");
            }

            // With no matching operator the list is empty and WhenAll returns an already completed
            // task.
            return Task.WhenAll(readTasks);
        }
        
        /// <summary>
        /// Each call returns the values of the dictionary current at that moment, not a live view.
        /// </summary>
        public IEnumerable<IParkingOperator> ParkingOperators => m_parkingOperators.Values;

        public IEnumerable<ParkingStatistic> GetParkingsStatistics()
        {
            // Statistics are collected eagerly, so the result does not change if operators are
            // added or removed later.
            var statistics = new List<ParkingStatistic>();
            foreach (var parkingOperator in ParkingOperators)
            {
                statistics.Add(parkingOperator.GetStatistics());
            }

            return statistics;
        }
        
        public async Task InitializeAsync()
        {
            m_logger.Info?.Trace("Initializing the parking manager");
            // Subscribing before loading means a zone added during the load waits on the
            // semaphore, and the ContainsKey check in CreateParkingOperatorAsync stops it from
            // getting a second operator.
            SubscribePmProxy();
            await m_parkingsOperatorWriterLock.WaitAsync();
            try
            {
                foreach (var parkingZone in m_pmProxy.OwnedParkingZones)
                {
                    await CreateParkingOperatorAsync(parkingZone);
                }
            }
            finally
            {
                m_parkingsOperatorWriterLock.Release();
            }
        }

        public Task ResetInventoryAsync(Guid parkingZoneId)
        {
            // Reads the current dictionary without the semaphore; an unknown guid yields a
            // completed task from WhenAll with no arguments.
            if (m_parkingOperators.TryGetValue(parkingZoneId, out var parkingOperator))
            {
                return parkingOperator.ResetInventoryAsync();
            }

            return Task.WhenAll();
        }

        public Task EnforceViolationsAsync(Guid parkingZoneId, ICollection<Guid> sessionIds)
        {
            if (m_parkingOperators.TryGetValue(parkingZoneId, out var parkingOperator))
            {
                return parkingOperator.EnforceViolationsAsync(sessionIds);
            }

            return Task.WhenAll();
        }

        private async Task CreateParkingOperatorAsync(IBOParkingZone parkingZone)
        {
            // Non-running zones get no operator; OnParkingZoneRunningStateChanged creates one
            // later when the zone starts running.
            if (parkingZone.Running == false)
            {
                m_logger.Info?.Trace($"Parking operator NOT created for parking zone [{parkingZone.EntityGuid} - {parkingZone.Name}] " +
                                     $"because the running state is 'Not running'");
                return;
            }

            try
            {
                // Skips zones that already have an operator, so repeated add or running events for
                // the same guid build only one.
                if (m_parkingOperators.ContainsKey(parkingZone.EntityGuid) == false)
                {
                    var parkingOperator = await m_parkingOperatorFactory.BuildAsync(parkingZone);
                    // Add returns a new dictionary, and assigning it to the field is what makes
                    // the operator visible to readers.
                    m_parkingOperators = m_parkingOperators.Add(parkingZone.EntityGuid, parkingOperator);
                }
            }
            catch (Exception ex)
            {
                // A factory failure is logged as a warning and not rethrown, so the zone stays
                // without an operator and the caller goes on.
                m_logger.Warning?.Trace(ex, $"Exception occurred: can't create the parking operator");
            }
            m_logger.Info?.Trace($"Parking operator created for parking zone [{parkingZone.EntityGuid} - {parkingZone.Name}]");
        }

        private void RemoveParkingZone(Guid parkingZoneId)
        {
            if (m_parkingOperators.ContainsKey(parkingZoneId))
            {
                // The operator is disposed before its entry is dropped, since nothing else refers
                // to it after removal.
                m_parkingOperators[parkingZoneId].Dispose();
                m_parkingOperators = m_parkingOperators.Remove(parkingZoneId);
                m_logger.Info?.Trace($"Parking operator deleted for parking zone [{parkingZoneId}]");
            }
        }

        private void SubscribePmProxy()
        {
            // These handler registrations must match the removals in UnsubscribePmProxy so that
            // Dispose detaches all three.
            m_pmProxy.ParkingZoneAdded += OnParkingZoneAdded;
            m_pmProxy.ParkingZoneRemoved += OnParkingZoneRemoved;
            m_pmProxy.ParkingZoneRunningStateChanged += OnParkingZoneRunningStateChanged;
        }

        private void UnsubscribePmProxy()
        {
            m_pmProxy.ParkingZoneAdded -= OnParkingZoneAdded;
            m_pmProxy.ParkingZoneRemoved -= OnParkingZoneRemoved;
            m_pmProxy.ParkingZoneRunningStateChanged -= OnParkingZoneRunningStateChanged;
        }
    }
}
