/*
 * Runs one parking session through its lifecycle with the Stateless library. A vehicle entry or an
 * unknown exit starts the session. A matched zone rule then leads through convenience time,
 * optional pay-by-phone paid-time validation and a grace period, and otherwise into violation and
 * enforcement. Each entry action records a session event through the transition workflow, then
 * schedules the next trigger on the transition timer. A separate max-session timer, the exit,
 * reentry and inventory-reset triggers, and rule deletion all end the session in Completed.
 * Callers build the machine, call StartOrResume once, then feed external triggers, and dispose it
 * when done.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.ParkingManagement.Database.Domain;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Extensions;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.PbpSync;
using Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu;
using EventType = Lantedor.Synergis.Common.Enumerations.EventType;
using Stateless;

namespace Lantedor.ParkingManagement.ParkingSessions.StateMachine
{
    /// <summary>
    /// Timer callbacks, thread-pool tasks and async entry handlers can all reach the shared
    /// Stateless machine, so several handlers first check IsClosed and stop once the session is
    /// completed or disposed.
    /// </summary>
    public class SessionStateMachine : ISessionStateMachine
    {
        private readonly ILogger m_logger;
        /// <summary>
        /// Fires MaxSessionTimeExceeded on its own, so this deadline is unaffected by the timer
        /// that schedules ordinary transitions.
        /// </summary>
        private readonly IExpirationTimer m_maxSessionTimer;
        private readonly IPbpSyncConnection m_pbpSyncConnection;
        private readonly ITransitionWorkflow m_transitionWorkflow;
        private readonly IParkingRuleMatcher m_ruleMatcher;
        private readonly IParkingSession m_session;
        /// <summary>
        /// Every internal trigger is fired through this timer, with a delay or an absolute UTC
        /// time.
        /// </summary>
        private readonly IExpirationTimer m_stateTransitionTimer;
        /// <summary>
        /// Cancelled when the session completes or is disposed, which makes a pending permit
        /// validation stop without firing a transition.
        /// </summary>
        private readonly CancellationTokenSource m_cts = new CancellationTokenSource();

        private bool m_disposed;
        /// <summary>
        /// Parameterized form of ValidationError, used when paid time is allowed but validation
        /// reported an error, so StartPaidTime still receives the validation result.
        /// </summary>
        private StateMachine<SessionState, SessionTrigger>.TriggerWithParameters<PbpPermitValidationResult> m_permitValidationPbpIssueTrigger;

        /// <summary>
        /// Parameterized form of PaidTimeValid, so the validation result is passed into
        /// StartPaidTime when PaidTime is entered.
        /// </summary>
        private StateMachine<SessionState, SessionTrigger>.TriggerWithParameters<PbpPermitValidationResult> m_permitValidationSucceededTrigger;

        private StateMachine<SessionState, SessionTrigger> m_stateMachine;

        /// <summary>
        /// Volatile because timer callbacks and thread-pool tasks read it while an entry handler
        /// may be setting it.
        /// </summary>
        private volatile bool m_isCompleted;

        /// <summary>
        /// Stores the collaborators, then builds the Stateless configuration with the given initial
        /// state, so a persisted session can be rebuilt in a state other than Initial.
        /// </summary>
        internal SessionStateMachine(IParkingRuleMatcher ruleMatcher,
                                     IPbpSyncConnection pbpSyncConnection,
                                     ITransitionWorkflow transitionWorkflow,
                                     IParkingSession parkingSession,
                                     IExpirationTimer sessionTransitionTimer,
                                     IExpirationTimer maxSessionTimer,
                                     SessionState initialState = SessionState.Initial)
        {
            m_session = parkingSession;
            m_logger = LoggerFactory.Build(this);
            m_stateTransitionTimer = sessionTransitionTimer;
            m_pbpSyncConnection = pbpSyncConnection;
            m_transitionWorkflow = transitionWorkflow;
            m_ruleMatcher = ruleMatcher;
            m_maxSessionTimer = maxSessionTimer;
            ConfigureStateMachine(initialState);
        }

        public SessionState CurrentState => m_stateMachine.State;

        /// <summary>
        /// Renders the configured states and triggers as a UML dot graph, for inspection only.
        /// </summary>
        public string DotGraphStateMachine => Stateless.Graph.UmlDotGraph.Format(m_stateMachine.GetInfo());

        /// <summary>
        /// A zero grace period counts as none; the guards on ConvenienceTimeExpired and
        /// PaidTimeInvalid then skip GracePeriod and go straight to InViolation.
        /// </summary>
        private bool HasGracePeriod => m_session.Rule.GracePeriod != TimeSpan.Zero;

        private bool IsClosed => m_isCompleted || m_disposed;

        private bool IsPbPSession => m_session.Rule.UsePbp;

        /// <summary>
        /// Safe to call twice; the second call returns at once. Afterwards the public triggers
        /// throw ObjectDisposedException, and handlers already in flight return through IsClosed.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            m_cts.Cancel();
            m_stateTransitionTimer.Dispose();
            m_maxSessionTimer.Dispose();
            m_logger.Dispose();
        }

        public event EventHandler<EventArgs<Guid>> ParkingSessionCompleted;
        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        private void OnParkingSessionStateChanged(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            SessionStateChanged?.Invoke(this, new SessionStateChangedEventArgs(m_session.Id, transition.Source, transition.Destination, transition.Trigger));
        }

        private void OnSessionCompleted()
        {
            ParkingSessionCompleted?.Invoke(this, new EventArgs<Guid>(m_session.Id));
        }

        /// <summary>
        /// Registered through OnTransitioned, so every accepted transition is traced and
        /// republished as SessionStateChanged until the session is closed.
        /// </summary>
        private void OnStateMachineTransitioned(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            m_logger.Debug?.Trace($"Session ({m_session?.Id}) for vehicle {m_session?.IdentityPlateNumber} transition from {transition.Source} to " +
                                  $"{transition.Destination} triggered by {transition.Trigger}");
            OnParkingSessionStateChanged(transition);
        }

        /// <summary>
        /// Stateless calls this instead of throwing when a trigger is not permitted in the current
        /// state, for example VehicleEnforced while already Enforced, so invalid triggers only
        /// produce an error trace.
        /// </summary>
        private void OnUnhandledTrigger(SessionState state, SessionTrigger triger)
        {
            if (IsClosed)
            {
                return;
            }

            var message = "Parking session state machine invalid transition triggered. " +
                          $"Session: {m_session?.Id}, Vehicle: {m_session?.IdentityPlateNumber}, State : {state}, Trigger: {triger}";

            m_logger.Error?.Trace(message);
        }

        /// <summary>
        /// Entry action for InViolation. The violation is stamped at the expiration of the last
        /// recorded event, such as the end of grace or convenience time, and falls back to now when
        /// there is no event or no expiration.
        /// </summary>
        private async void OnVehicleInViolation(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            // Entry actions are async void, so any exception must be caught here; otherwise it
            // would escape to the synchronization context instead of reaching the caller of Fire.
            try
            {
                var timestampUtc = m_session.Events.LastOrDefault()?.ExpirationUtc ?? DateTime.UtcNow;
                await ProcessParkingSessionEvent(transition, timestampUtc);
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// Entry action for Enforced; the enforcement event is stamped with the current time.
        /// </summary>
        private async void OnViolationEnforced(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            try
            {
                await ProcessParkingSessionEvent(transition, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        public static ISessionStateMachine Build(IParkingRuleMatcher ruleMatcher,
                                                 IPbpSyncConnection pbpSyncConnection,
                                                 ITransitionWorkflow transitionWorkflow,
                                                 IParkingSession parkingSession,
                                                 IExpirationTimer sessionTransitionTimer,
                                                 IExpirationTimer maxSessionTimer,
                                                 SessionState initialState = SessionState.Initial)
        {
            return new SessionStateMachine(ruleMatcher, pbpSyncConnection, transitionWorkflow, parkingSession, sessionTransitionTimer, maxSessionTimer, initialState);
        }

        /// <summary>
        /// Convenience overload that creates a fresh ExpirationTimer for transitions and another
        /// for the max-session limit.
        /// </summary>
        public static ISessionStateMachine Build(IParkingRuleMatcher ruleMatcher,
                                                 IPbpSyncConnection pbpSyncConnection,
                                                 ITransitionWorkflow transitionWorkflow,
                                                 IParkingSession parkingSession,
                                                 SessionState initialState = SessionState.Initial)
        {
            return Build(ruleMatcher, pbpSyncConnection, transitionWorkflow, parkingSession, new ExpirationTimer(), new ExpirationTimer(), initialState);
        }

        /// <summary>
        /// In Initial, an entry vehicle starts the session through VehicleEntered, and an exit with
        /// no entry starts it through UnknownVehicleExited; with neither, nothing happens. A
        /// restored session instead completes if its zone rule was removed. Otherwise it re-arms
        /// the max-session deadline from the entry time and fires Resume one second later. Resume
        /// re-enters the current state, so its entry action runs again without recording a new
        /// event.
        /// </summary>
        public void StartOrResume()
        {
            ThrowIfDisposed();

            if (CurrentState == SessionState.Initial)
            {
                if (m_session.EntryVehicle != null)
                {
                    Transition(SessionTrigger.VehicleEntered);
                }
                else if (m_session.ExitVehicle != null)
                {
                    Transition(SessionTrigger.UnknownVehicleExited);
                }
            }
            else
            {
                if (m_session.Rule.ParkingZoneRuleRemoved)
                {
                    Transition(SessionTrigger.ParkingRuleDeleted);
                }
                else
                {
                    if (m_session.EntryVehicle != null)
                    {
                        SetMaxSessionTime(m_session.EntryVehicle.TimestampUtc + m_session.MaxSessionDuration);

                    }

                    Transition(TimeSpan.FromSeconds(1), SessionTrigger.Resume);
                }
            }
        }

        /// <summary>
        /// The trigger is fired on a thread-pool task. Active permits InventoryReset, but Started
        /// and Completed do not, so there it is only logged as unhandled.
        /// </summary>
        public Task TriggerInventoryResetAsync()
        {
            ThrowIfDisposed();
            return Task.Run(() => { m_stateMachine.Fire(SessionTrigger.InventoryReset); });
        }

        /// <summary>
        /// The exit vehicle is stored before firing because CompleteSession takes the completion
        /// time from ExitVehicle. Fire runs on the caller's thread, but the async entry handlers
        /// may still be running after it returns.
        /// </summary>
        public void TriggerVehicleExited(Vehicle vehicle)
        {
            ThrowIfDisposed();

            m_session.ExitVehicle = vehicle;
            m_stateMachine.Fire(SessionTrigger.VehicleExited);
        }

        /// <summary>
        /// Stores the reentry vehicle for CompleteSession's timestamp; VehicleReentered is accepted
        /// only in states under Active.
        /// </summary>
        public void TriggerVehicleReentry(Vehicle vehicle)
        {
            ThrowIfDisposed();

            m_session.ReentryVehicle = vehicle;
            m_stateMachine.Fire(SessionTrigger.VehicleReentered);
        }

        /// <summary>
        /// Fired on a thread-pool task; only InViolation permits VehicleEnforced.
        /// </summary>
        public Task TriggerViolationEnforcedAsync()
        {
            ThrowIfDisposed();
            return Task.Run(() => { m_stateMachine.Fire(SessionTrigger.VehicleEnforced); });
        }

        /// <summary>
        /// Entry action for Completed. Marking the session completed first makes later handlers and
        /// transition traces return early. The token and both timers are then stopped, so no
        /// pending trigger or validation moves the session again.
        /// </summary>
        private async void CompleteSession(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            m_isCompleted = true;
            try
            {
                m_cts.Cancel();
                m_stateTransitionTimer.Stop();
                m_maxSessionTimer.Stop();
                // Triggers without a case below, such as InventoryReset, ParkingRuleDeleted or
                // Resume, keep the current time.
                var timestampUtc = DateTime.UtcNow;

                switch (transition.Trigger)
                {
                    case SessionTrigger.VehicleExited:
                    case SessionTrigger.UnknownVehicleExited:
                        // If the exit vehicle is missing, reading Value throws; the catch traces
                        // it, and ParkingSessionCompleted is not raised.
                        timestampUtc = (m_session.ExitVehicle?.TimestampUtc).Value;
                        break;
                    case SessionTrigger.MaxSessionTimeExceeded:
                        // The completion is stamped at the deadline, not at the moment the timer
                        // fired: for example, entry at 08:00 plus a 4-hour maximum gives 12:00.
                        timestampUtc = (m_session.EntryVehicle?.TimestampUtc).Value + m_session.MaxSessionDuration;
                        break;
                    case SessionTrigger.VehicleReentered:
                        timestampUtc = (m_session.ReentryVehicle?.TimestampUtc).Value;
                        break;
                }

                // On Resume no event is recorded, but ParkingSessionCompleted is still raised, so
                // a session restored as Completed is reported complete again.
                await ProcessParkingSessionEvent(transition, timestampUtc);
                OnSessionCompleted();
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// Invalid and its two substates sit under Active, so they inherit its exits to Completed.
        /// </summary>
        private void ConfigureInvalidStateMachine(StateMachine<SessionState, SessionTrigger> stateMachine)
        {
            stateMachine.Configure(SessionState.Invalid)
                        .SubstateOf(SessionState.Active);

            // Resume re-enters InViolation, which runs OnVehicleInViolation again; that handler
            // records nothing on Resume.
            stateMachine.Configure(SessionState.InViolation)
                        .SubstateOf(SessionState.Invalid)
                        .OnEntry(OnVehicleInViolation)
                        .Permit(SessionTrigger.VehicleEnforced, SessionState.Enforced)
                        .PermitReentry(SessionTrigger.Resume);

            stateMachine.Configure(SessionState.Enforced)
                        .OnEntry(OnViolationEnforced)
                        .SubstateOf(SessionState.Invalid)
                        .PermitReentry(SessionTrigger.Resume);
        }

        /// <summary>
        /// Handlers are attached before any state is configured, so no transition can bypass the
        /// trace and the state-changed event.
        /// </summary>
        private void ConfigureStateMachine(SessionState initialState)
        {
            m_stateMachine = new StateMachine<SessionState, SessionTrigger>(initialState);
            m_stateMachine.OnUnhandledTrigger(OnUnhandledTrigger);
            m_stateMachine.OnTransitioned(OnStateMachineTransitioned);

            // Initial has no entry action; the first work happens when Started is entered.
            m_stateMachine.Configure(SessionState.Initial)
                          .Permit(SessionTrigger.UnknownVehicleExited, SessionState.Started)
                          .Permit(SessionTrigger.VehicleEntered, SessionState.Started);

            // Started is not under Active, so only the triggers listed here are accepted before a
            // rule outcome is known; InventoryReset and VehicleReentered are unhandled here.
            m_stateMachine.Configure(SessionState.Started)
                          .OnEntry(StartSession)
                          .Permit(SessionTrigger.VehicleExited, SessionState.Completed)
                          .Permit(SessionTrigger.UnknownVehicleExited, SessionState.Completed)
                          .Permit(SessionTrigger.ParkingZoneRuleAssigned, SessionState.ConvenienceTime)
                          .Permit(SessionTrigger.NoParkingZoneRuleAssigned, SessionState.InViolation)
                          .Permit(SessionTrigger.ParkingRuleDeleted, SessionState.Completed)
                          .Permit(SessionTrigger.MaxSessionTimeExceeded, SessionState.Completed)
                          .PermitReentry(SessionTrigger.Resume);

            // Superstate of both Valid and Invalid. These exits therefore apply from every
            // convenience, grace, paid, violation and enforced state.
            m_stateMachine.Configure(SessionState.Active)
                          .Permit(SessionTrigger.VehicleExited, SessionState.Completed)
                          .Permit(SessionTrigger.InventoryReset, SessionState.Completed)
                          .Permit(SessionTrigger.MaxSessionTimeExceeded, SessionState.Completed)
                          .Permit(SessionTrigger.ParkingRuleDeleted, SessionState.Completed)
                          .Permit(SessionTrigger.VehicleReentered, SessionState.Completed);

            ConfigureValidSubStateMachine(m_stateMachine);
            ConfigureInvalidStateMachine(m_stateMachine);

            // Completed accepts only Resume, so every other trigger after completion goes to
            // OnUnhandledTrigger.
            m_stateMachine.Configure(SessionState.Completed)
                          .OnEntry(CompleteSession)
                          .PermitReentry(SessionTrigger.Resume);
        }

        private void ConfigureValidSubStateMachine(StateMachine<SessionState, SessionTrigger> stateMachine)
        {
            stateMachine.Configure(SessionState.Valid)
                        .SubstateOf(SessionState.Active);

            // The three guards on ConvenienceTimeExpired cover every combination of pay-by-phone
            // and grace period without overlap. A PbP rule always validates paid time first, even
            // when it has a grace period.
            stateMachine.Configure(SessionState.ConvenienceTime)
                        .OnEntry(StartConvenienceTime)
                        .SubstateOf(SessionState.Valid)
                        .PermitIf(SessionTrigger.ConvenienceTimeExpired, SessionState.ValidatingPaidTime, () => IsPbPSession)
                        .PermitIf(SessionTrigger.ConvenienceTimeExpired, SessionState.GracePeriod, () => !IsPbPSession && HasGracePeriod)
                        .PermitIf(SessionTrigger.ConvenienceTimeExpired, SessionState.InViolation, () => !IsPbPSession && !HasGracePeriod)
                        .PermitReentry(SessionTrigger.Resume);

            stateMachine.Configure(SessionState.GracePeriod)
                        .SubstateOf(SessionState.Valid)
                        .OnEntry(StartGracePeriod)
                        .Permit(SessionTrigger.GracePeriodExpired, SessionState.InViolation)
                        .PermitReentry(SessionTrigger.Resume);

            // Registering these triggers as parameterized lets Fire carry the validation result
            // into the PaidTime entry actions.
            m_permitValidationSucceededTrigger = stateMachine.SetTriggerParameters<PbpPermitValidationResult>(SessionTrigger.PaidTimeValid);
            m_permitValidationPbpIssueTrigger = stateMachine.SetTriggerParameters<PbpPermitValidationResult>(SessionTrigger.ValidationError);

            // ValidationError also leads to PaidTime, so a validation that allows paid time but
            // reports an issue is still treated as paid.
            stateMachine.Configure(SessionState.ValidatingPaidTime)
                        .SubstateOf(SessionState.Valid)
                        .OnEntry(ValidatingPaidTime)
                        .Permit(SessionTrigger.PaidTimeValid, SessionState.PaidTime)
                        .Permit(SessionTrigger.ValidationError, SessionState.PaidTime)
                        .PermitIf(SessionTrigger.PaidTimeInvalid, SessionState.GracePeriod, () => HasGracePeriod)
                        .PermitIf(SessionTrigger.PaidTimeInvalid, SessionState.InViolation, () => !HasGracePeriod)
                        .PermitReentry(SessionTrigger.Resume);

            // Resume re-enters through ResumePaidTime, which rebuilds the timer from the stored
            // event. Entry from either validation trigger calls StartPaidTime with the fired
            // result. PaidTimeExpired returns to ValidatingPaidTime, so a paid session is
            // revalidated each time its paid time ends.
            stateMachine.Configure(SessionState.PaidTime)
                        .SubstateOf(SessionState.Valid)
                        .OnEntryFrom(SessionTrigger.Resume, ResumePaidTime)
                        .OnEntryFrom(m_permitValidationSucceededTrigger, StartPaidTime, null)
                        .OnEntryFrom(m_permitValidationPbpIssueTrigger, StartPaidTime, null)
                        .Permit(SessionTrigger.PaidTimeExpired, SessionState.ValidatingPaidTime)
                        .PermitReentry(SessionTrigger.Resume);
        }

        /// <summary>
        /// Restores paid time after a restart from the first PaidTime event. Its serialized
        /// attributes are the validation result that StartPaidTime stored.
        /// </summary>
        private void ResumePaidTime(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            var paidTimeEvent = m_session.Events.FirstOrDefault(e => e.EventType == (int) EventType.PaidTime);
            // A missing event, a missing expiration or an expiration already in the past sends the
            // session straight back to validation.
            if (paidTimeEvent?.ExpirationUtc == null || paidTimeEvent.ExpirationUtc.Value <= DateTime.UtcNow)
            {
                Transition(SessionTrigger.PaidTimeExpired);
                return;
            }

            StartPaidTime(PbpPermitValidationResult.Deserialize(paidTimeEvent.AttributesXml), transition);
        }

        /// <summary>
        /// Funnels every recorded change through the transition workflow, using the destination
        /// state and trigger of the transition. Resume returns before anything is recorded, so a
        /// restore never duplicates events already stored.
        /// </summary>
        private async Task ProcessParkingSessionEvent(StateMachine<SessionState, SessionTrigger>.Transition transition,
                                                      DateTime timestampUtc,
                                                      DateTime? expirationUtc = null,
                                                      string xmlAttribute = null)
        {
            if (transition.Trigger == SessionTrigger.Resume)
            {
                return;
            }

            var parkingSessionEvent = await m_transitionWorkflow.ProcessAsync(m_session,
                                                                              transition.Destination,
                                                                              transition.Trigger,
                                                                              timestampUtc,
                                                                              expirationUtc,
                                                                              xmlAttribute);
            // A null result from the workflow is only logged; the state machine keeps its new
            // state either way.
            if (parkingSessionEvent == null)
            {
                m_logger.Error?.Trace($"Parking event creation failed. Session: {m_session}");
            }
        }

        /// <summary>
        /// Convenience time runs from the entry timestamp, not from now. For example, entry at
        /// 09:00 with 10 minutes of convenience expires at 09:10; on a resume after 09:10 the
        /// expiration time is already past.
        /// </summary>
        private async void StartConvenienceTime(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            try
            {
                var expirationUtc = m_session.EntryVehicle.TimestampUtc + m_session.Rule.ConvenienceTime;
                await ProcessParkingSessionEvent(transition, m_session.EntryVehicle.TimestampUtc, expirationUtc);
                m_logger.Debug?.Trace($"Convenience time to expire at {expirationUtc} for session ({m_session})");
                Transition(expirationUtc, SessionTrigger.ConvenienceTimeExpired);
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// The grace period starts at the expiration of the last recorded event, or now if there is
        /// none. For example, convenience ending 10:00 with 15 minutes of grace expires at 10:15.
        /// </summary>
        private async void StartGracePeriod(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            try
            {
                var timestampUtc = m_session.Events.LastOrDefault()?.ExpirationUtc ?? DateTime.UtcNow;
                // On Resume the last event is the grace event itself, whose expiration already
                // includes the grace period, so no time is added again.
                var expirationUtc = timestampUtc +
                                    (transition.Trigger != SessionTrigger.Resume
                                         ? m_session.Rule.GracePeriod
                                         : TimeSpan.Zero);

                await ProcessParkingSessionEvent(transition, timestampUtc, expirationUtc);
                m_logger.Debug?.Trace($"Grace period to expire at {expirationUtc} for session ({m_session})");
                Transition(expirationUtc, SessionTrigger.GracePeriodExpired);
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// Records the paid-time event with the serialized validation result, which ResumePaidTime
        /// reads back. It then schedules PaidTimeExpired at the permit's expiration for the entry
        /// plate.
        /// </summary>
        private async void StartPaidTime(PbpPermitValidationResult pbpPermitValidationResult,
                                         StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            try
            {
                var expirationUtc = pbpPermitValidationResult.GetExpiration(m_session.EntryVehicle.PlateNumber);

                // A null expiration is rejected here and reaches the catch below, so no
                // PaidTimeExpired is scheduled.
                Guard.NotNull(expirationUtc, $"Next expiration time should not be null when paid time has began");
                await ProcessParkingSessionEvent(transition, DateTime.UtcNow, expirationUtc, pbpPermitValidationResult.Serialize());
                m_logger.Debug?.Trace($"Paid time to expire at {expirationUtc.Value} for session ({m_session})");
                Transition(expirationUtc.Value, SessionTrigger.PaidTimeExpired);
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// Entry action for Started, also re-run on Resume. An entry-based session gets its
        /// max-session deadline only after its start event and rule outcome are handled.
        /// </summary>
        private async void StartSession(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            try
            {
                if (m_session.EntryVehicle != null)
                {
                    await StartSessionFromEntry(transition);
                    SetMaxSessionTime(m_session.EntryVehicle.TimestampUtc + m_session.MaxSessionDuration);
                }
                else if (m_session.ExitVehicle != null)
                {
                    await StartSessionFromExit(transition);
                }
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// The rule is matched only when the session has none yet, so a resumed session keeps its
        /// stored rule. The start event is recorded before the rule outcome is fired.
        /// </summary>
        private async Task StartSessionFromEntry(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (m_session.Rule == null)
            {
                m_session.Rule = new SessionRule(m_ruleMatcher.Match(m_session.ParkingZoneId, m_session.EntryVehicle.PlateNumber));
            }

            await ProcessParkingSessionEvent(transition, m_session.EntryVehicle.TimestampUtc);

            if (m_session.Rule.HasParkingZoneRuleAssigned)
            {
                Transition(SessionTrigger.ParkingZoneRuleAssigned);
            }
            else
            {
                Transition(SessionTrigger.NoParkingZoneRuleAssigned);
            }
        }

        /// <summary>
        /// A session that starts from an exit with no entry is recorded and then completed at once,
        /// because Started permits UnknownVehicleExited to Completed.
        /// </summary>
        private async Task StartSessionFromExit(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            await ProcessParkingSessionEvent(transition, m_session.ExitVehicle.TimestampUtc);
            Transition(SessionTrigger.UnknownVehicleExited);
        }

        private void ThrowIfDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(SessionStateMachine));
            }
        }

        /// <summary>
        /// Shared trace for exceptions caught in async entry handlers, naming the trigger and
        /// destination that failed.
        /// </summary>
        private void TraceUnexpected(Exception e, StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            m_logger.Error?.Trace(e, "Session state machine unexpected exception occurred." +
                                     $"Session: {m_session}, Trigger: {transition.Trigger}, Destination:{transition.Destination}");
        }

        /// <summary>
        /// Records the start of validation, then asks the pay-by-phone connection whether the
        /// permit covers the entry plate. The requested expiration is the start time plus the
        /// rule's default delay. This call is cancelled through the token when the session
        /// completes or is disposed.
        /// </summary>
        private async void ValidatingPaidTime(StateMachine<SessionState, SessionTrigger>.Transition transition)
        {
            if (IsClosed)
            {
                return;
            }

            try
            {
                var startDateTime = DateTime.UtcNow;
                await ProcessParkingSessionEvent(transition, startDateTime);

                PbpPermitValidationResult PermitValidationResult = await m_pbpSyncConnection.ValidatePermitAsync(
                                                                    m_session.EntryVehicle.PlateNumber,
                                                                    m_session.EntryVehicle.PlateState,
                                                                    m_session.Rule.PbPPermitId,
                                                                    startDateTime + m_session.Rule.DefaultExpirationDelay,
                                                                    m_cts.Token);

                // A cancelled request or a null result leaves the session in ValidatingPaidTime
                // with nothing scheduled, until a later trigger or Resume.
                if (m_cts.IsCancellationRequested || PermitValidationResult == null)
                {
                    return;
                }

                // Paid time allowed with Success fires PaidTimeValid; allowed with any other error
                // fires ValidationError. Both enter PaidTime, and a refusal goes to grace or
                // violation by the rule's guard.
                if (PermitValidationResult.PaidTimeAllowed)
                {
                    var PbpPermitValidationResultTrigger = PermitValidationResult.Error == PbpPermitValidationError.Success
                                                        ? m_permitValidationSucceededTrigger
                                                        : m_permitValidationPbpIssueTrigger;

                    Transition(PbpPermitValidationResultTrigger, PermitValidationResult);
                }
                else
                {
                    Transition(SessionTrigger.PaidTimeInvalid);
                }
            }
            catch (Exception e)
            {
                TraceUnexpected(e, transition);
            }
        }

        /// <summary>
        /// Zero-delay shortcut; the trigger is still fired through the transition timer, not
        /// directly from the calling handler.
        /// </summary>
        private void Transition(SessionTrigger trigger)
        {
            Transition(TimeSpan.Zero, trigger);
        }

        /// <summary>
        /// Fires a parameterized trigger through the transition timer with no delay, carrying the
        /// argument to the target state's entry action.
        /// </summary>
        private void Transition<TArg>(
            StateMachine<SessionState, SessionTrigger>.TriggerWithParameters<TArg> trigger,
            TArg arg)
        {
            m_stateTransitionTimer.Start(TimeSpan.Zero, () => m_stateMachine.Fire(trigger, arg));
        }

        private void Transition(TimeSpan delay, SessionTrigger trigger)
        {
            m_stateTransitionTimer.Start(delay, () => { m_stateMachine.Fire(trigger); });
        }

        /// <summary>
        /// Schedules the trigger at an absolute UTC time, as used for convenience, grace and
        /// paid-time expirations.
        /// </summary>
        private void Transition(DateTime expirationTime, SessionTrigger trigger)
        {
            m_stateTransitionTimer.Start(expirationTime, () => { m_stateMachine.Fire(trigger); });
        }

        /// <summary>
        /// Uses the separate max-session timer, so rescheduling ordinary transitions on the other
        /// timer does not touch this deadline.
        /// </summary>
        private void SetMaxSessionTime(DateTime expirationTime)
        {
            m_maxSessionTimer.Start(expirationTime, () => { m_stateMachine.Fire(SessionTrigger.MaxSessionTimeExceeded); });
        }
    }
}
