// Written from its callers in 054 and 044 (the one stream usage of the platform: 044's media gateway converts its
// requested usages by value, so the first five have the numbers of 044's RequestedStreamUsage).

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum StreamUsage
    {
        Live = 0,
        Archiving = 1,
        Remote = 2,
        LowResolution = 3,
        HighResolution = 4,
        ArchiveViewing = 5,
        Export = 6,
        AutomaticResolution,
        Client,
        Control,
        DefaultPlayback,
        Forwarding,
        HighQualityFullSpeed,
        None,
        Playback,
        Recording,
    }
}
