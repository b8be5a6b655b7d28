namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Pause event
    /// </summary>
    [DataContract]
    public class PauseEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PauseEvent" /> class.
        /// </summary>
        public PauseEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
