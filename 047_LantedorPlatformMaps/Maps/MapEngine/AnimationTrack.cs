// Written from its caller (Camera): one animated property of an element.

namespace Lantedor.Platform.Maps.MapEngine
{
    public class AnimationTrack
    {
    }
}
