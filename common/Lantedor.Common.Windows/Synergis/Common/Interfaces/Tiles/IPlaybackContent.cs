// Written from its callers in 054: a content that plays recorded video back (a camera's or a file's).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IPlaybackContent
    {
        DateTime BeginTime { get; set; }

        DateTime EndTime { get; set; }

        DateTime CurrentTime { get; set; }

        event EventHandler CurrentTimeChanged;

        void Seek(DateTime dt);
    }
}
