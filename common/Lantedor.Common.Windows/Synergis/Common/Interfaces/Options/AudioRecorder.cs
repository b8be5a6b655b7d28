// Written from its callers in 054 (the video viewer and the analog monitor controller): sends this workstation's
// microphone to a camera's audio output. Capturing and encoding the microphone is the media engine's, which is not
// here: Initialize reports that talking is not supported, and nothing is recorded.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Common.Interfaces.Options
{
    public class AudioRecorder : IDisposable
    {
        /// <summary>True between StartRecording and StopRecording.</summary>
        public bool IsRecording { get; private set; }

        /// <summary>Prepares sending to the camera's audio output; false when it cannot be sent (always, here).</summary>
        public bool Initialize(Guid camera, string audioOutUrl, string cameraName, IDatastoreProxy proxy)
        {
            return false;
        }

        public void StartRecording()
        {
            IsRecording = true;
        }

        public void StopRecording()
        {
            IsRecording = false;
        }

        public void Dispose()
        {
            StopRecording();
        }
    }
}
