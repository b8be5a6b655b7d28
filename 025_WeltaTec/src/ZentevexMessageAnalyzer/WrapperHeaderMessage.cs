using AtemeMessageAnalyzer;

namespace ZentevexMessageAnalyzer
{
    /// <summary>
    /// The 16-byte header in front of every frame on the serial pass-through connection, laid out
    /// like the control header: prefix byte (version in the bits above bit 2, extension flag in
    /// bit 2, message type in bits 0-1), basic type, uint16 message id (0 here), client id (int32),
    /// sequence number (uint16), two reserved bytes, payload length (int32).
    /// </summary>
    public class WrapperHeaderMessage
    {
        public const int StructureSize = 16;

        /// <summary>
        /// Bits 0-1 of the prefix byte.
        /// </summary>
        public enum MessageType
        {
            Req = 0,
            Resp = 1,
            Notif = 2
        }

        /// <summary>
        /// What the payload carries.
        /// </summary>
        public enum BasicType
        {
            Control = 0,
            Serial = 1
        }

        private WrapperHeaderMessage()
        {
        }

        public WrapperHeaderMessage(byte[] data)
        {
            Version = data[0] >> 3;
            Type = (MessageType)(data[0] & 3);
            Basic = (BasicType)data[1];
            ClientId = WireFormat.ReadInt32(data, 4);
            SequenceNumber = WireFormat.ReadUInt16(data, 8);
            MessageLenght = WireFormat.ReadInt32(data, 12);
        }

        public int Version { get; private set; }

        public MessageType Type { get; private set; }

        public BasicType Basic { get; private set; }

        public int ClientId { get; private set; }

        public ushort SequenceNumber { get; private set; }

        /// <summary>
        /// Length in bytes of the payload following this header.
        /// </summary>
        public int MessageLenght { get; private set; }

        public static WrapperHeaderMessage BuildHeader(MessageType messageType, int clientId, ushort sequenceNumber, int size, int headerVersion)
        {
            return new WrapperHeaderMessage
            {
                Version = headerVersion,
                Type = messageType,
                ClientId = clientId,
                SequenceNumber = sequenceNumber,
                MessageLenght = size
            };
        }

        public void SetBasicType(BasicType basicType)
        {
            Basic = basicType;
        }

        public byte[] GetData()
        {
            var data = new byte[StructureSize];
            data[0] = (byte)((Version << 3) | (int)Type);
            data[1] = (byte)Basic;
            WireFormat.WriteInt32(data, 4, ClientId);
            WireFormat.WriteUInt16(data, 8, SequenceNumber);
            WireFormat.WriteInt32(data, 12, MessageLenght);
            return data;
        }
    }
}
