// The event kinds the transfer status persistence reads (missing from the first commit; written from it): the kinds of the Event
// table's rows it reads. A recording start or stop is the archive's recording state event.
namespace Lantedor.Archiver.ArchiveTransfer.Persistence
{
    public enum EventType
    {
        Invalid = 0,
        StartStopRecording = 1,
        StopNoMoreSpace,
    }
}
