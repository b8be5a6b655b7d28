namespace Lantedor.IntrusionDetection.Ddk
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Represents an <see cref="EventArgs"/> that contain a <see cref="XElement"/>.
    /// </summary>
    public abstract class XmlPayloadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the payload that is passed to the event.
        /// </summary>
        protected XElement Payload { get; private set; }

        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this class.
        /// The payload is stored as given, with no copy and no null check.
        /// </summary>
        internal XmlPayloadEventArgs(XElement payload)
        {
            Payload = payload;
        }
    }
}
