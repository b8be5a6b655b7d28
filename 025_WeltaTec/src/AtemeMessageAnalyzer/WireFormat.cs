/*
 * Converts big-endian integers and fixed-size text fields to and from byte arrays; the wrapper
 * classes call these with the fixed offsets of their structures.
 */
using System;

namespace AtemeMessageAnalyzer
{
    /// <summary>
    /// Reads and writes the big-endian fields of the unit's binary frames.
    /// </summary>
    internal static class WireFormat
    {
        public static int ReadInt32(byte[] data, int offset)
        {
            // Byte order is most significant first, so bytes 00 00 01 02 give 258; a first byte of
            // 0x80 or more gives a negative value.
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        public static void WriteInt32(byte[] data, int offset, int value)
        {
            // Each cast keeps only the low eight bits of its shift.
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        public static ushort ReadUInt16(byte[] data, int offset)
        {
            return (ushort)((data[offset] << 8) | data[offset + 1]);
        }

        public static void WriteUInt16(byte[] data, int offset, int value)
        {
            // Only the low 16 bits of value are written.
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        /// <summary>
        /// A fixed-size text field: the bytes copied, cut at the field size, the rest zero.
        /// </summary>
        public static void WriteField(byte[] data, int offset, int size, byte[] value)
        {
            // Clearing first leaves zero padding after a shorter value.
            Array.Clear(data, offset, size);
            // A null value leaves the field all zeros.
            if (value != null)
            {
                Array.Copy(value, 0, data, offset, Math.Min(size, value.Length));
            }
        }

        public static byte[] ReadField(byte[] data, int offset, int size)
        {
            // Exactly size bytes are copied, padding zeros included; Array.Copy throws if the
            // field runs past the end of data.
            var value = new byte[size];
            Array.Copy(data, offset, value, 0, size);
            return value;
        }
    }
}
