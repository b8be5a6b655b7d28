namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Setup event
    /// </summary>
    [DataContract]
    public class SetupEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupEvent" /> class.
        /// </summary>
        public SetupEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
