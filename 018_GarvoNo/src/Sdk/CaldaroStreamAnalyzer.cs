using System;

namespace GarvoNo.Sdk
{
    /// <summary>
    /// Tracks the first and last timestamped frame across successive receive buffers, carrying a
    /// header split between buffers over to the next call.
    /// </summary>
    internal sealed class CaldaroStreamAnalyzer
    {
        private CaldaroFrameInfo m_firstFrame;
        private int m_headerIndex;
        private CaldaroFrameInfo m_lastFrame;
        private byte[] m_tempHeader;

        /// <summary>
        /// Gets the end frame time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public DateTime EndTime
        {
            get
            {
                if (m_lastFrame == null)
                {
                    return DateTime.MinValue;
                }

                return Converter.LongToDateTime(m_lastFrame.Timestamp);
            }
        }

        /// <summary>
        /// Gets the start frame time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime StartTime
        {
            get
            {
                if (m_firstFrame == null)
                {
                    return DateTime.MinValue;
                }

                return Converter.LongToDateTime(m_firstFrame.Timestamp);
            }
        }

        /// <summary>
        /// Analyzes the specified buffer that contains frames from the Caldaro stream.
        /// </summary>
        /// <param name="buffer">The buffer that contains frames.</param>
        /// <param name="size">The number of bytes to read in the buffer.</param>
        public void Analyze(byte[] buffer, int size)
        {
            // The returned index is where the next header starts in the following buffer, so calls
            // must come in stream order.
            m_headerIndex = ParseData(buffer, size, m_headerIndex);
        }

        public void Start()
        {
            // Start clears the time range; Stop only resets the position and keeps the range
            // readable.
            m_headerIndex = 0;
            m_tempHeader = null;
            m_firstFrame = null;
            m_lastFrame = null;
        }

        public void Stop()
        {
            m_headerIndex = 0;
            m_tempHeader = null;
        }

        /// <summary>
        /// Parses frame's data from the buffer.
        /// </summary>
        /// <param name="buffer">The received data.</param>
        /// <param name="bytesRead">The number of bytes received.</param>
        /// <param name="index">The index of the first frame's data.</param>
        /// <remarks>
        /// If frames were not aligned, we must read remaining data
        /// in the buffer to get the data size including the rest of the data.
        /// </remarks>
        private int ParseData(byte[] buffer, int bytesRead, int index)
        {
            // Tempory header can only be created on first call when received data is less than CaldaroFrameInfo.HeaderSize.
            // If a temporary header exists, it means there are remaining bytes in the buffer.
            if (m_tempHeader != null)
            {
                // Gets remaining bytes in buffer
                int nbOfRemainngBytes = index;

                // Gets the starting index to copy remaining bytes in buffer in tempHeader
                int tempHeaderStartIndex = CaldaroFrameInfo.HeaderSize - nbOfRemainngBytes;

                // Copy remaining bytes in buffer to tempHeader
                Array.Copy(buffer, 0, m_tempHeader, tempHeaderStartIndex, nbOfRemainngBytes);

                // Gets remaining data size except already calculated tempHeader
                CaldaroFrameInfo frame = CaldaroFrameInfo.GetFrameInfo(m_tempHeader);

                // Calculate newly detected header (remaining data in buffer)
                ReadFrameInfoFromBuffer(frame);

                // skip remaining data
                // tempHeader already verified
                // frameheader already verified
                index = index + frame.DataSize;

                // A split header has been rebuilt and consumed, so the next buffer starts normal
                // parsing again.
                m_tempHeader = null;
            }

            // The next header lies in a later buffer; carry its offset over.
            if (index >= bytesRead)
            {
                return index - bytesRead;
            }

            // Verify if detected header is not split by buffer.
            if ((index + CaldaroFrameInfo.HeaderSize) > bytesRead)
            {
                // Get the bytes left in the buffer
                // we already verified (index < bytesRead) before calling this method
                int remainingBytes = bytesRead - index;

                // this situation can only occur if frames are aligned
                if (remainingBytes == 0)
                {
                    // A frame ended exactly at the buffer end, so the next buffer starts with a
                    // header at index 0.
                    return 0;
                }

                // Calculate the buffer index when the next header is incomplete
                int nextHeaderBufferIndex = CaldaroFrameInfo.HeaderSize - remainingBytes;

                // Create a temporary array which is used to add missing info in order to get the whole header
                m_tempHeader = new byte[CaldaroFrameInfo.HeaderSize];

                // Copy remaining bytes in buffer to tempHeader
                Array.Copy(buffer, index, m_tempHeader, 0, remainingBytes);

                // The returned value is how many header bytes are still missing; for example, 10
                // bytes left gives 14, which the next call reads from its start.
                return nextHeaderBufferIndex;
            }

            CaldaroFrameInfo detectedFrame = CaldaroFrameInfo.GetFrameInfo(buffer, index);
            ReadFrameInfoFromBuffer(detectedFrame);

            // Move to next header
            int nextHeaderBuffIdx = index + detectedFrame.FullFrameSize;

            // Recurses once per frame in the buffer, so a buffer with very many small frames
            // deepens the call stack.
            if (nextHeaderBuffIdx < bytesRead)
            {
                return ParseData(buffer, bytesRead, nextHeaderBuffIdx);
            }

            // A frame running past the buffer end gives its offset into the next buffer; for
            // example, with 1000 bytes read and the next header at 1300, it returns 300; an offset
            // still past the next buffer is carried on by the next call.
            nextHeaderBuffIdx -= bytesRead;

            return nextHeaderBuffIdx;
        }

        /// <summary>
        /// Read Timestamp, Sequence number and PayloadSize from a Caldaro stream.
        /// </summary>
        /// <param name="frame">The frame information.</param>
        private void ReadFrameInfoFromBuffer(CaldaroFrameInfo frame)
        {
            // Frames with a zero timestamp never set the start or end time.
            if (frame.Timestamp == 0)
            {
                return;
            }

            if (m_firstFrame == null)
            {
                m_firstFrame = frame;
            }

            m_lastFrame = frame;
        }
    }
}
