namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Disconnect event
    /// </summary>
    [DataContract]
    public class DisconnectEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisconnectEvent" /> class.
        /// </summary>
        public DisconnectEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
