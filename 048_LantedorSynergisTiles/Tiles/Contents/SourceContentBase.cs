// Written from its caller in 054: the analog monitor's content derives from it (a group whose one entity is a
// source of video, and whose contents it clears and rebuilds as the source changes).
namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>The group of contents of a video source shown in a tile.</summary>
    public class SourceContentBase : EntityContentGroup
    {
        protected SourceContentBase()
        {
        }
    }
}
