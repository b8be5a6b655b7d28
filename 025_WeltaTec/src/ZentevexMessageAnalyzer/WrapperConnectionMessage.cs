using AtemeMessageAnalyzer;

namespace ZentevexMessageAnalyzer
{
    /// <summary>
    /// The message the unit sends first on a new serial pass-through connection, laid out like
    /// the control one: header version (byte 0), three reserved bytes, client id (int32).
    /// </summary>
    public class WrapperConnectionMessage
    {
        public const int StructureSize = 8;

        public WrapperConnectionMessage(byte[] data)
        {
            HeaderVersion = data[0];
            ClientId = WireFormat.ReadInt32(data, 4);
        }

        public int HeaderVersion { get; private set; }

        public int ClientId { get; private set; }
    }
}
