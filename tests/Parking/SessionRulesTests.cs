// Rules of 045 that a vehicle's session rests on: the session state machine's transitions (free,
// paid, grace and violation time run on real timers, shortened) and the fuzzy plate match of an
// exit read to a session.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Matching;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.PbpSync;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu;
using Xunit;

namespace Tests.Parking
{
    /// <summary>
    /// Runs SessionStateMachine directly with a fake rule, workflow and pay-by-plate connection.
    /// Every state change goes into a BlockingCollection, so each test asserts the exact sequence
    /// of transitions in order.
    /// </summary>
    public class SessionRulesTests
    {
        /// <summary>
        /// Every duration and flag the machine reads comes from here. Tests set only what they need
        /// and leave the other durations at zero.
        /// </summary>
        class Rule : ISessionRule
        {
            public Guid ParkingZoneRuleId { get; set; } = Guid.NewGuid();
            public bool HasParkingZoneRuleAssigned { get; set; } = true;
            public bool ParkingZoneRuleRemoved => false;
            public TimeSpan GracePeriod { get; set; }
            public TimeSpan ConvenienceTime { get; set; }
            public bool UsePbp { get; set; }
            public TimeSpan DefaultExpirationDelay { get; set; }
            public Guid PbPPermitId { get; set; }
            public string Name => "rule";
        }

        /// <summary>Stores every transition's event, as the workflow does once the database took it.</summary>
        class Workflow : ITransitionWorkflow
        {
            public Task<Event> ProcessAsync(IParkingSession session, SessionState destination, SessionTrigger trigger,
                                            DateTime timestampUtc, DateTime? expirationUtc, string xmlAttribute)
            {
                // The event type is the destination state's integer value, and the event is added
                // to the session the way a stored event would be.
                var e = new Event { EventType = (int)destination, ExpirationUtc = expirationUtc, AttributesXml = xmlAttribute, TimestampUtc = timestampUtc };
                session.Events.Add(e);
                return Task.FromResult(e);
            }
            public void Dispose() { }
        }

        class Permits : IPbpSyncConnection
        {
            /// <summary>
            /// Gets the default expiration the machine passed in and builds the answer from it.
            /// Checks counts the calls, so an answer can differ between the first check and later
            /// ones.
            /// </summary>
            public Func<DateTime, PbpPermitValidationResult> Answer;
            public int Checks;
            public Task<PbpPermitValidationResult> ValidatePermitAsync(string plateNumber, string plateState, Guid permitId, DateTime defaultExpiration, CancellationToken ct)
            {
                // Interlocked because checks can arrive from timer threads while a test reads
                // Checks.
                Interlocked.Increment(ref Checks);
                return Task.FromResult(Answer(defaultExpiration));
            }
            public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged { add { } remove { } }
            public ConnectionStatus ConnectionStatus => ConnectionStatus.Connected;
            public Task OpenAsync() => Task.CompletedTask;
            public Task<bool> ActivateMatchingAsync() => Task.FromResult(true);
            public Task<bool> PingAsync() => Task.FromResult(true);
            public void Dispose() { }
        }

        /// <summary>
        /// Every timed period is 300 ms, which keeps the tests short; Expect waits up to 10 s for
        /// each transition.
        /// </summary>
        private static readonly TimeSpan Short = TimeSpan.FromMilliseconds(300);

        private static (ISessionStateMachine Machine, BlockingCollection<SessionState> States) Start(ISessionRule rule, IPbpSyncConnection permits = null)
        {
            var session = new ParkingSession
            {
                Id = Guid.NewGuid(),
                EntryVehicle = new Vehicle { PlateNumber = "ABC123", TimestampUtc = DateTime.UtcNow },
                MaxSessionDuration = TimeSpan.FromHours(1),
                Rule = rule,
            };
            var machine = SessionStateMachine.Build(null, permits, new Workflow(), session);
            // Machine and session refer to each other, and this link is set before StartOrResume.
            session.StateMachine = machine;
            var states = new BlockingCollection<SessionState>();
            // The handler is subscribed before StartOrResume, so the first transition, Started, is
            // not missed.
            machine.SessionStateChanged += (s, e) => states.Add(e.DestinationState);
            machine.StartOrResume();
            return (machine, states);
        }

        private static void Expect(BlockingCollection<SessionState> states, params SessionState[] expected)
        {
            foreach (var state in expected)
            {
                // Takes transitions one at a time and compares each to the expected state in
                // order. A wrong state, or 10 s with no transition, fails the test.
                Assert.True(states.TryTake(out var actual, TimeSpan.FromSeconds(10)), $"no transition to {state}");
                Assert.Equal(state, actual);
            }
        }

