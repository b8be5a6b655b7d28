namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Play event
    /// </summary>
    [DataContract]
    public class PlayEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlayEvent" /> class.
        /// </summary>
        public PlayEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
