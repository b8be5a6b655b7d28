/*
 * Rebuilds video frames from a TCP byte stream in which each frame has a 32-byte header. The
 * header starts with a 4-byte prefix, has a 4-byte type marker at offset 4 and a big-endian
 * payload size at offset 8. Received bytes build up in one buffer. While no frame size is known,
 * the parser finds the prefix, drops the bytes before it and reads the header. Once enough payload
 * bytes are held, it raises OnDataReceived with that many bytes. Only messages whose type marker
 * matches JPEG2000Id are dispatched; other headers are skipped.
 */
using System;
using UnitDriverBase.DataReceivers;
using UnitDriverBase;
using UnitDriverCommon;
using System.Net;

namespace NordaDex
{
    public class NormetorJpeg2000StreamParser : IDataReceiver
    {
        // m_isRunning-start and stop streaming.
        private bool m_isRunning;

        // dynamic buffer into which data received on the TCP port is accumulated.
        private DynamicBuffer m_currentDataBuffer;

        // current video frame size.
        private Int32 m_currentFrameSize;
        
        // size of the video message header (JPEG or Jpeg2000).
        private const int HeaderSize = 32;

        // size of the prefix in the Normetor message header (3r1( ), JPEG or Jpeg2000.
        private const int HeaderPrefixSize = 4;

        // the offset to the size in the payload.
        private const int PayloadSizeIndex = 8;

        // the header prefix for an Normetor camera jpeg2000 message.
        private readonly byte[] HeaderPrefix;
        
        // Normetor message Id for JPEG2000 video.
        private readonly byte[] JPEG2000Id;

        // notify callback that a message is available.
        public event DataReceived OnDataReceived;

        /// <summary> 
        /// send a notification (used by the Message available event).
        /// using a separate method to invoke the event is necessary
        /// because .net prevents invoking events from an inherited class.
        /// </summary>
        /// <param name="buffer">
        /// buffer containing parsed message.
        /// </param>
        /// <param name="size">
        /// size of message in buffer.
        /// </param>
        protected void InvokeDataReceived(byte[] buffer, int size)
        {
            if (OnDataReceived != null)
            {
                OnDataReceived(buffer, size);
            }
        }

        /// <summary>
        /// initialize parser object.
        /// </summary>
        public NormetorJpeg2000StreamParser()
        {
            m_isRunning = false;
            m_currentFrameSize = 0;
            m_currentDataBuffer = new DynamicBuffer(4096);
            HeaderPrefix = new byte[] { 0x33, 0x72, 0x31, 0x28 }; // '3','r','1','('
            JPEG2000Id = new byte[] { 0,0,0,1};
        }

