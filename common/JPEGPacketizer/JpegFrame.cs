/*
 * Parses a JPEG just far enough to send it under RFC 2435. TryParse walks the marker segments
 * after the start-of-image marker. It stores the quantization tables found in DQT segments, reads
 * size and sampling from SOF0 and the restart interval from DRI. On reaching SOS it picks the
 * tables used by luma and chroma and marks where the scan starts and ends. Any malformed segment,
 * non-baseline frame, unsupported sampling or missing table returns false.
 */
using System.Collections.Generic;

namespace JPEGPacketizer
{
    /// <summary>
    /// What RFC 2435 needs from a baseline JPEG: its type (0 for 4:2:2, 1 for 4:2:0), size,
    /// restart interval, the quantization tables in use and where the entropy-coded scan lies.
    /// </summary>
    internal class JpegFrame
    {
        internal struct Table
        {
            /// <summary>
            /// Offset points into the byte array given to TryParse, just after the table's
            /// precision/id byte.
            /// </summary>
            public int Offset;
            public int Length;
        }

        /// <summary>
        /// 0 means 2x1 luma sampling and 1 means 2x2, with chroma always 1x1.
        /// </summary>
        public int Type;
        public int Width;
        public int Height;
        public int RestartInterval;
        /// <summary>
        /// ScanOffset is the first byte after the SOS header. ScanSize excludes a trailing
        /// end-of-image marker.
        /// </summary>
        public int ScanOffset;
        public int ScanSize;
        /// <summary>
        /// Bit i set when the i-th table sent is 16-bit.
        /// </summary>
        public byte Precision;
        /// <summary>
        /// The sum of the lengths of the tables sent, each 64 or 128 bytes: 128 for two 8-bit
        /// tables.
        /// </summary>
        public int QuantizationSize;
        public readonly List<Table> Tables = new List<Table>();

        public static bool TryParse(byte[] bytes, int size, out JpegFrame frame)
        {
            frame = null;
            var found = new JpegFrame();
            // Indexed by table id 0 to 3. A later DQT with the same id replaces the earlier one.
            var tables = new Table?[4];
            var tablePrecision = new int[4];
            byte[] componentTables = null;
            bool hasFrame = false;
            // Starts after the two-byte start-of-image marker, which the caller has already
            // checked.
            int pos = 2;
            // Four bytes are needed to read the marker and its length. A picture that ends before
            // SOS returns false at the end.
            while (pos + 4 <= size)
            {
                if (bytes[pos] != 0xFF)
                {
                    return false;
                }
                byte marker = bytes[pos + 1];
                // FF fill bytes between segments are skipped one at a time.
                if (marker == 0xFF)
                {
                    pos++;
                    continue;
                }
                int length = (bytes[pos + 2] << 8) | bytes[pos + 3];
                int start = pos + 4;
                // The length field counts its own two bytes, so a segment at pos with length 10
                // ends at pos + 12.
                int end = pos + 2 + length;
                if (length < 2 || end > size)
                {
                    return false;
                }
                switch (marker)
                {
                    case 0xDB:
                        for (int p = start; p < end;)
                        {
                            int precision = bytes[p] >> 4;
                            int id = bytes[p] & 0x0F;
                            // Precision 0 means 8-bit entries (64 bytes), and any other value
                            // means 16-bit entries (128 bytes).
                            int tableLength = precision == 0 ? 64 : 128;
                            if (id > 3 || p + 1 + tableLength > end)
                            {
                                return false;
                            }
                            tables[id] = new Table { Offset = p + 1, Length = tableLength };
                            tablePrecision[id] = precision;
                            p += 1 + tableLength;
                        }
                        break;
                    case 0xC0:
                        // Only 8-bit samples with three components are accepted. 17 is 2 bytes of
                        // length, 6 of header and 3 for each component.
                        if (length < 17 || bytes[start] != 8 || bytes[start + 5] != 3)
                        {
                            return false;
                        }
                        found.Height = (bytes[start + 1] << 8) | bytes[start + 2];
                        found.Width = (bytes[start + 3] << 8) | bytes[start + 4];
                        byte luma = bytes[start + 7];
                        // Both chroma components must use 1x1 sampling and share one table id.
                        // Luma 0x21 (2x1) gives type 0, and 0x22 (2x2) gives type 1.
                        if (bytes[start + 10] != 0x11 || bytes[start + 13] != 0x11 ||
                            bytes[start + 11] != bytes[start + 14])
                        {
                            return false;
                        }
                        if (luma == 0x21)
                        {
                            found.Type = 0;
                        }
                        else if (luma == 0x22)
                        {
                            found.Type = 1;
                        }
                        else
                        {
                            return false;
                        }
                        // Luma's table id, then the table id shared by both chroma components.
                        componentTables = new[] { bytes[start + 8], bytes[start + 11] };
                        hasFrame = true;
                        break;
                    case 0xC1: case 0xC2: case 0xC3: case 0xC5: case 0xC6: case 0xC7:
                    case 0xC9: case 0xCA: case 0xCB: case 0xCD: case 0xCE: case 0xCF:
                        // Not baseline: RFC 2435 cannot carry it.
                        return false;
                    case 0xDD:
                        // A restart interval of 0 leaves RestartInterval at 0, which the
                        // packetizer treats as no restart markers.
                        found.RestartInterval = (bytes[start] << 8) | bytes[start + 1];
                        break;
                    case 0xDA:
                        // A scan is accepted only after an SOF0. The 2040 limit keeps width/8 and
                        // height/8 within one byte.
                        if (!hasFrame || found.Width > 2040 || found.Height > 2040 || found.Width == 0 || found.Height == 0)
                        {
                            return false;
                        }
                        found.ScanOffset = end;
                        int scanEnd = size;
                        // Only an end-of-image marker at the very end is removed. Anything else
                        // after the scan stays part of it.
                        if (size >= 2 && bytes[size - 2] == 0xFF && bytes[size - 1] == 0xD9)
                        {
                            scanEnd = size - 2;
                        }
                        found.ScanSize = scanEnd - end;
                        for (int i = 0; i < componentTables.Length; i++)
                        {
                            // When chroma uses the same table as luma, only one table is sent: ids
                            // 0 and 0 give one table, and ids 0 and 1 give two.
                            if (i > 0 && componentTables[i] == componentTables[0])
                            {
                                break;
                            }
                            // A table id above 3, or one no DQT defined, fails the parse.
                            var table = componentTables[i] < 4 ? tables[componentTables[i]] : null;
                            if (table == null)
                            {
                                return false;
                            }
                            if (tablePrecision[componentTables[i]] != 0)
                            {
                                // Bit 0 stands for the luma table and bit 1 for the chroma table,
                                // set when that table is 16-bit.
                                found.Precision |= (byte)(1 << i);
                            }
                            found.Tables.Add(table.Value);
                            found.QuantizationSize += table.Value.Length;
                        }
                        frame = found;
                        // frame is assigned even when ScanSize is 0, but the false result tells
                        // the caller not to use it.
                        return found.ScanSize > 0;
                }
                pos = end;
            }
            return false;
        }
    }
}
