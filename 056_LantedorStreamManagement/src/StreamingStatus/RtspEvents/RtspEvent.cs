namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using Lantedor.Utils;

    /// <summary>
    /// Rstp event
    /// </summary>
    [DataContract]
    public class RtspEvent : IRtspEvent
    {
        /// <summary>
        /// Describe if this is a sent or received request
        /// </summary>
        public enum RequestType
        {
            /// <summary>
            /// Not a request type
            /// </summary>
            None,

            /// <summary>
            /// Request has been sent
            /// </summary>
            Sent,

            /// <summary>
            /// Request has been received
            /// </summary>
            Received
        }

        /// <summary>
        /// Event message.
        /// </summary>
        [DataMember]
        private readonly string m_message;

        /// <summary>
        /// Event time.
        /// </summary>
        [DataMember]
        private readonly DateTime m_timeStamp;

        /// <summary>
        /// Type of request that was made
        /// </summary>
        [DataMember] private readonly RequestType m_requestType;

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Gets the timeStamp.
        /// </summary>
        /// <value>The timeStamp.</value>
        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        /// <summary>
        /// Gets a human readable string identifying the event.
        /// </summary>
        /// <value>The name by which the event should be called.</value>
        /// <remarks>
        /// Names end in "Event" are stripped from the "Event" suffix. For example "ErrorEvent"
        /// will be returned as simply "Error" whereas "SetupEvent" will be returned as "Setup".
        /// </remarks>
        public virtual string EventName
        {
            get
            {
                var cls = GetType();

                // The base class itself is reported as "Other" even though its name ends in
                // "Event"; a subclass whose name lacks the suffix is also "Other".
                if (cls != typeof(RtspEvent) && cls.Name.EndsWith("Event"))
                {
                    string eventName = cls.Name;
                    // Strips the suffix by length, for example "TeardownEvent" has 13 characters,
                    // minus 5 leaves "Teardown".
                    return eventName.Substring(0, eventName.Length - "Event".Length);
                }
                return "Other";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RtspEvent"/> class.
        /// </summary>
        /// <param name="message">Event message.</param>
        /// <param name="timeStamp">Event timestamp.</param>
        /// <param name="requestType">Type of request that was made</param>
        protected RtspEvent(string message, DateTime timeStamp, RequestType requestType)
        {
            this.m_message = message;
            this.m_timeStamp = timeStamp;
            this.m_requestType = requestType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RtspEvent"/> class.
        /// </summary>
        /// <param name="message">Event message.</param>
        protected RtspEvent(string message)
            : this(message, DateTime.UtcNow, RequestType.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RtspEvent"/> class.
        /// </summary>
        /// <param name="message">Event message.</param>
        /// <param name="requestType">Type of request that was made</param>
        protected RtspEvent(string message, RequestType requestType)
            : this(message, DateTime.UtcNow, requestType)
        {
        }

        /// <summary>
        /// Formats the object as a string.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            // The request type is right-aligned in 15 characters and the time in 21, so lines of
            // successive events line up in a log.
            return string.Format("{0,15} on {1,21} : {2}", m_requestType, TimeStamp.ToLogTime(true), Message);
        }
    }

    /// <summary>
    /// Maintains a pre-allocated queue of the latest RtspEvents
    /// </summary>
    public sealed class RtspLatestEvents : IDisposable
    {
        /// <summary>
        /// Default limit
        /// </summary>
        private const int DefaultSizeLimit = 5;

        /// <summary>
        /// Last messages tracked in a size limited queue.
        /// </summary>
        private readonly Common.ThreadSafeSizeLimitedQueue<IRtspEvent> m_latestMessages;

        /// <summary>
        /// Constructor
        /// </summary>
        public RtspLatestEvents()
        {
            // The queue holds at most DefaultSizeLimit (5) events, so a session shows only its
            // last five events.
            m_latestMessages = new Common.ThreadSafeSizeLimitedQueue<IRtspEvent>(DefaultSizeLimit);
        }

        /// <summary>
        /// Dispose Method - clears and disposes stored events
        /// </summary>
        public void Dispose()
        {
            // Clear queue
            m_latestMessages.Clear();
            // The queue is cleared before it is disposed, so stored events are released even if
            // Dispose does not clear them itself.
            m_latestMessages.Dispose();
        }

        public void AddEvent(IRtspEvent rtspEvent)
        {
            m_latestMessages.Enqueue(rtspEvent);
        }

        public void AddSetupEvent(string eventDesrciption, RtspEvent.RequestType requestType)
        {
            AddEvent(new SetupEvent(eventDesrciption, requestType));
        }

        public void AddDescribeEvent(string eventDescription, RtspEvent.RequestType requestType)
        {
            AddEvent(new DescribeEvent(eventDescription, requestType));
        }

        public void AddTeardownEvent(string eventDescribtion, RtspEvent.RequestType requestType)
        {
            AddEvent(new TeardownEvent(eventDescribtion, requestType));
        }

        public void AddPauseEvent(string eventDescribtion, RtspEvent.RequestType requestType)
        {
            AddEvent(new PauseEvent(eventDescribtion, requestType));
        }

        public void AddPlayEvent(string eventDescribtion, RtspEvent.RequestType requestType)
        {
            AddEvent(new PlayEvent(eventDescribtion, requestType));
        }

        public void AddErrorEvent(string eventDescribtion)
        {
            AddEvent(new ErrorEvent(eventDescribtion, RtspEvent.RequestType.None));
        }

        public System.Collections.Generic.List<IRtspEvent> GetEvents()
        {
            // Returns a snapshot copy, so callers can iterate while other threads keep adding
            // events.
            return m_latestMessages.ToList();
        }
    }
}