        /// <summary>
        /// receive a messagee block over a network. only valid messages are accepted.
        /// </summary>
        /// <param name="receivedData"> 
        /// pointer to received message data.
        /// </param>
        public void ReceiveStreamData(byte[] receivedData)
        {

            // data streaming is expected.
            if (!m_isRunning)
            {
                // While stopped, incoming data is thrown away rather than buffered, so a stream
                // that starts mid-frame is resynchronised by the header search.
                return;
            }

            // only parse one frame at a time
            lock (m_currentDataBuffer)
            {
                // if there is new data, add it to the buffer for processing.
                if (receivedData != null)
                {
                    // New data is appended to the end of the buffer, so a frame split over several
                    // TCP reads is joined before it is parsed.
                    m_currentDataBuffer.Add(receivedData);
                }

                // still waiting for frame to be assembled.
                if (m_currentFrameSize == 0)
                {

                    // look for the header prefix.
                    Int32 headerStartOffset;
                    // A zero frame size means no header has been accepted yet. When no prefix is
                    // found, all but the last 3 bytes are dropped, so a prefix cut across two
                    // reads can still match. For example, 100 bytes with no prefix leave 3 bytes.
                    bool foundHeader = FindHeader(m_currentDataBuffer.UnderlyingBuffer,
                        m_currentDataBuffer.Count, out headerStartOffset);

                    // found the prefix
                    if (foundHeader)
                    {

                        // drop the bytes before the prefix
                        m_currentDataBuffer.DropFirstBytes(headerStartOffset);

                        // parse the header.
                        bool isJPEG2000;
                        int payLoadOffset;
                        // Fails while fewer than 32 header bytes are held. In that case the buffer
                        // is kept and the next read retries. A parsed payload size of zero leaves
                        // m_currentFrameSize at zero, so such a frame is never dispatched.
                        bool successfulParse = TryParseHeader(m_currentDataBuffer.UnderlyingBuffer, m_currentDataBuffer.Count, out isJPEG2000, out payLoadOffset, out m_currentFrameSize);
                        if (successfulParse)
                        {
                            if (!isJPEG2000)
                            {
                                // For a message that is not JPEG 2000, only the 4-byte prefix is
                                // dropped and searching resumes. Its payload stays in the buffer
                                // and is skipped by the next search unless it happens to contain
                                // the prefix.
                                m_currentDataBuffer.DropFirstBytes(HeaderPrefixSize);
                                m_currentFrameSize = 0;
                            }
                            else
                            {
                                
                                // drop the header.
                                m_currentDataBuffer.DropFirstBytes(payLoadOffset);
                            }
                        }
                        else
                        {
                            // can't find header, so drop and skip to next one.
                            if (m_currentDataBuffer.Count >= HeaderSize)
                            {
                                // Only a full header that still failed to parse (for example, a
                                // negative size) is skipped by dropping its prefix. A short header
                                // is left in place to wait for more bytes.
                                m_currentDataBuffer.DropFirstBytes(HeaderPrefixSize);
                                m_currentFrameSize = 0;
                            }
                        }
                    }
                    else
                    {
                        // can't find header, so drop, but leave the last 3 bytes in the 
                        // case that the header was partially received.
                        m_currentDataBuffer.DropFirstBytes(m_currentDataBuffer.Count - (HeaderPrefixSize - 1));
                    }
                }

                // frame has been assembled, so dispatch.
                if ((m_currentFrameSize > 0) && (m_currentDataBuffer.Count >= m_currentFrameSize))
                {

                    // The receiver gets the buffer with the frame's payload at its start and is
                    // called while the lock is held. The bytes are dropped only after it returns.
                    InvokeDataReceived(m_currentDataBuffer.UnderlyingBuffer, m_currentFrameSize);
                    m_currentDataBuffer.DropFirstBytes(m_currentFrameSize);
                    m_currentFrameSize = 0;
                    
                    // check for any more frames left over from this message.
                    if (m_currentDataBuffer.Count > 0)
                    {
                        // A null argument reruns parsing on leftover bytes without appending
                        // anything. The lock is re-entrant on the same thread, so the recursion
                        // works, and each complete frame left in the buffer adds one level of
                        // recursion.
                        ReceiveStreamData(null);
                    }
                }
            }
        }

