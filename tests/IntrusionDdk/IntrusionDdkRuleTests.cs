/*
 * Checks, one rule at a time, the bookkeeping an intrusion area keeps behind its Set calls, each
 * of which returns true only when the change is to be reported. The same goes for the panel's gate
 * that holds queued changes while OfflineLogsProcessed is false. Last comes the text form of
 * EventBuilder's logs, which must read back into an equal event. Most tests use a PanelSession for
 * real area and input objects.
 */
using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Reflection;
using System.Threading;
using Lantedor.IntrusionDetection.Ddk;
using Xunit;

namespace Tests.IntrusionDdk
{
    // The rules 042's jobs rest on: the area's alarm, trouble and bypass bookkeeping, the processing gate of
    // the offline logs, and the log line format EventBuilder reads back.
    public class IntrusionDdkRuleTests
    {
        [Fact]
        public void AnAlarmIsRaisedOncePerInputUntilTheAreaLeavesAlarm()
        {
            using (var session = new PanelSession())
            {
                var area = session.Area("1");
                var a = session.Panel.GetSpecificInput("1-1");
                var b = session.Panel.GetSpecificInput("1-2");
                var now = DateTime.UtcNow;
                // The first alarm from input a is reported, a repeat from the same input is not,
                // and a call with no input reports nothing.
                Assert.True(area.SetIntrusionAreaAlarmActiveState(now, a));
                Assert.False(area.SetIntrusionAreaAlarmActiveState(now, a));
                Assert.False(area.SetIntrusionAreaAlarmActiveState(now, null));
                // A different input raises a fresh report while the area is still in alarm.
                Assert.True(area.SetIntrusionAreaAlarmActiveState(now, b));
                // Entry delay keeps the alarm inputs; disarming clears them.
                Assert.True(area.SetIntrusionAreaState(IntrusionAreaState.EntryDelay, now));
                Assert.True(area.SetIntrusionAreaAlarmActiveState(now, b));
                Assert.False(area.SetIntrusionAreaAlarmActiveState(now, a));
                Assert.True(area.SetIntrusionAreaState(IntrusionAreaState.Disarmed, now));
                // After disarming, each input's alarm is reported once more, including a, which
                // was refused before.
                Assert.True(area.SetIntrusionAreaAlarmActiveState(now, b));
                Assert.True(area.SetIntrusionAreaAlarmActiveState(now, a));
            }
        }

        [Fact]
        public void TroubleIsReportedAgainOnlyForAnotherInputInTrouble()
        {
            using (var session = new PanelSession())
            {
                var area = session.Area("1");
                var a = session.Panel.GetSpecificInput("1-1");
                var b = session.Panel.GetSpecificInput("1-2");
                var now = DateTime.UtcNow;
                // The first Trouble is reported for input a.
                Assert.True(area.SetIntrusionAreaState(IntrusionAreaState.Trouble, now, a));
                // b is not in Trouble itself, so it cannot report the area's trouble again.
                Assert.False(area.SetIntrusionAreaState(IntrusionAreaState.Trouble, now, b));
                b.SetInputState(InputState.Trouble, now);
                // Once b's own InputState is Trouble, its trouble is reported once and a repeat is
                // refused.
                Assert.True(area.SetIntrusionAreaState(IntrusionAreaState.Trouble, now, b));
                Assert.False(area.SetIntrusionAreaState(IntrusionAreaState.Trouble, now, b));
            }
        }

        [Fact]
        public void AreaBypassOnIsTakenOncePerInputAndOffOnlyOnce()
        {
            using (var session = new PanelSession())
            {
                var area = session.Area("1");
                var now = DateTime.UtcNow;
                // Off before any On reports nothing; On is counted once per input name.
                Assert.False(area.SetBypassedState(BypassedState.Off, now));
                Assert.True(area.SetBypassedState(BypassedState.On, now, "1-1"));
                Assert.False(area.SetBypassedState(BypassedState.On, now, "1-1"));
                Assert.True(area.SetBypassedState(BypassedState.On, now, "1-2"));
                // A single Off clears every name at once, so 1-1 can turn the area's bypass On
                // again.
                Assert.True(area.SetBypassedState(BypassedState.Off, now));
                Assert.True(area.SetBypassedState(BypassedState.On, now, "1-1"));
            }
        }

