namespace AtemeMessageAnalyzer
{
    /// <summary>
    /// The streaming configuration of one stream (64 bytes), read by GetStreamingConfiguration and
    /// written back whole by SetStreamingConfiguration: video index (int32), presentation name
    /// (32-byte ASCII field), multicast address (16-byte ASCII field), multicast port (int32), TTL
    /// (int32), multicast enabled (byte), TCP enabled (byte), two reserved bytes.
    /// </summary>
    public class StreamingConfigWrapper
    {
        public const int StructureSize = 64;
        private const int NameSize = 32;
        private const int AddressSize = 16;

        public StreamingConfigWrapper(byte[] data)
        {
            VideoIndex = WireFormat.ReadInt32(data, 0);
            PresentationName = WireFormat.ReadField(data, 4, NameSize);
            MulticastAddress = WireFormat.ReadField(data, 36, AddressSize);
            MulticastPort = WireFormat.ReadInt32(data, 52);
            Ttl = WireFormat.ReadInt32(data, 56);
            IsMulticast = data[60] != 0;
            EnableTcp = data[61] != 0;
        }

        public int VideoIndex { get; set; }

        public byte[] PresentationName { get; set; }

        public byte[] MulticastAddress { get; set; }

        public int MulticastPort { get; set; }

        public int Ttl { get; set; }

        public bool IsMulticast { get; set; }

        public bool EnableTcp { get; set; }

        public byte[] GetData()
        {
            var data = new byte[StructureSize];
            WireFormat.WriteInt32(data, 0, VideoIndex);
            WireFormat.WriteField(data, 4, NameSize, PresentationName);
            WireFormat.WriteField(data, 36, AddressSize, MulticastAddress);
            WireFormat.WriteInt32(data, 52, MulticastPort);
            WireFormat.WriteInt32(data, 56, Ttl);
            data[60] = (byte)(IsMulticast ? 1 : 0);
            data[61] = (byte)(EnableTcp ? 1 : 0);
            return data;
        }
    }
}
