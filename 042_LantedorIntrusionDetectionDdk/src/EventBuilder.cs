using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Globalization;
using Lantedor.Sdk.Intrusion;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Class containing the methods to build an ddk event.
    /// </summary>
    public static class EventBuilder
    {
        /// <summary>
        /// Builds an alarm panel AC failure log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="panelId">The Alarm Panel Id.</param>
        /// <param name="failure">true if AC in failure, false if ok.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildACFailureLog(DateTime generatedUtcTime, string panelId, bool failure)
        {
            // AC failure is carried by the event type alone, so EventChange stays 0.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.AlarmPanel,
                EntityName = panelId,
                EventTypes = failure ? EventTypes.ACFailureOn : EventTypes.ACFailureOff,
                EventChange = 0
            };
        }

        /// <summary>
        /// Builds an alarm panel custom event.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="panelId">The Alarm Panel Id.</param>
        /// <param name="customEventId">The custom event Id.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildAlarmPanelCustomEvent(DateTime generatedUtcTime, string panelId, Guid customEventId)
        {
            // The Guid selects which custom event fires; EventChange is unused and stays 0.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.AlarmPanel,
                EntityName = panelId,
                EventTypes = EventTypes.CustomEvent,
                EventChange = 0,
                CustomEventId = customEventId
            };
        }

        /// <summary>
        /// Builds an alarm panel state change log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="panelId">The Alarm Panel Id.</param>
        /// <param name="state">The new state.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildAlarmPanelStateLog(DateTime generatedUtcTime, string panelId,
            AlarmPanelOnlineState state)
        {
            // EventChange holds the numeric value of the online state, so the enum's underlying
            // values become part of the log record.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.AlarmPanel,
                EntityName = panelId,
                EventTypes = EventTypes.StateChanged,
                EventChange = (int)state
            };
        }

        /// <summary>
        /// Builds an intrusion area bypass state log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <param name="state">The new state.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildAreaByPassed(DateTime generatedUtcTime, string intrusionAreaId,
            BypassedState state)
        {
            // Same record shape as BuildIntrusionAreaByPassed; both produce identical events for
            // the same input.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                EventTypes = EventTypes.BypassedChanged,
                EventChange = (int)state
            };
        }

        /// <summary>
        /// Builds an alarm panel battery failure log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="panelId">The Alarm Panel Id.</param>
        /// <param name="failure">true if Battery in failure, false if ok.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildBatteryFailureLog(DateTime generatedUtcTime, string panelId, bool failure)
        {
            // On and off are separate event types rather than a flag in EventChange.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.AlarmPanel,
                EntityName = panelId,
                EventTypes = failure ? EventTypes.BatteryFailureOn : EventTypes.BatteryFailureOff,
                EventChange = 0
            };
        }

        /// <summary>
        /// Builds a ddk event based on a csv string.
        /// </summary>
        /// <param name="eventLog">The csv envet log.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildEventLog(string eventLog)
        {
            // Expects the field order written by Event.ToString. Fewer than seven fields throws
            // IndexOutOfRangeException, and a comma inside a name shifts every later field. The
            // eighth field (InputId) is read back when present.
            var eventLogs = eventLog.Split(',');
            // Parsing throws on a bad date, an unknown enum name, a non-integer change or an
            // invalid Guid. The time is parsed as UTC, matching what ToString
            // writes.
            var newEvent = new Event()
            {
                GeneratedTime = DateTime.ParseExact(eventLogs[0], "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal),
                EntityType = (CustomEventTargetEntityType)Enum.Parse(typeof(CustomEventTargetEntityType), eventLogs[1]),
                EntityName = eventLogs[2],
                EventTypes = (EventTypes)Enum.Parse(typeof(EventTypes), eventLogs[3]),
                EventChange = Convert.ToInt32(eventLogs[4]),
                CustomEventId = new Guid(eventLogs[5]),
                InputBypassedName = eventLogs[6],
                InputId = eventLogs.Length > 7 ? eventLogs[7].TrimEnd('\r', '\n') : null,
            };

            // A trailing "\r\n" from ToString is trimmed from InputId; it ends up in
            // InputBypassedName only if exactly seven fields exist.
            return newEvent;
        }

        /// <summary>
        /// Builds an alarm panel input bypass state log
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="inputId">The input Id.</param>
        /// <param name="state">The new state.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildInputByPassed(DateTime generatedUtcTime, string inputId, BypassedState state)
        {
            // Input bypass shares the BypassedChanged type with areas; EntityType tells them
            // apart.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.Input,
                EntityName = inputId,
                EventTypes = EventTypes.BypassedChanged,
                EventChange = (int)state
            };
        }

        /// <summary>
        /// Builds an alarm panel input state change log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="inputId">The input Id.</param>
        /// <param name="state">The new state.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildInputStateLog(DateTime generatedUtcTime, string inputId,
            InputState state)
        {
            // EventChange carries the input state's numeric value.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.Input,
                EntityName = inputId,
                EventTypes = EventTypes.StateChanged,
                EventChange = (int)state
            };
        }

        /// <summary>
        /// Builds an intrusion area alarm canceled.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildIntrusionAreaAlarmCanceledEvent(DateTime generatedUtcTime, string intrusionAreaId)
        {
            // Cancel needs no payload, so EventChange is 0.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                EventTypes = EventTypes.AlarmCanceled,
                EventChange = 0
            };
        }

        /// <summary>
        /// Builds an intrusion area alarm state change log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <param name="inputId">The input Id.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildIntrusionAreaAlarmLog(DateTime generatedUtcTime, string intrusionAreaId, string inputId)
        {
            // The alarm is recorded as a StateChanged event with a fixed change value of 8 rather
            // than a typed state. InputId names the triggering input and is serialized as
            // "ExtraInformation".
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                InputId = inputId,
                EventTypes = EventTypes.StateChanged,
                EventChange = 8
            };
        }

        /// <summary>
        /// Builds an intrusion area bypass state log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <param name="state">The new state.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildIntrusionAreaByPassed(DateTime generatedUtcTime, string intrusionAreaId, BypassedState state)
        {
            // Bypass state is stored as its integer value in EventChange.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                EventTypes = EventTypes.BypassedChanged,
                EventChange = (int)state
            };
        }

        /// <summary>
        /// Builds an intrusion area custom event.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <param name="customEventId">The custom event Id.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildIntrusionAreaCustomEvent(DateTime generatedUtcTime, string intrusionAreaId, Guid customEventId)
        {
            // Area-scoped counterpart of BuildAlarmPanelCustomEvent.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                EventTypes = EventTypes.CustomEvent,
                EventChange = 0,
                CustomEventId = customEventId
            };
        }

        /// <summary>
        /// Builds an intrusion area duress event.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildIntrusionAreaDuressEvent(DateTime generatedUtcTime, string intrusionAreaId)
        {
            // Duress is signalled by the event type only.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                EventTypes = EventTypes.Duress,
                EventChange = 0
            };
        }

        /// <summary>
        /// Builds an intrusion aream state log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="intrusionAreaId">The intrusion area Id.</param>
        /// <param name="state">The new state.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildIntrusionAreaStateLog(DateTime generatedUtcTime, string intrusionAreaId,
            IntrusionAreaState state)
        {
            // EventChange holds the area state's numeric value, so readers must cast it back to
            // IntrusionAreaState.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.IntrusionArea,
                EntityName = intrusionAreaId,
                EventTypes = EventTypes.StateChanged,
                EventChange = (int)state
            };
        }

        /// <summary>
        /// Builds an alarm panel tamper log.
        /// </summary>
        /// <param name="generatedUtcTime">The generated DateTime to be used.</param>
        /// <param name="panelId">The Alarm Panel Id.</param>
        /// <param name="failure">true if Tamper on, false if Tamper off.</param>
        /// <returns>Returns a ddk event.</returns>
        public static Event BuildTamperEvent(DateTime generatedUtcTime, string panelId, bool failure)
        {
            // "failure" true maps to Tamper and false to TamperCancel.
            return new Event()
            {
                GeneratedTime = generatedUtcTime,
                EntityType = CustomEventTargetEntityType.AlarmPanel,
                EntityName = panelId,
                EventTypes = failure ? EventTypes.Tamper : EventTypes.TamperCancel,
                EventChange = 0
            };
        }
    }
}
