#region Using Directives

using System.Runtime.Serialization;

#endregion

namespace Lantedor.Media.Gateway.Controllers.Api
{
    /// <summary>
    /// The video formats supported by client.
    /// </summary>
    [DataContract]
    public enum SupportedVideoFormat
    {
        /// <summary>
        /// The client accepts m-jpeg.
        /// </summary>
        [EnumMember]
        Mjpeg,
        /// <summary>
        /// The client accepts h264.
        /// </summary>
        [EnumMember]
        H264,
        /// <summary>
        /// The client accepts rtp.
        /// </summary>
        [EnumMember]
        Rtp,
        [EnumMember]
        MessageCustomer
    }
}
