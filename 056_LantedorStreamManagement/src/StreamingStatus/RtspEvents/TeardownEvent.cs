namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Teardown event
    /// </summary>
    [DataContract]
    public class TeardownEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TeardownEvent" /> class.
        /// </summary>
        public TeardownEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
