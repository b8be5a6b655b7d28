/*
 * Sends encoded video to one SignalR client by invoking dynamic methods on the caller object: JPEG
 * frames go through receiveJpeg, and MP4 fragments go through receiveSegment together with their
 * segment metadata. Every call is tagged with the stream id given at construction. After each
 * send, the bytes sent are added to a bitrate computation started in the constructor. GetStatus
 * then computes and reports that bandwidth as a tab-indented line.
 */
using System;
using System.Threading.Tasks;
using Lantedor.Media.Activities;
using Lantedor.Net.Streaming;
using Lantedor.Serialization.Memory;
using Lantedor.Video.IO.MP4;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Gateway.Controllers.Hubs
{
    // ReSharper disable once InconsistentNaming
    internal class SignalRClientChannel : ClientChannel
    {
        /// <summary>
        /// GetStatus calls Compute before reading BitRate, so the reported value reflects the bytes
        /// added since the last computation.
        /// </summary>
        private readonly BitRateComputation m_bitRateComputation;

        protected readonly Guid StreamId;
        /// <summary>
        /// Method names invoked on this dynamic object are resolved at runtime, so they must match
        /// the client-side handler names.
        /// </summary>
        protected readonly dynamic Caller;

        public SignalRClientChannel( Guid streamId, dynamic caller )
        {
            Guard.ArgumentNotNull(caller, nameof(caller));
            StreamId = streamId;
            Caller = caller;
            m_bitRateComputation = new BitRateComputation();
            m_bitRateComputation.Start();
        }

        public override string GetStatus(int tabCount)
        {
            m_bitRateComputation.Compute();
            // For example, tabCount 2 gives two leading tabs before "Bandwidth:", and bytes per
            // second is truncated to a long before formatting.
            return $"{new string('\t', tabCount)}Bandwidth: {FileSize.FromBytes((long)m_bitRateComputation.BitRate.BytesPerSecond)}/s";
        }


        protected override async Task WriteJpegAsync(WrappedEncodedFrame wrapped)
        {

            var encodedFrame = wrapped.EncodedFrame;
            byte[] encodedBuffer = encodedFrame.Buffer.Data;
            // Copies only when the payload is a slice of a larger array, so the client receives
            // exactly DataSize bytes; offset 16 and size 100 in a 200-byte array yields a new
            // 100-byte array.
            if (encodedFrame.Buffer.DataOffset > 0 || encodedFrame.Buffer.DataSize < encodedFrame.Buffer.Data.Length)
            {
                encodedBuffer = new byte[encodedFrame.Buffer.DataSize];
                Buffer.BlockCopy(encodedFrame.Buffer.Data, encodedFrame.Buffer.DataOffset, encodedBuffer, 0, encodedFrame.Buffer.DataSize);
            }
            await Caller.receiveJpeg(StreamId, encodedBuffer, encodedFrame.Timestamp, wrapped.Generation.Serialize());
            // Bytes are counted only after the send completes, so a send that throws adds nothing.
            m_bitRateComputation.AddBytes((uint)encodedFrame.Buffer.DataSize);
        }
        protected override async Task WriteH264Async(Mp4Fragment segment, bool isInit, Generation generation)
        {
            // The cast requires the fragment's stream to be a PooledMemoryStream; any other stream
            // type throws InvalidCastException.
            var encodedBuffer = ((PooledMemoryStream)segment.Stream).InefficientToArray(false);
            var segmentInfo = new SignalREvent.SegmentInfo
                              {
                                  IsInit = isInit,
                                  TotalSeconds = segment.Duration.TotalSeconds,
                                  FrameTime = segment.FrameTime,
                                  SequenceId = segment.SequenceId,
                                  BaseDecodeTime = segment.BaseDecodeTime,
                                  MediaTime = segment.MediaTime,
                                  IsFrameHidden = segment.IsFrameHidden,
                                  IsKeyFrame = segment.IsKeyFrame,
                                  Id = segment.Id,
                                  Generation = generation.Serialize()
                              };

            await Caller.receiveSegment(StreamId, encodedBuffer, segmentInfo);
            m_bitRateComputation.AddBytes((uint)encodedBuffer.Length);
        }
    }
}
