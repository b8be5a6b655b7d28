// Written from its callers in 051: which frames of an archive file a search looks at.
namespace Lantedor.Video.IO
{
    public enum G64FrameType
    {
        Any = 0,
        KeyFrame,
        All,
    }
}