        [Fact]
        public void FreeTimeRunsIntoGraceThenViolationUntilEnforcedAndExit()
        {
            var (machine, states) = Start(new Rule { ConvenienceTime = Short, GracePeriod = Short });
            var completed = new ManualResetEventSlim();
            machine.ParkingSessionCompleted += (s, e) => completed.Set();
            Expect(states, SessionState.Started, SessionState.ConvenienceTime, SessionState.GracePeriod, SessionState.InViolation);

            // Enforcement is asked for only after InViolation is seen, and the exit then completes
            // the session from Enforced.
            machine.TriggerViolationEnforcedAsync().Wait();
            Expect(states, SessionState.Enforced);
            machine.TriggerVehicleExited(new Vehicle { PlateNumber = "ABC123", TimestampUtc = DateTime.UtcNow });
            Expect(states, SessionState.Completed);
            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void WithoutGraceOrRuleTheVehicleIsInViolation()
        {
            // With no grace period, free time goes straight to InViolation.
            Expect(Start(new Rule { ConvenienceTime = Short }).States,
                   SessionState.Started, SessionState.ConvenienceTime, SessionState.InViolation);
            // With no rule assigned, Started leads straight to InViolation with no free time.
            Expect(Start(new Rule { HasParkingZoneRuleAssigned = false }).States,
                   SessionState.Started, SessionState.InViolation);
        }

        [Fact]
        public void PayByPlateRuleGivesPaidTimeWhilePaidAndViolationOnceNot()
        {
            var permits = new Permits();
            // Trace: the first check matches ABC123 with paid time ending Short (300 ms) from now,
            // so the state is PaidTime. When that runs out, a second check returns an empty result
            // and the state becomes InViolation.
            permits.Answer = expiration => permits.Checks == 1
                ? new PbpPermitValidationResult(expiration, new[] { new PbpPermitMatch("ABC123", "QC", "p", null, DateTime.UtcNow + Short) })
                : new PbpPermitValidationResult();
            var (_, states) = Start(new Rule { ConvenienceTime = Short, UsePbp = true, DefaultExpirationDelay = TimeSpan.FromHours(1) }, permits);
            Expect(states, SessionState.Started, SessionState.ConvenienceTime, SessionState.ValidatingPaidTime, SessionState.PaidTime,
                   SessionState.ValidatingPaidTime, SessionState.InViolation);

            // A check that fails at the server still gives paid time, until the default expiration.
            var failing = new Permits { Answer = expiration => new PbpPermitValidationResult(expiration, null, PbpPermitValidationError.ServerUnreachable) };
            var (machine, more) = Start(new Rule { ConvenienceTime = Short, UsePbp = true, GracePeriod = Short, DefaultExpirationDelay = TimeSpan.FromHours(1) }, failing);
            Expect(more, SessionState.Started, SessionState.ConvenienceTime, SessionState.ValidatingPaidTime, SessionState.PaidTime);
            // A failed check gives paid time until the default expiration, one hour away, so no
            // transition arrives within 600 ms.
            Assert.False(more.TryTake(out _, Short + Short));
            Assert.Equal(SessionState.PaidTime, machine.CurrentState);
        }

        [Fact]
        public void ExitPlateMatchesTheNearestEntryWithinTheTolerance()
        {
            var configuration = new ConfigurationManager(new XmlAutoVu());
            // A tolerance of 2 lets an exit plate differ from an entry plate by up to two edits.
            configuration.UpdateConfiguration(new XmlAutoVu { ModulesSettings = { ParkingManagement = { MatchToleranceThreshold = 2 } } });
            var matcher = new LevenshteinDistanceMatcher(configuration);
            IParkingSession Entry(string plate, int minutes) => new ParkingSession
            {
                EntryVehicle = new Vehicle { PlateNumber = plate, TimestampUtc = DateTime.UtcNow.AddMinutes(minutes) },
            };
            var sessions = new[] { Entry("ABC123", 0), Entry("XYZ789", 1), Entry("ABD124", 2) };

            Assert.Same(sessions[0], matcher.MatchAsync(sessions, "ABC123").Result);
            // One substitution, 8 for B, is within the tolerance.
            Assert.Same(sessions[0], matcher.MatchAsync(sessions, "A8C123").Result);
            // ABD12 is one deletion from ABD124 but two edits (C to D, then drop 3) from ABC123,
            // so the nearest entry, sessions[2], wins.
            Assert.Same(sessions[2], matcher.MatchAsync(sessions, "ABD12").Result);
            // QQQ999 is more than two edits from every entry, so there is no match.
            Assert.Null(matcher.MatchAsync(sessions, "QQQ999").Result);

            configuration.UpdateConfiguration(new XmlAutoVu());
            // With default settings the one-character difference is no longer accepted.
            Assert.Null(matcher.MatchAsync(sessions, "A8C123").Result);
        }
    }
}
