// Written from its callers in 054 (a backed-up file of an ArchiveInfo).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class ArchiveFileInfo
    {
        public ArchiveFileInfo(string path, DateTime startTime, DateTime endTime)
        {
            Path = path;
            StartTime = startTime;
            EndTime = endTime;
        }

        public string Path { get; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
    }
}
