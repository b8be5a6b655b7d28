// Written from its callers in 054: a camera's range of video chosen from a tile (export, temporary permission; VideoExportSequence implements it).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Contents
{
    public interface IVideoContentSequence
    {
        Guid CameraGuid { get; set; }

        DateTime BeginTime { get; set; }

        DateTime EndTime { get; set; }

        Guid ArchiveSourceGuid { get; set; }
    }
}
