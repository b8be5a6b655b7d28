/*
 * An example panel area decides from its capability flags which actions it allows and applies them
 * by reporting area states. Instant actions report the new state at once. Delayed actions report
 * Arming, record the planned arming time, and start a one-shot timer. The timer later reports the
 * armed state and asks the panel to push its queued changes. Each reported change is logged to the
 * panel only when the base accepts it, and every new action or disposal first disposes any pending
 * timer.
 */
using System;
using System.Threading;
using Lantedor.IntrusionDetection.Ddk;

namespace IntrusionPanelDdk
{
    /// <summary>An area of the example panel: it arms at once or after a delay, and refuses what its capabilities lack.</summary>
    public class ExampleArea : IntrusionArea
    {
        private readonly ExamplePanel m_panel;
        /// <summary>
        /// Holds at most one pending delayed arming; it is replaced on every action.
        /// </summary>
        private Timer m_delayTimer;

        public ExampleArea(string uniqueId, string alarmPanelId, ExamplePanel panel) : base(uniqueId, alarmPanelId)
        {
            m_panel = panel;
        }

        /// <summary>The capability each action needs; no area arms over an active or troubled input that is not bypassed.</summary>
        public override bool CanHandleAction(IntrusionAreaAction action)
        {
            switch (action)
            {
                case IntrusionAreaAction.Disarm:
                    return Capabilities.HasFlag(IntrusionAreaCapabilities.Disarm);
                case IntrusionAreaAction.MasterArm:
                    return Capabilities.HasFlag(IntrusionAreaCapabilities.InstantMasterArm) && !ContainsUnbypassedActiveOrTroubleInputs;
                case IntrusionAreaAction.PerimeterArm:
                    return Capabilities.HasFlag(IntrusionAreaCapabilities.InstantPerimeterArm) && !ContainsUnbypassedActiveOrTroubleInputs;
                case IntrusionAreaAction.DelayMasterArm:
                    return Capabilities.HasFlag(IntrusionAreaCapabilities.DelayedMasterArm) && !ContainsUnbypassedActiveOrTroubleInputs;
                case IntrusionAreaAction.DelayPerimeterArm:
                    return Capabilities.HasFlag(IntrusionAreaCapabilities.DelayedPerimeterArm) && !ContainsUnbypassedActiveOrTroubleInputs;
                default:
                    return false;
            }
        }

        public override void SetActionArea(IntrusionAreaAction action, TimeSpan delayArming)
        {
            // Disposing the old timer cancels a delayed arming still waiting. For example, a
            // Disarm during the delay keeps the area from arming afterwards.
            m_delayTimer?.Dispose();
            var now = DateTime.UtcNow;
            switch (action)
            {
                case IntrusionAreaAction.MasterArm:
                    Report(IntrusionAreaState.MasterArmed, now);
                    break;
                case IntrusionAreaAction.PerimeterArm:
                    Report(IntrusionAreaState.PerimeterArmed, now);
                    break;
                case IntrusionAreaAction.Disarm:
                    // Only the Disarm branch clears IsArmed here, before reporting Disarmed.
                    IsArmed = false;
                    Report(IntrusionAreaState.Disarmed, now);
                    break;
                case IntrusionAreaAction.DelayMasterArm:
                case IntrusionAreaAction.DelayPerimeterArm:
                    var master = action == IntrusionAreaAction.DelayMasterArm;
                    Report(IntrusionAreaState.Arming, now);
                    // Example: a 5 s delay started at 12:00:00 records 12:00:05 as the next arming
                    // time, and the flag says whether the arming is master or perimeter.
                    SetNextArmingUtcTime(now + delayArming, now, master, delayArming);
                    m_delayTimer = new Timer(_ =>
                    {
                        // The report uses the time at which the timer fires. No command follows a
                        // timer to push the change, so the area calls UpdateAlarmPanel itself.
                        Report(master ? IntrusionAreaState.MasterArmed : IntrusionAreaState.PerimeterArmed, DateTime.UtcNow);
                        m_panel.UpdateAlarmPanel();
                    }, null, delayArming, Timeout.InfiniteTimeSpan);
                    break;
            }
        }

        private void Report(IntrusionAreaState state, DateTime now)
        {
            // A log line is written only when SetIntrusionAreaState returns true.
            if (SetIntrusionAreaState(state, now))
                m_panel.Log(EventBuilder.BuildIntrusionAreaStateLog(now, UniqueId, state));
        }

        protected override void Dispose(bool dispose)
        {
            m_delayTimer?.Dispose();
            base.Dispose(dispose);
        }
    }
}
