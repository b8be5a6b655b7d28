#region Using Directives

using System.Runtime.Serialization;

#endregion

namespace Lantedor.Media.Gateway.Utility
{
    /// <summary>
    /// Defines the communication protocol we will be using
    /// </summary>
    [DataContract]
    public enum CommunicationProtocol
    {
        /// <summary>
        /// RTSP
        /// </summary>
        [EnumMember]
        Rtsp,

        /// <summary>
        /// HTTP
        /// </summary>
        [EnumMember]
        Http, 

        /// <summary>
        /// HTTPS
        /// </summary>
        [EnumMember]
        Https
    }
}
