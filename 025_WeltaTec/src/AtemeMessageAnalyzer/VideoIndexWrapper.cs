namespace AtemeMessageAnalyzer
{
    /// <summary>
    /// The payload of GetStreamingConfiguration: the one-based stream (video) index, int32.
    /// </summary>
    public class VideoIndexWrapper
    {
        public const int StructureSize = 4;

        public VideoIndexWrapper(int videoIndex)
        {
            VideoIndex = videoIndex;
        }

        public int VideoIndex { get; private set; }

        public byte[] GetData()
        {
            var data = new byte[StructureSize];
            WireFormat.WriteInt32(data, 0, VideoIndex);
            return data;
        }
    }
}
