/*
 * Serializable record of an application's type, version and machine name. When the remote proxy
 * cannot answer, the bridge returns one with Undefined type and empty strings instead.
 */
using System.Runtime.Serialization;
using Lantedor.Synergis.Common.Enumerations;


namespace Lantedor.VideoSurveillance.PtzManagement
{
    [DataContract]
    public class ProxyBufferApplicationInfo
    {
        [DataMember]
        public string MachineName { get; private set; }

        [DataMember]
        public ApplicationType Type { get; private set; }

        [DataMember]
        public string Version { get; private set; }

        public ProxyBufferApplicationInfo(ApplicationType type, string version, string machineName)
        {
            Type = type;
            Version = version;
            MachineName = machineName;
        }
    }
}
