// Who asks a camera to record or stop: the archiver's requests (051's IArchiver) and the client's recording
// requests through the Directory camera (054's tile content), written from those callers.
namespace Lantedor.Archiver.Entities.Entities
{
    /// <summary>Who asks a camera to record or stop.</summary>
    public enum RecordingInitiator
    {
        None,
        Manual,
        Schedule,
        Alarm,
        Motion,
        Action,
        // Named by 054: a user's request from the client's tile.
        UIManual,
    }
}
