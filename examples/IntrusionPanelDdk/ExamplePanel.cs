/*
 * Keeps an alarm panel entirely in memory for the kit. ApplySettings stores the Host/Port settings
 * and derives the unit id. Connect builds two areas with their inputs and one output, marks the
 * panel online and logs that. SetInputBypass and SetInputActive act as the keypad: they change an
 * input, log it, and update the owning area's bypass or alarm state, after which callers push the
 * queued changes with UpdateAlarmPanel. Log entries are kept as text in a locked list, and
 * GetEventLogs parses them back into events and filters them by time.
 */
using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Ddk.Attributes;
using IntrusionPanelDdk;

[assembly: AlarmPanelExtension("Example Panel", ExamplePanel.ExtensionId, typeof(ExamplePanel),
    OutputType = typeof(ExampleOutput), DiscoveryObject = typeof(ExampleDiscovery))]

namespace IntrusionPanelDdk
{
    /// <summary>
    /// A plain panel kept in memory: two areas ("1" with inputs 1-1 and 1-2, "2" with input 2-1, which cannot be
    /// perimeter armed), one output, and an event log written as the kit's log lines.
    /// </summary>
    public class ExamplePanel : AlarmPanel
    {
        public const string ExtensionId = "6f1c7a52-3b8e-4d0a-9c4e-2a7b5e1d9f30";

        /// <summary>
        /// Stores each entry's text without its trailing line break. Keypad calls, area timers and
        /// the kit all reach this list, so every access locks it.
        /// </summary>
        private readonly List<string> m_log = new List<string>();
        private XElement m_settings = new XElement("ExamplePanel");
        private bool m_online;

        public override AlarmPanelCapabilities Capabilities => AlarmPanelCapabilities.None;
        public override DateTime CurrentUtcTime { get; set; } = DateTime.UtcNow;
        public override Version FirmwareVersion => new Version(1, 0);
        /// <summary>
        /// Null when the Host attribute is absent.
        /// </summary>
        public override string IPAddress => (string)m_settings.Attribute("Host");
        public override bool IsAreaInputListSupported { get; set; } = true;
        public override bool IsInitialized { get; set; }
        public override string Manufacturer => "Example";
        public override string Model => "Example Panel";
        public override XElement Settings => m_settings;
        public override bool Online => m_online;
        public override TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Utc;

        public override Guid GetClassGuid() => new Guid(ExtensionId);

        public override void ApplySettings(XElement configuration, bool connect)
        {
            // The copy detaches the settings from the caller's tree, so later edits to
            // configuration do not reach Settings.
            m_settings = new XElement(configuration);
            // Example: Host "panel1" and Port "4000" give UniqueId "panel1:4000". A missing
            // attribute leaves its part empty, as in ":4000".
            UniqueId = (string)configuration.Attribute("Host") + ":" + (string)configuration.Attribute("Port");
            Name = "Example Panel " + UniqueId;
            if (connect)
                ConnectToAlarmPanel().Wait();
        }

        /// <summary>"Connects": lays out the areas, inputs and output, goes online and reports their first states.</summary>
        protected override Task<bool> Connect()
        {
            var now = DateTime.UtcNow;
            AddArea("1", IntrusionAreaCapabilities.All, now, "1-1", "1-2");
            // Area 2 has every capability except both perimeter armings, so ExampleArea refuses
            // PerimeterArm and DelayPerimeterArm there.
            AddArea("2", IntrusionAreaCapabilities.All & ~(IntrusionAreaCapabilities.InstantPerimeterArm | IntrusionAreaCapabilities.DelayedPerimeterArm), now, "2-1");
            AddOutput(new ExampleOutput { UniqueId = "O1", ActiveState = OutputState.Inactive });
            m_online = true;
            IsInitialized = true;
            SetAlarmPanelState(AlarmPanelOnlineState.Online, now);
            Log(EventBuilder.BuildAlarmPanelStateLog(now, UniqueId, AlarmPanelOnlineState.Online));
            // There is no offline log to replay: queued changes may be raised from now on.
            OfflineLogsProcessed = true;
            // Connecting always succeeds here.
            return Task.FromResult(true);
        }

