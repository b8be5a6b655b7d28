namespace AtemeMessageAnalyzer
{
    /// <summary>
    /// The 16-byte header in front of every control request and reply: prefix byte (version in the
    /// bits above bit 2, extension flag in bit 2, kind in bits 0-1: 0 request, 1 reply), basic type
    /// (0 control), message type (uint16), client id (int32), sequence number (uint16), two
    /// reserved bytes, then the length of the payload that follows (int32).
    /// </summary>
    public class WrapperHeaderMessage
    {
        public const int StructureSize = 16;
        public const int HeaderVersion = 1;

        public enum MessageType
        {
            GetBoardDescription = 1,
            GetStreamingConfiguration = 2,
            SetStreamingConfiguration = 3,
            SaveConfiguration = 4
        }

        private WrapperHeaderMessage()
        {
        }

        public WrapperHeaderMessage(byte[] data)
        {
            Prefix = data[0];
            Type = (MessageType)WireFormat.ReadUInt16(data, 2);
            ClientId = WireFormat.ReadInt32(data, 4);
            SequenceNumber = WireFormat.ReadUInt16(data, 8);
            MessageLenght = WireFormat.ReadInt32(data, 12);
        }

        public byte Prefix { get; private set; }

        public MessageType Type { get; private set; }

        public int ClientId { get; private set; }

        public int SequenceNumber { get; private set; }

        /// <summary>
        /// Length in bytes of the payload following this header.
        /// </summary>
        public int MessageLenght { get; private set; }

        /// <summary>
        /// A request header of this client.
        /// </summary>
        public static WrapperHeaderMessage BuildHeader(MessageType messageType, int clientId, int sequenceNumber, int size)
        {
            return new WrapperHeaderMessage
            {
                Prefix = (byte)(HeaderVersion << 3),
                Type = messageType,
                ClientId = clientId,
                SequenceNumber = sequenceNumber,
                MessageLenght = size
            };
        }

        public byte[] GetData()
        {
            var data = new byte[StructureSize];
            data[0] = Prefix;
            WireFormat.WriteUInt16(data, 2, (int)Type);
            WireFormat.WriteInt32(data, 4, ClientId);
            WireFormat.WriteUInt16(data, 8, SequenceNumber);
            WireFormat.WriteInt32(data, 12, MessageLenght);
            return data;
        }
    }
}
