/*
 * Reads the fixed 24-byte header that opens each frame in a Caldaro stream. The header holds an
 * 8-byte timestamp at offset 0, a 4-byte sequence number at 8 and a 4-byte payload size at 12,
 * decoded by BitConverter in the machine's byte order. Instances are created only through
 * GetFrameInfo.
 */
using System;

namespace GarvoNo.Sdk
{
    internal class CaldaroFrameInfo
    {
        private const int DataSizeIndex = 0xC;
        private const int SequenceNumberIndex = 0x8;
        private const int TimestampIndex = 0;
        public static int HeaderSize { get { return 0x18; } }

        public int DataSize { get; private set; }

        /// <summary>
        /// Bytes from one header to the next: for example, DataSize 1000 gives 1024.
        /// </summary>
        public int FullFrameSize { get { return HeaderSize + DataSize; } }

        public int SequenceNumber { get; private set; }

        public long Timestamp { get; private set; }

        private CaldaroFrameInfo()
        {
        }

        public static CaldaroFrameInfo GetFrameInfo(byte[] buffer)
        {
            return GetFrameInfo(buffer, 0);
        }

        public static CaldaroFrameInfo GetFrameInfo(byte[] buffer, int offset)
        {
            // At least 16 bytes must be readable from offset, or BitConverter throws; bytes 16 to
            // 23 of the header are never read.
            var frameInfo = new CaldaroFrameInfo
            {
                Timestamp = BitConverter.ToInt64(buffer, offset + 0x00),
                SequenceNumber = BitConverter.ToInt32(buffer, offset + 0x08),
                DataSize = BitConverter.ToInt32(buffer, offset + 0x0C)
            };

            // Capping the size at int.MaxValue - 24 keeps FullFrameSize from overflowing, and
            // negative sizes are rejected as well.
            if (frameInfo.DataSize < 0 || frameInfo.DataSize > int.MaxValue - HeaderSize)
            {
                throw new ArgumentException("Invalid frame data size in header.", "buffer");
            }

            return frameInfo;
        }

        public override string ToString()
        {
            return string.Format("Frame #{0} - {1} - {2} bytes", SequenceNumber, Converter.LongToDateTime(Timestamp).ToString("G"), DataSize);
        }
    }
}
