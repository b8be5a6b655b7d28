/*
 * Read-only view of one received frame: timestamp, sequence number and payload bytes.
 */
using System;

namespace GarvoNo
{
    public interface IVideoFrame
    {

        DateTime Timestamp { get; }
        int SequenceNumber { get; }
        int DataSize { get; }
        byte[] Data { get; }

    }
}
