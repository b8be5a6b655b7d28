// Written from its callers in 054 (VideoExportSequence implements it; the time range selector edits it).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Contents
{
    /// <summary>A camera's video between two times, from one archive source.</summary>
    public interface IVideoContentSequence
    {
        DateTime BeginTime { get; set; }
        DateTime EndTime { get; set; }
        Guid CameraGuid { get; }
        Guid ArchiveSourceGuid { get; }
    }
}
