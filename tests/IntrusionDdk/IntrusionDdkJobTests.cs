/*
 * Exercises the example intrusion plug-in through PanelSession, which builds and connects the
 * panel and collects the changes it raises as text. State-changing calls are followed by
 * session.Push, which returns the texts raised while the queue drained, so assertions compare
 * exact ordered lists. The discovery, ping diagnostic and console-program tests create their
 * objects directly: discovery from an XML element, the ping against loopback, and Program.Main
 * with a script file whose console output is captured.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using IntrusionPanelDdk;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Ddk.Diagnostics;
using Xunit;

namespace Tests.IntrusionDdk
{
    // 042's jobs, run through the example plug-in as examples/IntrusionPanelDdk joins the kit.
    public class IntrusionDdkJobTests
    {
        [Fact]
        public void ConnectRaisesTheFirstStatesFromTheProcessingThread()
        {
            using (var session = new PanelSession())
            {
                // The PanelSession constructor has already connected and pushed once, so the first
                // states are present without another Push.
                Assert.True(session.Panel.Online);
                Assert.Equal(new[] { "1", "2" }, session.Panel.IntrusionAreas.Select(a => a.UniqueId));
                Assert.Equal(AlarmPanelOnlineState.Online, session.Panel.AlarmPanelState);
                Assert.Equal(IntrusionAreaState.Disarmed, session.Area("2").IntrusionAreaState);
                Assert.Equal(0, session.Panel.Changes.Count);
            }
        }

        [Fact]
        public void ArmMasterThenDisarm()
        {
            using (var session = new PanelSession())
            {
                var area = session.Area("1");
                Assert.True(area.CanHandleAction(IntrusionAreaAction.MasterArm));
                // With TimeSpan.Zero the arm applies at once, so the next Push returns the
                // transition.
                area.SetActionArea(IntrusionAreaAction.MasterArm, TimeSpan.Zero);
                Assert.Equal(new[] { "area 1 Disarmed->MasterArmed" }, session.Push());
                area.SetActionArea(IntrusionAreaAction.Disarm, TimeSpan.Zero);
                Assert.Equal(new[] { "area 1 MasterArmed->Disarmed" }, session.Push());
            }
        }

        [Fact]
        public void PerimeterArmIsRefusedWhereTheAreaCannot()
        {
            using (var session = new PanelSession())
            {
                // Area 2 refuses perimeter arming while area 1 accepts it; the script test below
                // relies on the same refusal for area 2.
                Assert.False(session.Area("2").CanHandleAction(IntrusionAreaAction.PerimeterArm));
                Assert.True(session.Area("1").CanHandleAction(IntrusionAreaAction.PerimeterArm));
            }
        }

        [Fact]
        public void DelayedArmGoesThroughArmingToMasterArmed()
        {
            using (var session = new PanelSession())
            {
                var area = session.Area("1");
                // The waiter is registered before the action so that the transition to MasterArmed
                // cannot happen before anything is listening; it gives up after 5 s.
                var armed = area.SignalWhenStateTransitionTestSucceeds((previous, current) => current == IntrusionAreaState.MasterArmed, TimeSpan.FromSeconds(5));
                area.SetActionArea(IntrusionAreaAction.DelayMasterArm, TimeSpan.FromMilliseconds(200));
                // With a 200 ms delay the area is in Arming right after the call and becomes
                // MasterArmed only later.
                Assert.Equal(IntrusionAreaState.Arming, area.IntrusionAreaState);
                Assert.True(area.IsMasterArmedAfterPostpone);
                // Both conditions are required: the task completed within 5 s and its result was
                // true.
                Assert.True(armed.Wait(TimeSpan.FromSeconds(5)) && armed.Result);
            }
        }

        [Fact]
        public void BypassAndUnbypassAnInputLetTheAreaArm()
        {
            using (var session = new PanelSession())
            {
                session.Panel.SetInputActive("1-2", true);
                // Push flushes the active input first, so the following check sees an area blocked
                // by it.
                session.Push();
                Assert.False(session.Area("1").CanHandleAction(IntrusionAreaAction.MasterArm));
                session.Panel.SetInputBypass("1-2", true);
                // A bypass raises the input's change first and then the area's, and unbypassing
                // follows the same order.
                Assert.Equal(new[] { "input 1-2 bypass On", "area 1 bypass On" }, session.Push());
                Assert.True(session.Area("1").CanHandleAction(IntrusionAreaAction.MasterArm));
                session.Panel.SetInputBypass("1-2", false);
                Assert.Equal(new[] { "input 1-2 bypass Off", "area 1 bypass Off" }, session.Push());
            }
        }

        [Fact]
        public void PanelLogsComeBackAsEvents()
        {
            using (var session = new PanelSession())
            {
                session.Area("1").SetActionArea(IntrusionAreaAction.MasterArm, TimeSpan.Zero);
                session.Panel.SetInputActive("1-1", true);
                // The logs are read directly without Push, covering the last minute; the final
                // entry is the alarm raised by activating input 1-1 while area 1 is master-armed.
                var logs = session.Panel.GetEventLogs(DateTime.UtcNow.AddMinutes(-1));
                var alarm = logs.Last();
                Assert.Equal(CustomEventTargetEntityType.IntrusionArea, alarm.EntityType);
                Assert.Equal(EventTypes.StateChanged, alarm.EventTypes);
                // EventChange holds the new area state as its int value.
                Assert.Equal((int)IntrusionAreaState.AlarmActive, alarm.EventChange);
                Assert.Equal("1", alarm.EntityName);
                Assert.Equal("1-1", alarm.InputId);
            }
        }

        [Fact]
        public void DiscoveryRaisesAlarmPanelDiscovered()
        {
            using (var discovery = new ExampleDiscovery())
            {
                AlarmPanelDiscoveredEventArgs found = null;
                discovery.AlarmPanelDiscovered += (s, e) => found = e;
                // The element names the panel host, and loopback is the address passed along with
                // it.
                discovery.SetExtensionXml(new XElement("Discovery", new XElement("ExamplePanel", new XAttribute("Host", "127.0.0.1"))), IPAddress.Loopback);
                discovery.BroadcastDiscovery();
                // found is read right after BroadcastDiscovery returns, so the handler must have
                // run before the return.
                Assert.Equal(new Guid(ExamplePanel.ExtensionId), found.AlarmPanelGuid);
                Assert.Equal("127.0.0.1", (string)found.AlarmPanelSettings.Attribute("Host"));
            }
        }

        [Fact]
        public void PingDiagnosticCountsTheReplies()
        {
            // Two pings 50 ms apart to loopback, where both are expected to be answered.
            var result = (PingDiagnosticResult)new PingDiagnostic("127.0.0.1", 2, TimeSpan.FromMilliseconds(50)).PerformDiagnosticAsync().Result;
            Assert.Equal(2, result.Sent);
            Assert.Equal(0, result.Lost);
        }

        [Fact]
        public void AnAreaThatExistsIsNotCreatedAgain()
        {
            using (var session = new PanelSession())
            {
                // CreateIntrusionArea returns null for an id that already exists, and
                // GetSpecificInstrusionArea returns null for an id that does not.
                Assert.Null(session.Panel.CreateIntrusionArea("1"));
                Assert.NotNull(session.Panel.CreateIntrusionArea("3"));
                Assert.Null(session.Panel.GetSpecificInstrusionArea("9"));
            }
        }

        [Fact]
        public void TheExampleProgramPrintsACommandsEventsBeforeTheNextCommandRuns()
        {
            // The delayed arming's own batch ends while the program waits; the bypass after it waits for its own
            // (area 2's refusal is printed once before, so that it comes at once the second time).
            var script = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllLines(script, new[] { "load", "connect 127.0.0.1 3101", "arm 2 delayed-perimeter", "arm 1 delayed 0.2", "wait 0.6", "bypass 1-1", "arm 2 delayed-perimeter", "quit" });
            var output = new System.IO.StringWriter();
            var console = Console.Out;
            // Console output is redirected to capture what the program prints, and the finally
            // block restores it even if Main throws.
            Console.SetOut(output);
            try
            {
                Program.Main(new[] { script });
            }
            finally
            {
                Console.SetOut(console);
            }
            // The text is split on '\n' and trimmed, which drops any '\r' so the exact string
            // comparisons work.
            var lines = output.ToString().Split('\n').Select(l => l.Trim()).ToList();
            Assert.True(lines.IndexOf("event: input 1-1 bypass Off -> On") >= 0, output.ToString());
            // LastIndexOf picks the second refusal, the one printed after the bypass, so the
            // bypass's event must have printed before the next command ran; the full output is
            // passed as the failure message.
            Assert.True(lines.IndexOf("event: input 1-1 bypass Off -> On") < lines.LastIndexOf("refused: area 2 cannot DelayPerimeterArm"), output.ToString());
        }
    }
}
