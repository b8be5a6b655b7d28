namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Describe event
    /// </summary>
    [DataContract]
    public class DescribeEvent : RtspEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DescribeEvent" /> class.
        /// </summary>
        public DescribeEvent(string message, RequestType requestType) : base(message, requestType)
        {
        }
    }
}
