namespace AtemeMessageAnalyzer
{
    /// <summary>
    /// The board description the unit returns for GetBoardDescription (32 bytes): board type
    /// (int32), MAC address as ASCII text (18-byte field, "00:11:22:33:44:55" and a zero), two
    /// reserved bytes, number of video inputs (int32), four reserved bytes.
    /// </summary>
    public class BoardDescWrapper
    {
        public const int StructureSize = 32;
        private const int MacSize = 18;

        /// <summary>
        /// The board families; the name is the unit's model name.
        /// </summary>
        public enum BoardType
        {
            VSIP4 = 2,
            Unknown = 3
        }

        public BoardDescWrapper(byte[] data)
        {
            Type = (BoardType)WireFormat.ReadInt32(data, 0);
            MAC = WireFormat.ReadField(data, 4, MacSize);
            NbVideoIn = WireFormat.ReadInt32(data, 24);
        }

        public BoardType Type { get; private set; }

        /// <summary>
        /// The MAC text up to its first zero.
        /// </summary>
        public byte[] MAC
        {
            get { return m_mac; }
            private set
            {
                int length = System.Array.IndexOf(value, (byte)0);
                m_mac = WireFormat.ReadField(value, 0, length < 0 ? value.Length : length);
            }
        }
        private byte[] m_mac;

        public int NbVideoIn { get; private set; }
    }
}
