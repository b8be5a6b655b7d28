using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the event arguments passed to a CustomEvent event.
    /// </summary>
    public sealed class CustomEventArgs : EventArgs
    {
        /// <summary>
        /// The custom event Id.
        /// </summary>
        public Guid CustomEventId { get; private set; }

        /// <summary>
        /// The object that raised the custom event; it is stored as given and may be null.
        /// </summary>
        public object EventSource { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="CustomEventArgs"/> class.
        /// </summary>
        public CustomEventArgs(Guid id, object eventSource)
        {
            // The id is stored as given; Guid.Empty is not rejected.
            CustomEventId = id;
            EventSource = eventSource;
        }
    }
}
