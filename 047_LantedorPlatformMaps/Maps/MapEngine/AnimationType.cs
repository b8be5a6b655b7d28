// Written from its caller (Camera): how a track animates.

namespace Lantedor.Platform.Maps.MapEngine
{
    public enum AnimationType
    {
    }
}
