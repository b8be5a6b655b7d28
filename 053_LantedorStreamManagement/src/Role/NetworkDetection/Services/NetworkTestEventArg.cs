/*
 * Event data raised by the listener services: one link configuration and whether its test traffic
 * was received. The setters are private, so values are fixed at construction, and both are data
 * members for serialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    [DataContract]
    [SuppressMessage("Microsoft.Naming", "CA1712:DoNotPrefixValuesWithEnumTypeName")]
    public class NetworkTestEventArg : System.EventArgs
    {

        [DataMember]
        public LinkConfiguration Configuration { get; private set; }

        [DataMember]
        public bool Success { get; private set; }

        public NetworkTestEventArg(LinkConfiguration configuration, bool success)
        {
            Success = success;
            Configuration = configuration;
        }
    }
}
