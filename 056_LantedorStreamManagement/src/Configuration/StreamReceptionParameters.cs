using Lantedor.Configuration;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Configuration
{
    /// <summary>
    /// Only a data contract; unlike the transmission parameters, no property here carries a
    /// configuration default, so each value is zero or false unless the deserialized data or a
    /// caller sets it.
    /// </summary>
    [DataContract]
    public sealed class StreamReceptionParameters : IStreamReceptionParameters
    {
        /// <summary>
        /// Gets or sets the maximum simultaneous receive operations.
        /// </summary>
        [DataMember]
        public int ConcurrentReceiveAsync { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [copy reception buffer].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [copy reception buffer]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool CopyReceptionBuffer { get; set; }

        /// <summary>
        /// Gets or sets the default timestamping frequency.
        /// </summary>
        /// <value>
        /// The default timestamping frequency.
        /// </value>
        [DataMember]
        public int DefaultTimestampingFrequency { get; set; }


        /// <summary>
        /// Gets or sets the multicast loopback.
        /// </summary>
        /// <value>
        /// The multicast loopback.
        /// </value>
        [DataMember]
        public int MulticastLoopback { get; set; }

        /// <summary>
        /// Gets or sets the multicast time to live.
        /// </summary>
        /// <value>
        /// The multicast time to live.
        /// </value>
        [DataMember]
        public int MulticastTimeToLive { get; set; }

        /// <summary>
        /// Gets or sets the network reader buffer size.
        /// </summary>
        /// <value>
        /// The size of the network reader buffer.
        /// </value>
        [DataMember]
        public int NetworkReaderBufferSize { get; set; }

        /// <summary>
        /// Gets or sets the initial reception check timeout.
        /// </summary>
        /// <value>
        /// The initial reception check timeout.
        /// </value>
        [DataMember]
        public int InitialReceptionCheckTimeout { get; set; }

        /// <summary>
        /// Gets or sets the reception check timeout.
        /// </summary>
        /// <value>
        /// The reception check timeout.
        /// </value>
        [DataMember]
        public int ReceptionCheckTimeout { get; set; }

        /// <summary>
        /// Gets or sets the size of the socket receive buffer.
        /// </summary>
        /// <value>
        /// The size of the socket receive buffer.
        /// </value>
        [DataMember]
        public int SocketReceiveBufferSize { get; set; }

        /// <summary>
        /// Gets or sets the statistics trigger.
        /// </summary>
        /// <value>
        /// The statistics trigger.
        /// </value>
        [DataMember]
        public int StatsTrigger { get;set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use reception statistics].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use reception statistics]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool UseReceptionStatistics { get; set; }
    }
}
