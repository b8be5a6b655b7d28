using Lantedor.Configuration;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Configuration
{
    [ConfigurationClass]
    [DataContract]
    public sealed class StreamTransmissionParameters
    {
        /// <summary>
        /// Built with the private constructor, so it holds the field initializer defaults (2 sends,
        /// loopback 1, time to live 64, all adjustments 0.0). The instance is shared and its
        /// setters are public, so a change made through it is seen by every holder.
        /// </summary>
        public static readonly StreamTransmissionParameters Default = new StreamTransmissionParameters();

        public const int DefaultMulticastLoopback = 1;
        public const int DefaultConcurrentSendAsync = 2;
        public const int DefaultMulticastTimeToLive = 64;

        /// <summary>
        /// The three adjustment defaults are 0.0, which matches the implicit value of their backing
        /// fields, so those fields need no initializer.
        /// </summary>
        public const double DefaultTransmittedBytesAdjustmentTcp = 0.0;
        public const double DefaultTransmittedBytesAdjustmentUdp = 0.0;
        public const double DefaultTransmittedBytesAdjustmentSecureTcp = 0.0;

        /// <summary>
        /// These initializers supply the defaults when the type is built through the private
        /// constructor; they must stay equal to the ConfigurationProperty defaults so that both
        /// creation paths agree.
        /// </summary>
        private int m_concurrentSendAsync = DefaultConcurrentSendAsync;
        private int m_multicastLoopback = DefaultMulticastLoopback;
        private int m_multicastTimeToLive = DefaultMulticastTimeToLive;

        private double m_transmittedBytesAdjustmentTcp;
        private double m_transmittedBytesAdjustmentUdp;
        private double m_transmittedBytesAdjustmentSecureTcp;


        /// <summary>
        /// Gets or sets the maximum simultaneous send operations.
        /// </summary>
        /// <value>
        /// The maximum simultaneous sends.
        /// </value>
        [ConfigurationProperty(DefaultValue = DefaultConcurrentSendAsync)]
        [DataMember]
        public int ConcurrentSendAsync { get { return m_concurrentSendAsync; } set { m_concurrentSendAsync = value; } }

        /// <summary>
        /// Gets or sets the multicast loopback.
        /// </summary>
        /// <value>
        /// The multicast loopback.
        /// </value>
        [ConfigurationProperty(DefaultValue = DefaultMulticastLoopback)]
        [DataMember]
        public int MulticastLoopback { get { return m_multicastLoopback; } set { m_multicastLoopback = value; } }

        /// <summary>
        /// Gets or sets the multicast time to live.
        /// </summary>
        /// <value>
        /// The multicast time to live.
        /// </value>
        [ConfigurationProperty(DefaultValue = DefaultMulticastTimeToLive)]
        [DataMember]
        public int MulticastTimeToLive { get { return m_multicastTimeToLive; } set { m_multicastTimeToLive = value; } }

        /// <summary>
        /// Gets or sets the secure TCP transmission bytes statistics correction percentage.
        /// </summary>
        /// <value>
        /// The transmission bytes statistics correction percentage.
        /// </value>
        [ConfigurationProperty(DefaultValue = DefaultTransmittedBytesAdjustmentSecureTcp)]
        [DataMember]
        public double TransmittedBytesAdjustmentSecureTcp { get { return m_transmittedBytesAdjustmentSecureTcp; } set { m_transmittedBytesAdjustmentSecureTcp = value; } }

        /// <summary>
        /// Gets or sets the TCP transmission bytes statistics correction percentage.
        /// </summary>
        /// <value>
        /// The transmission bytes statistics correction percentage.
        /// </value>
        [ConfigurationProperty(DefaultValue = DefaultTransmittedBytesAdjustmentTcp)]
        [DataMember]
        public double TransmittedBytesAdjustmentTcp { get { return m_transmittedBytesAdjustmentTcp; } set { m_transmittedBytesAdjustmentTcp = value; } }

        /// <summary>
        /// Gets or sets the UDP transmission bytes statistics correction percentage.
        /// </summary>
        /// <value>
        /// The transmission bytes statistics correction percentage.
        /// </value>
        [ConfigurationProperty(DefaultValue = DefaultTransmittedBytesAdjustmentUdp)]
        [DataMember]
        public double TransmittedBytesAdjustmentUdp { get { return m_transmittedBytesAdjustmentUdp; } set { m_transmittedBytesAdjustmentUdp = value; } }

        /// <summary>
        /// The adjustment arguments are ints widened to double, so this constructor only accepts
        /// whole-number percentages, for example 5 becomes 5.0 and a fraction such as 2.5 cannot be
        /// passed.
        /// </summary>
        public StreamTransmissionParameters(int concurrentSendAsync, int multicastLoopback, int multicastTimeToLive, int transmittedBytesAdjustmentSecureTcp, int transmittedBytesAdjustmentTcp, int transmittedBytesAdjustmentUdp)
        {
            m_concurrentSendAsync = concurrentSendAsync;
            m_multicastLoopback = multicastLoopback;
            m_multicastTimeToLive = multicastTimeToLive;
            m_transmittedBytesAdjustmentSecureTcp = transmittedBytesAdjustmentSecureTcp;
            m_transmittedBytesAdjustmentTcp = transmittedBytesAdjustmentTcp;
            m_transmittedBytesAdjustmentUdp = transmittedBytesAdjustmentUdp;
        }

        /// <summary>
        /// Private, so outside code gets the defaults only through Default or through the
        /// configuration and serialization machinery.
        /// </summary>
        private StreamTransmissionParameters()
        {

        }

        #region Overrire
        public override string ToString()
        {
            // Writes the raw field values; for example the defaults print as ConcurrentSendAsync:
            // 2, MulticastLoopback: 1, MulticastTimeToLive: 64, with all three percentages 0.
            return string.Format("ConcurrentSendAsync: {0}, MulticastLoopback: {1}, MulticastTimeToLive: {2}, " +
                "StatsCorrectionPercentages SecureTcp: {3}, Tcp: {4}, Udp: {5}",
                m_concurrentSendAsync, m_multicastLoopback, m_multicastTimeToLive,
                m_transmittedBytesAdjustmentSecureTcp, m_transmittedBytesAdjustmentTcp, m_transmittedBytesAdjustmentUdp);
        }
        #endregion
    }
}
