namespace MPEGTSDepacketizer
{
    /// <summary>
    /// Finds a PSI section (PAT, PMT) that starts and ends in one TS packet and checks its CRC.
    /// </summary>
    internal static class PsiSection
    {
        private static readonly uint[] s_crcTable = BuildCrcTable();

        public static bool TryLocate(byte[] buffer, int payload, int end, byte tableId, out int sectionStart, out int sectionEnd)
        {
            sectionStart = payload + 1 + buffer[payload];
            sectionEnd = 0;
            if (sectionStart + 12 > end || buffer[sectionStart] != tableId)
            {
                return false;
            }
            int sectionLength = ((buffer[sectionStart + 1] & 0x0F) << 8) | buffer[sectionStart + 2];
            sectionEnd = sectionStart + 3 + sectionLength;
            // current_next_indicator 0 announces a table not in force yet.
            if (sectionEnd > end || (buffer[sectionStart + 5] & 0x01) == 0)
            {
                return false;
            }
            return Crc32(buffer, sectionStart, sectionEnd - sectionStart) == 0;
        }

        /// <summary>
        /// CRC-32/MPEG-2 over a section including its CRC field: 0 when the section is intact.
        /// </summary>
        public static uint Crc32(byte[] buffer, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc = (crc << 8) ^ s_crcTable[((crc >> 24) ^ buffer[i]) & 0xFF];
            }
            return crc;
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i << 24;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
                }
                table[i] = crc;
            }
            return table;
        }
    }
}
