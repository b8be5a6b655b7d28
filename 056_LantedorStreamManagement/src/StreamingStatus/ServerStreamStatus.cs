namespace Lantedor.StreamManagement.StreamingStatus
{
    using System;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>The redirector's link to its Lantedor server.</summary>
    [DataContract]
    public class LantedorServerStatus
    {
        [DataMember]
        public bool IsConnected { get; set; }

        [DataMember]
        public DateTime LastStateChange { get; set; }

        /// <summary>The server's id, subnet, private addresses ('|'-separated) and port, as the router knows them.</summary>
        public Guid Id { get; set; }

        public Guid Subnet { get; set; }

        public string Addresses { get; set; }

        public int Port { get; set; }

        public override string ToString()
        {
            return string.Format("Connected: {0} (since {1:o})", IsConnected, LastStateChange);
        }
    }

    /// <summary>The streams the redirector receives.</summary>
    [DataContract]
    public class StreamInputStatus
    {
        [DataMember]
        public int StreamCount { get; set; }

        [DataMember]
        public long BitRateReceived { get; set; }

        /// <summary>The URI the redirector reads its stream from.</summary>
        public string Uri { get; set; }

        public NetworkInputStatus NetworkInputStatus { get; set; } = new NetworkInputStatus();

        public override string ToString()
        {
            return new StringBuilder().AppendFormat("Input streams:     {0}\r\n", StreamCount).AppendFormat("Bit rate received: {0} bps", BitRateReceived).ToString();
        }
    }

    /// <summary>The streams the redirector sends.</summary>
    [DataContract]
    public class StreamOutputStatus
    {
        [DataMember]
        public int StreamCount { get; set; }

        [DataMember]
        public long BitRateSent { get; set; }

        /// <summary>The consumers the redirector sends to (one per RTSP session).</summary>
        public System.Collections.Generic.List<NetworkOutputStatus> NetworkOutptuts { get; set; } = new System.Collections.Generic.List<NetworkOutputStatus>();

        public override string ToString()
        {
            return new StringBuilder().AppendFormat("Output streams: {0}\r\n", StreamCount).AppendFormat("Bit rate sent:  {0} bps", BitRateSent).ToString();
        }
    }
}