        public override IntrusionArea AddIntrusionArea(string uniqueId)
        {
            // Identifier is passed as the area's alarm panel id, and the area keeps this panel so
            // it can log and push changes.
            var area = new ExampleArea(uniqueId, Identifier, this);
            AddIntrusionArea(area);
            return area;
        }

        protected override IntrusionArea OnIntrusionAreaCreationRequested(string intrusionAreaUniqueId) => AddIntrusionArea(intrusionAreaUniqueId);

        public override List<Event> GetEventLogs(DateTime startTimeUtc)
        {
            lock (m_log)
                return m_log.Select(EventBuilder.BuildEventLog).Where(e => e.GeneratedTime >= startTimeUtc).ToList();
        }

        public override void ClearEventLogs()
        {
            lock (m_log)
                m_log.Clear();
        }

        /// <summary>The panel's keypad: an operator bypasses or unbypasses one input.</summary>
        public void SetInputBypass(string inputId, bool bypassed)
        {
            var input = FindInput(inputId);
            var now = DateTime.UtcNow;
            var state = bypassed ? BypassedState.On : BypassedState.Off;
            input.SetBypassedState(state, now);
            Log(EventBuilder.BuildInputByPassed(now, inputId, state));
            var area = GetIntrusionAreaFromDdkInput(inputId);
            // The area counts as bypassed while any of its inputs is. For example, bypassing 1-1
            // and 1-2 and then unbypassing 1-1 leaves area 1 bypassed. On unbypass an empty input
            // id is passed.
            var areaState = area.Inputs.Any(i => i.BypassedState == BypassedState.On) ? BypassedState.On : BypassedState.Off;
            if (area.SetBypassedState(areaState, now, bypassed ? inputId : string.Empty))
                Log(EventBuilder.BuildIntrusionAreaByPassed(now, area.UniqueId, areaState));
        }

        /// <summary>
        /// A detector of the input trips (or comes back to normal): an armed area goes into alarm unless the input
        /// is bypassed.
        /// </summary>
        public void SetInputActive(string inputId, bool active)
        {
            var input = FindInput(inputId);
            var now = DateTime.UtcNow;
            var state = active ? InputState.Active : InputState.Normal;
            input.SetInputState(state, now);
            Log(EventBuilder.BuildInputStateLog(now, inputId, state));
            var area = GetIntrusionAreaFromDdkInput(inputId);
            // An alarm needs an activation, an armed area and an unbypassed input. It is logged
            // only when SetIntrusionAreaAlarmActiveState returns true, and a restore to normal
            // never touches the alarm here.
            if (active && area.IsArmed && !input.IsBypassed && area.SetIntrusionAreaAlarmActiveState(now, input))
                Log(EventBuilder.BuildIntrusionAreaAlarmLog(now, area.UniqueId, inputId));
        }

        internal void Log(Event logEntry)
        {
            lock (m_log)
                m_log.Add(logEntry.ToString().TrimEnd('\r', '\n'));
        }

        private void AddArea(string id, IntrusionAreaCapabilities capabilities, DateTime now, params string[] inputIds)
        {
            var area = AddIntrusionArea(id);
            area.Name = "Area " + id;
            area.Capabilities = capabilities;
            foreach (var inputId in inputIds)
            {
                // Each input is registered with the panel and with its area and then set Normal;
                // the area starts Disarmed.
                var input = new Input(inputId, Identifier);
                AddInput(input);
                area.AddInput(input);
                input.SetInputState(InputState.Normal, now);
            }
            area.SetIntrusionAreaState(IntrusionAreaState.Disarmed, now);
        }

        private Input FindInput(string inputId)
        {
            var input = GetSpecificInput(inputId);
            // An unknown id throws; Program prints that as an error line.
            if (input == null)
                throw new ArgumentException("The panel has no input " + inputId + ".");
            return input;
        }
    }
}
