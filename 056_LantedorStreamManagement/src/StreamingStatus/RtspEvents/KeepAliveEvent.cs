namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// KeepAlive event
    /// </summary>
    [DataContract]
    public class KeepAliveEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeepAliveEvent" /> class.
        /// </summary>
        public KeepAliveEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
