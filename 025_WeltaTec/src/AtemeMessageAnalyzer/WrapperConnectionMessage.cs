namespace AtemeMessageAnalyzer
{
    /// <summary>
    /// The message the unit sends first on a new control connection: protocol version (byte 0),
    /// three reserved bytes, then the client id the unit gave this connection (int32).
    /// </summary>
    public class WrapperConnectionMessage
    {
        public const int StructureSize = 8;

        public WrapperConnectionMessage(byte[] data)
        {
            ProtocolVersion = data[0];
            ClientId = WireFormat.ReadInt32(data, 4);
        }

        public int ProtocolVersion { get; private set; }

        public int ClientId { get; private set; }
    }
}
