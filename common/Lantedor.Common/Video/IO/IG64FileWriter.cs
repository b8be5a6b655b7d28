// Moved from the media engine stand-in (stubs/MediaEngine); see G64FileWriter.
using System;

namespace Lantedor.Video.IO
{
    public interface IG64FileWriter : IDisposable
    {
        /// <summary>Writes the frame; answers the bytes written.</summary>
        uint AddFrame(G64FrameInfo frame);
        void Close();
    }
}
