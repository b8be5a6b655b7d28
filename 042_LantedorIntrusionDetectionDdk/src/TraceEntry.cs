namespace Lantedor.IntrusionDetection.Ddk
{
    using System;

    /// <summary>
    /// An object representing a trace entry
    /// </summary>
    public class TraceEntry
    {
        /// <summary>
        /// Gets or sets a detailed message describing the source of the trace event. This can be the method name plus additional parameters
        /// </summary>
        public string DetailedMessage
        {
            // Every property delegates to the wrapped library entry, so the two objects never hold
            // separate state.
            get => InternalTraceEntry.DetailedMessage;
            set => InternalTraceEntry.DetailedMessage = value;
        }
        
        /// <summary>
        /// Gets or sets an object array associated with the <see cref="DetailedMessage"/> property value
        /// </summary>
        public object[] DetailedMessageArguments
        {
            get => InternalTraceEntry.DetailedMessageArguments;
            set => InternalTraceEntry.DetailedMessageArguments = value;
        }
        
        /// <summary>
        /// Gets or sets an exception related to the trace event
        /// </summary>
        public Exception Exception
        {
            get => InternalTraceEntry.Exception;
            set => InternalTraceEntry.Exception = value;
        }

        /// <summary>
        /// Gets or sets an informative message describing the state or event tracked
        /// </summary>
        public string Message
        {
            get => InternalTraceEntry.Message;
            set => InternalTraceEntry.Message = value;
        }

        /// <summary>
        /// Gets or sets an object array associated with the message property value
        /// </summary>
        public object[] MessageArguments
        {
            get => InternalTraceEntry.MessageArguments;
            set => InternalTraceEntry.MessageArguments = value;
        }

        /// <summary>
        /// Internal so that only the Logger wrapper can pass the underlying entry to the
        /// diagnostics library. It is never null after construction, because both constructors
        /// create it.
        /// </summary>
        internal Lantedor.Diagnostics.Logging.TraceEntry InternalTraceEntry { get; set; }

        /// <summary>
        /// Defines a new instance of a <see cref="Lantedor.IntrusionDetection.Ddk.TraceEntry"/> class.
        /// </summary>
        public TraceEntry()
            : this(null, null)
        {
        }

        /// <summary>
        /// Defines a new instance of a <see cref="Lantedor.IntrusionDetection.Ddk.TraceEntry"/> class.
        /// </summary>
        /// <param name="message">An informative message describing the state or event tracked</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format</param>
        public TraceEntry(string message, params object[] messageArguments)
        {
            // The parameterless constructor passes a null message and a null argument array. Any
            // null handling is left to the library TraceEntry.
            InternalTraceEntry = new Lantedor.Diagnostics.Logging.TraceEntry(message, messageArguments);
        }
    }
}
