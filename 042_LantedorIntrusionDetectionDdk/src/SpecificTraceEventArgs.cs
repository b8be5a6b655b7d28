using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the event arguments passed to a SpecificTraceReceived event.
    /// </summary>
    public class SpecificTraceEventArgs : EventArgs
    {
        /// <summary>
        /// Alarm panel Id..
        /// </summary>
        internal string AlarmPanelId { get; private set; }

        /// <summary>
        /// Message.
        /// </summary>
        internal string Message => TraceEntry.Message;

        /// <summary>
        /// Trace Entry.
        /// </summary>
        internal TraceEntry TraceEntry { get; private set; }

        /// <summary>
        /// Type of trace.
        /// </summary>
        internal TraceType Type { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="SpecificTraceEventArgs"/> class.
        /// </summary>
        internal SpecificTraceEventArgs(TraceType type, string alarmPanelId, TraceEntry traceEntry)
        {
            // Properties are internal with private setters, so they are fixed at construction.
            Type = type;
            AlarmPanelId = alarmPanelId;
            TraceEntry = traceEntry;
        }

        /// <summary>
        /// Defines possible trace types.
        /// </summary>
        public enum TraceType
        {
            /// <summary>
            /// The order sets the underlying values 0 to 3; inserting a member renumbers the ones
            /// after it.
            /// </summary>
            Information,
            Warning,
            Error,
            Debug
        }
    }
}
