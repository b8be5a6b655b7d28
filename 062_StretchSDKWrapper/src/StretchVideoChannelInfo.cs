using Lantedor.Memory;

namespace StretchSDKWrapper
{
    /// <summary>One encoder stream of a board channel: the stream key the SDK hands back with its frames.</summary>
    internal class StretchVideoChannelInfo : StretchChannelInfo
    {
        public int m_nStreamNumber;

        public uint StreamKey { get { return (uint)((m_nBoardId << 16) | (m_nChannelNumber << 8) | m_nStreamNumber); } }

        public override unsafe StretchContext* GetStreamKey(StretchContext* UB)
        {
            UB->StreamKey = StreamKey;
            return UB;
        }
    }

    /// <summary>Takes the frames a stream channel copies out of the SDK's buffers.</summary>
    public interface IFrameReceiver
    {
        void ReceiveFrame(IBuffer frame, uint streamKey);
    }
}
