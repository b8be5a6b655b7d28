/*
 * Callbacks that return batches of search sequences with an end-of-list flag, and a recording
 * stream URI with a success flag.
 */
namespace ONVIFProfileG.Playback
{
    public interface IProfileGCallbacks
    {
        void SendBackSequences(SearchSession searchSession, bool fEndOfList, params RecordingSequence[] sequences);

        void SendBackRecordingStreamUri(System.Guid entityGuid, string recordingStreamUri, string recordingStreamTrack, string customPlayRequest, bool fIsOk);

    }
}