        /// <summary>
        /// Find the prefix beginning Jpeg2000 the message header.
        /// </summary>
        /// <param name="receivedData">
        /// array of bytes received.
        /// </param>
        /// <param name="bufferSize">
        /// size of buffer passed in.
        /// </param>
        /// <param name="headerStartOffset">
        /// return the offset where the header begins.
        /// </param>
        /// <returns>
        /// true if it found the header prefix.
        /// </returns>
        private bool FindHeader(byte[] receivedData, int bufferSize, out int headerStartOffset)
        {
            // Set to -1 so that callers that only check the offset see an invalid value when
            // nothing is found.
            headerStartOffset = -1;

            // not even the header size
            if (bufferSize < HeaderPrefixSize)
            {
                return false;
            }

            // look through the entire buffer.
            for (int byteCounter = 0; byteCounter < (bufferSize - (HeaderPrefixSize - 1)); byteCounter++)
            {
                // try and find the prefix
                if (CompareByteArray(receivedData, byteCounter, bufferSize, HeaderPrefix, 0, HeaderPrefix.Length, HeaderPrefix.Length))
                {
                    // Returns the first match, so the caller keeps the earliest header and drops
                    // only the bytes before it.
                    headerStartOffset = byteCounter;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Parse the JPEG or Jpeg2000 message header. returns whether successful, and if so, whether it is Jpeg2000,
        /// the payload size and the offset of the beginning of the video message.
        /// </summary>
        /// <param name="receivedData">
        /// the array of bytes which contains the message.
        /// </param>
        /// <param name="bufferSize">
        /// number of valid bytes in the array.
        /// </param>
        /// <param name="isJPEG2000">
        /// whether the message holds Jpeg2000 video.
        /// </param>
        /// <param name="payloadOffset">
        /// start of the video data within the bytes array.
        /// </param>
        /// <param name="payloadSize">
        /// size of the video data.
        /// </param>
        /// <returns>
        /// returns true if successfully parsed header.
        /// </returns>
        private bool TryParseHeader(byte[] receivedData, int bufferSize, out bool isJPEG2000, out int payloadOffset, out int payloadSize)
        {
            isJPEG2000 = false;
            // The payload always starts right after the fixed 32-byte header, whatever the message
            // type.
            payloadOffset = HeaderSize;
            payloadSize = 0;

            // Requiring the whole header means reads at offsets 4 and 8 stay in bounds.
            if (bufferSize < HeaderSize)
            {
                return false;
            }

            try
            {
                // The type marker sits right after the 4-byte prefix. Any other value marks a
                // message that the caller skips.
                isJPEG2000 = CompareByteArray(receivedData, 4, bufferSize, JPEG2000Id, 0, JPEG2000Id.Length, JPEG2000Id.Length);
                payloadSize = BitConverter.ToInt32(receivedData, PayloadSizeIndex);
                // The size is stored big-endian. For example, bytes 00 00 10 00 at offset 8 give
                // 4096 on a little-endian host.
                payloadSize = IPAddress.NetworkToHostOrder(payloadSize);
            }
            catch
            {
                payloadSize = 0;
                return false;
            }

            // A negative size from a damaged header is rejected, so the caller never waits for an
            // impossible frame.
            if (payloadSize < 0)
            {
                payloadSize = 0;
                return false;
            }

            return true; 

        }

        /// <summary>
        /// compare whether two byte arrays are equal.
        /// </summary>
        /// <param name="b1">
        /// first byte array.
        /// </param>
        /// <param name="b1Offset">
        /// offset to begin comparison.
        /// </param>
        /// <param name="b1Count">
        /// size of array b1.
        /// </param>
        /// <param name="b2">
        /// second byte array.
        /// </param>
        /// <param name="b2Offset">
        /// byte offset to compare.
        /// </param>
        /// <param name="b2Count">
        /// size of array b2.
        /// </param>
        /// <param name="countToCompare">
        /// how many bytes to compare.
        /// </param>
        /// <returns>
        /// if arrays equal up to countToCompare, then return true.
        /// </returns>
        private bool CompareByteArray(byte[] b1, int b1Offset, int b1Count, byte[] b2, int b2Offset, int b2Count, int countToCompare)
        {
            // cannot do a comparison.
            if (b1 == null || b2 == null || b1Count < (b1Offset + countToCompare) || b2Count < (b2Offset + countToCompare))
            {
                // Checking both ranges first means the loop below never indexes past either
                // array's given count.
                return false;
            }

            // compare one by one until difference or count done.
            int byteIndex;
            // The loop stops at the first mismatch. Equality holds only if the index reached
            // countToCompare, so a count of zero always returns true.
            for (byteIndex = 0; byteIndex < countToCompare; byteIndex++)
            {
                if (b1[byteIndex + b1Offset] != b2[byteIndex + b2Offset])
                {
                    break;
                }
            }
            return byteIndex == countToCompare;
        }

        /// <summary>
        /// Is this message receiver currently receiving.
        /// </summary>
        /// <returns>
        /// whether receiving is on.
        /// </returns>
        public bool IsReceiving()
        {
            // Reads the flag without the buffer lock, so it may change between this call and the
            // next received block.
            return m_isRunning;
        }

        /// <summary>
        /// Turn on message reception.
        /// </summary>
        /// <returns>
        /// whether reception is enabled.
        /// </returns>
        public bool StartReceiving()
        {
            // Turning reception on does not clear the buffer or the frame size, so bytes or a
            // partial frame kept from before a stop are used again.
            m_isRunning = true;
            return true;
        }

        /// <summary>
        /// Turn off reception.
        /// </summary>
        /// <returns>
        /// whether successful.
        /// </returns>
        public bool StopReceiving()
        {
            // Only new data is ignored after this; bytes already buffered stay until reception
            // resumes.
            m_isRunning = false;
            return true;
        }

        /// <summary>
        /// Since there is no configuration on the receiver, (compressed or not) this is a no-op.
        /// </summary>
        /// <param name="paramValuePairContainer">
        /// Container of parameter to value pairs.
        /// </param>
        /// <returns>
        /// Whether the configurator was able to configure itself.
        /// </returns>
        public bool SetConfig(ParamValuePairContainer paramValuePairContainer)
        {
            // no-op
            return true;
        }
    }
}
