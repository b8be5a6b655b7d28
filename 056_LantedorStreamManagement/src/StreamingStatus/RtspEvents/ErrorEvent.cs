namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// GenericError event
    /// </summary>
    [DataContract]
    public class ErrorEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorEvent" /> class.
        /// </summary>
        public ErrorEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
