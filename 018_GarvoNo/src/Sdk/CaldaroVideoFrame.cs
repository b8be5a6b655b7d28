/*
 * Builds a self-contained video frame from a buffer that starts with a frame header. The header
 * supplies the sequence number, size and timestamp. The payload after the 24-byte header is copied
 * into its own Data array.
 */
using System;

namespace GarvoNo.Sdk
{
    internal sealed class CaldaroVideoFrame : IVideoFrame
    {
        private readonly CaldaroFrameInfo m_frameInfo;

        public byte[] Data { get; private set; }

        public int DataSize
        {
            get { return m_frameInfo.DataSize; }
        }

        public int SequenceNumber
        {
            get { return m_frameInfo.SequenceNumber; }
        }

        public DateTime Timestamp { get; private set; }

        public CaldaroVideoFrame(byte[] buffer)
        {
            m_frameInfo = CaldaroFrameInfo.GetFrameInfo(buffer);
            Timestamp = Converter.LongToDateTime(m_frameInfo.Timestamp);
            // The payload must fit after the header: for example, a 124-byte buffer allows a
            // DataSize of at most 100.
            if (DataSize > buffer.Length - CaldaroFrameInfo.HeaderSize)
            {
                throw new ArgumentException("Frame data size exceeds the buffer length.", "buffer");
            }

            Data = new byte[DataSize];
            Buffer.BlockCopy(buffer, CaldaroFrameInfo.HeaderSize, Data, 0, Data.Length);
        }

        public override string ToString()
        {
            return m_frameInfo.ToString();
        }
    }
}
