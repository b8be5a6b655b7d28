// Written from its caller (Camera): a set of animation tracks launched and stopped together.

namespace Lantedor.Platform.Maps.MapEngine
{
    public class Animation : System.Collections.Generic.List<AnimationTrack>
    {
    }
}
