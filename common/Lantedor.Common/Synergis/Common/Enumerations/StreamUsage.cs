// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum StreamUsage
    {
        Archiving,
        AutomaticResolution,
        Client,
        Control,
        DefaultPlayback,
        Export,
        Forwarding,
        HighQualityFullSpeed,
        HighResolution,
        Live,
        LowResolution,
        None,
        Playback,
        Recording,
    }
}
