// The values of a recording state event (missing from the first commit; written from the
// transfer status persistence): 1 when the recording started, 0 when it stopped.
namespace Lantedor.Archiver.ArchiveTransfer.Persistence
{
    public enum StartStop
    {
        Stop = 0,
        Start = 1,
    }
}
