// Written from its callers in 051 (media import): the encoding of an archive file's frames.
namespace Lantedor.Video.IO
{
    public enum VideoCompressionType
    {
        Unknow = 0,
        MotionJpeg,
        Mjepg = MotionJpeg,
        Mpeg4,
        H264,
        G711,
        AAC,
        L16,
        AdpcmMs,
        Metadata,
    }
}
