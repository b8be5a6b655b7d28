/*
 * Builds a parking session from its events and derives its state, timestamps and durations from
 * them. The constructor sorts the events by UTC time and then event type, drops everything later
 * than the ParkingUnpaid event, and copies the session, zone, rule and time zone ids from the
 * first remaining event. Every computed property is re-evaluated from that list on each access.
 * Durations run from an event to the one after it, step over ParkingEnd events, and fall back to
 * the current UTC time when the event is the last one.
 */
using Lantedor.ParkingManagement.Database.Repository;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.ParkingManagement.Database.Domain.Model
{
    public sealed class Session : BaseModel
    {
        /// <summary>
        /// Kept in the order set by the constructor; the index-based duration helpers depend on
        /// that order.
        /// </summary>
        private readonly List<Event> m_events;

        public Session(IEnumerable<Event> events)
        {
            Guard.ArgumentNotNull(events, nameof(events));
            // Ties on TimestampUtc are broken by the numeric event type, so events logged at the
            // same instant still get a fixed order.
            m_events = events.OrderBy(e => e.TimestampUtc).ThenBy(e => e.EventType).ToList();

            // SingleOrDefault throws if more than one ParkingUnpaid event is passed in.
            var completedEvent = m_events.SingleOrDefault(s => s.EventType == (int)EventType.ParkingUnpaid);
            if (completedEvent != null)
            {
                // Only strictly later events are removed; events sharing the ParkingUnpaid
                // timestamp stay and can sort after it when their type number is higher.
                m_events.RemoveAll(e => e.TimestampUtc > completedEvent.TimestampUtc);
            }

            if (m_events.Any())
            {
                var firstEvent = m_events.First();
                // SessionId.Value throws if the first event has no session id; with no events, all
                // ids keep their default values.
                Id = firstEvent.SessionId.Value;
                ZoneId = firstEvent.ZoneId;
                RuleId = firstEvent.RuleId;
                TimeZoneId = firstEvent.TimeZoneId;
            }
        }

        public Session() : this(new List<Event>())
        {
        }

        public Guid ZoneId { get; set; }
        public IEnumerable<Event> Events => m_events;
        public override Guid Id { get; set; }
        public Guid RuleId { get; set; }

        /// <summary>
        /// Entry and exit read ids come from the first event with a matching read sub type;
        /// SessionReadId prefers the entry read and falls back to the exit read.
        /// </summary>
        public long? EntryReadInternalId => Events.FirstOrDefault(e => e.EventSubType == (int)ReadSubType.ENTRY)?.InternalReadId;
        public long? ExitReadInternalId => Events.FirstOrDefault(e => e.EventSubType == (int)ReadSubType.EXIT || e.EventSubType == (int)ReadSubType.EXIT_PAID)?.InternalReadId;
        public long? SessionReadId => EntryReadInternalId ?? ExitReadInternalId;
        /// <summary>
        /// This and the other SingleOrDefault lookups throw if the session holds two events of the
        /// looked-up type.
        /// </summary>
        public DateTime? CompletedTime => Events.SingleOrDefault(e => e.EventType == (int)EventType.ParkingUnpaid)?.TimestampUtc;
        public TimeSpan ConvenienceDuration => ComputeSessionStateDuration(EventType.ParkingConvenience);
        public DateTime? EntryReadTimestamp => Events.FirstOrDefault(e => e.EventSubType == (int)ReadSubType.ENTRY)?.ReadTimestampUtc;
        public DateTime? ExitReadTimestamp => Events.FirstOrDefault(e => e.EventSubType == (int)ReadSubType.EXIT || e.EventSubType == (int)ReadSubType.EXIT_PAID)?.TimestampUtc;
        public DateTime? ConvenienceTime => Events.SingleOrDefault(e => e.EventType == (int)EventType.ParkingConvenience)?.TimestampUtc;
        public TimeSpan EnforcedDuration => ComputeSessionStateDuration(EventType.ParkingEnforced);
        public DateTime? EnforcedTime => Events.SingleOrDefault(e => e.EventType == (int)EventType.ParkingEnforced)?.TimestampUtc;
        public TimeSpan GraceDuration => ComputeSessionStateDuration(EventType.ParkingGrace);
        public DateTime? GraceTime => Events.SingleOrDefault(e => e.EventType == (int)EventType.ParkingGrace)?.TimestampUtc;
        public TimeSpan PaidDuration => ComputePaidTimeDuration();
        /// <summary>
        /// Events are in ascending order, so the first ParkingPaid event is taken here and the last
        /// in LastPaidTime.
        /// </summary>
        public DateTime? FirstPaidTime => Events.FirstOrDefault(e => e.EventType == (int) EventType.ParkingPaid)?.TimestampUtc;
        public DateTime? LastPaidTime => Events.LastOrDefault(e => e.EventType == (int) EventType.ParkingPaid)?.TimestampUtc;
        public DateTime? StartTime => Events.SingleOrDefault(e => e.EventType == (int)EventType.ParkingStart)?.TimestampUtc;
        public TimeSpan TotalDuration => ComputeTotalDuration();
        public TimeSpan ViolationDuration => ComputeSessionStateDuration(EventType.ParkingViolation);
        public DateTime? ViolationTime => Events.SingleOrDefault(e => e.EventType == (int)EventType.ParkingViolation)?.TimestampUtc;

        public EventType State => GetCurrentState();
        public Event LastEvent => Events.LastOrDefault();

        public string TimeZoneId { get; set; }

        /// <summary>
        /// The explicit ParkingUnpaid check is needed because an event with the same timestamp and
        /// a higher type number can sort after it and would otherwise become the state.
        /// </summary>
        public EventType GetCurrentState()
        {
            //if there is a completed event, the session is completed
            if (Events.Any(e => e.EventType == (int)EventType.ParkingUnpaid))
                return EventType.ParkingUnpaid;

            // An empty session is also reported as ParkingUnpaid; otherwise the last event's type
            // is the state.
            var lastEvent = LastEvent;
            if (lastEvent == null)
            {
                return EventType.ParkingUnpaid;
            }
            return (EventType)lastEvent.EventType;
        }

        /// <summary>
        /// Only the first event of the given type is measured, e.g. Violation at 10:00 followed by
        /// Enforced at 10:45 gives 45 minutes; the result is zero if the type never occurs.
        /// </summary>
        public TimeSpan ComputeSessionStateDuration(EventType state)
        {
            var eventIndex = m_events.FindIndex(e => e.EventType == (int)state);
            return eventIndex >= 0 ? ComputeTimeToNextEvent(eventIndex) : TimeSpan.Zero;
        }

        private TimeSpan ComputeTotalDuration()
        {
            var startTime = StartTime;
            if (!startTime.HasValue)
            {
                return TimeSpan.Zero;
            }
            // A session with no ParkingUnpaid event is measured up to now, so the value keeps
            // growing between reads.
            var endTime = CompletedTime ?? DateTime.UtcNow;
            return endTime - startTime.Value;
        }

        /// <summary>
        /// Compute the duration that the session indicates that the vehicle has paid the parking fees
        /// </summary>
        private TimeSpan ComputePaidTimeDuration()
        {
            // Every ParkingPaid event adds its span to the next event, so Paid 10:00, Paid 10:30,
            // Unpaid 11:00 gives 30 + 30 = 60 minutes.
            var eventIndices = Enumerable.Range(0, m_events.Count).Where(index => m_events[index].EventType == (int)EventType.ParkingPaid);

            var eventDuration = TimeSpan.Zero;
            eventIndices.ForEach(i => eventDuration += ComputeTimeToNextEvent(i));

            return eventDuration;
        }

        /// <summary>
        /// Computes the difference between an the event specified by the index parameter and the event after it
        /// </summary>
        private TimeSpan ComputeTimeToNextEvent(int eventIndex)
        {
            // This is null when the event is the last one, which makes the span run until
            // DateTime.UtcNow.
            var nextEvent = eventIndex + 1 >= m_events.Count ? null : m_events[eventIndex + 1];

            var stateDuration = (nextEvent?.TimestampUtc ?? DateTime.UtcNow) - m_events[eventIndex].TimestampUtc;
            // A following ParkingEnd does not end the span; its own span is added recursively, so
            // Grace 10:00, End 10:05, Violation 10:20 gives a Grace span of 20 minutes, and
            // consecutive ParkingEnd events chain.
            if (nextEvent != null && nextEvent.EventType == (int)EventType.ParkingEnd)
            {
                stateDuration += ComputeTimeToNextEvent(eventIndex + 1);
            }
            return stateDuration;
        }
    }
}
