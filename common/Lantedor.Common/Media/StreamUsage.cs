namespace Lantedor.Media
{
    /// <summary>
    /// What a camera stream is used for. The first five have the numbers of the gateway's requested
    /// stream usages, which are converted by value.
    /// </summary>
    public enum StreamUsage : byte
    {
        Live = 0,
        Archiving = 1,
        Remote = 2,
        LowRes = 3,
        HighRes = 4,
        ArchiveViewing = 5,
        Export = 6,
    }
}
