// Written from its caller in 054 (the video content builder plays a file's tile recording in it).
using Lantedor.Synergis.Tiles.Contents;

namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    /// <summary>The group a recorded incident's sequential playback is shown in: the playback it is given is its content.</summary>
    public class IncidentContent : TileContentGroup
    {
    }
}
