// Written from its callers in 054.

namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    /// <summary>
    /// Members have no explicit values, so each takes its list position: Archive is 0 and Selective
    /// is 8.
    /// </summary>
    public enum VideoMode
    {
        Archive,
        Legacy,
        Live,
        LiveWithTailing,
        None,
        Playback,
        PlaybackWithTailing,
        Replay,
        Selective,
    }
}
