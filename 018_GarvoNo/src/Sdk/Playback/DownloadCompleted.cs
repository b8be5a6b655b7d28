/*
 * Event arguments reporting whether one download succeeded, carrying the downloaded file together
 * with its sequence and download ids, all set once in the constructor.
 */
using System;

namespace GarvoNo.Sdk.Playback {
    internal sealed class DownloadCompleted : EventArgs {
        public DownloadedFile File { get; private set; }
        public int SequenceId { get; private set; }
        public int DownloadId { get; private set; }
        public bool Succeeded { get; private set; }

        public DownloadCompleted(DownloadedFile file, int sequenceId, int downloadId, bool succeeded) {
            File = file;
            SequenceId = sequenceId;
            DownloadId = downloadId;
            Succeeded = succeeded;
        }
    }
}