        [Fact]
        public void AStateTransitionWaitEndsFalseOnTimeout()
        {
            using (var session = new PanelSession())
            {
                // The wait times itself out after 100 ms; the 5 s outer wait only guards the test
                // from hanging.
                var wait = session.Area("1").SignalWhenStateTransitionTestSucceeds((p, c) => c == IntrusionAreaState.AlarmActive, TimeSpan.FromMilliseconds(100));
                Assert.True(wait.Wait(TimeSpan.FromSeconds(5)));
                Assert.False(wait.Result);
            }
        }

        [Fact]
        public void ChangesWaitForTheOfflineLogs()
        {
            using (var session = new PanelSession())
            {
                // With the gate closed the master arm's change is held, so a 300 ms Push sees
                // nothing.
                session.Panel.OfflineLogsProcessed = false;
                session.Area("1").SetActionArea(IntrusionAreaAction.MasterArm, TimeSpan.Zero);
                Assert.Empty(session.Push(TimeSpan.FromMilliseconds(300)));
                session.Panel.OfflineLogsProcessed = true;
                // Opening the gate releases the held change. The loop polls for up to 50 × 20 ms,
                // about 1 s.
                for (int i = 0; i < 50 && session.Events.Count == 0; i++)
                    Thread.Sleep(20);
                Assert.Equal(new[] { "area 1 Disarmed->MasterArmed" }, session.Events);
            }
        }

        [Fact]
        public void ACustomEventRemovedWhileItsUpdateWaitsIsNotAddedBack()
        {
            using (var session = new PanelSession())
            {
                var custom = new CustomEvent(Guid.NewGuid(), "door forced", CustomEventTargetEntityType.AlarmPanel);
                session.Panel.AddCustomEvent(custom);
                // An update is queued on the event itself and held behind the closed gate below.
                custom.Changes.Enqueue(CustomEventUpdatedChange.Create(custom, DateTime.UtcNow));
                session.Panel.OfflineLogsProcessed = false;
                session.Push(TimeSpan.FromMilliseconds(300));
                // RemoveCustomEvent is not public, so reflection calls it while the update still
                // waits.
                typeof(AlarmPanel).GetMethod("RemoveCustomEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(session.Panel, new object[] { custom });
                var done = new ManualResetEventSlim();
                // Subscribing before the gate opens ensures the end of the batch that handles the
                // held update is observed.
                session.Panel.StopProcessingEvents += (s, e) => done.Set();
                session.Panel.OfflineLogsProcessed = true;
                Assert.True(done.Wait(TimeSpan.FromSeconds(5)));
                // Handling the held update must not put the removed event back on the panel.
                Assert.Null(session.Panel.GetSpecificCustomEvent(custom.UniqueId));
            }
        }

        [Fact]
        public void ALogLineReadBackIsWrittenAgainAtTheSameUtcTime()
        {
            // The time is given with Kind Utc so the read-back time can be checked for the same
            // Kind and the same text.
            var written = EventBuilder.BuildIntrusionAreaCustomEvent(new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "2", Guid.NewGuid());
            var read = EventBuilder.BuildEventLog(written.ToString());
            Assert.Equal(DateTimeKind.Utc, read.GeneratedTime.Kind);
            // Writing the read event again gives the identical line, so the time neither shifts
            // nor changes format.
            Assert.Equal(written.ToString(), read.ToString());
        }

        [Fact]
        public void ALogLineReadsBackIntoTheEventItWasWrittenFrom()
        {
            var id = Guid.NewGuid();
            var written = EventBuilder.BuildIntrusionAreaCustomEvent(new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "2", id);
            // An optional field set after building must survive the round trip too.
            written.InputBypassedName = "2-1";
            var read = EventBuilder.BuildEventLog(written.ToString());
            Assert.Equal(written.GeneratedTime, read.GeneratedTime);
            Assert.Equal(CustomEventTargetEntityType.IntrusionArea, read.EntityType);
            Assert.Equal("2", read.EntityName);
            Assert.Equal(EventTypes.CustomEvent, read.EventTypes);
            Assert.Equal(id, read.CustomEventId);
            Assert.Equal("2-1", read.InputBypassedName);
            // A line holding only time, entity type and name cannot be parsed, and BuildEventLog
            // throws.
            Assert.ThrowsAny<Exception>(() => EventBuilder.BuildEventLog("03/04/2026 05:06:07,IntrusionArea,2"));
        }
    }
}
