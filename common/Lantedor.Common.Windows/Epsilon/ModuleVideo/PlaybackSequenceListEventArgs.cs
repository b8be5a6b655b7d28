// Written from its callers in 054: the recorded sequences a video content received for a camera and range.
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.ModuleVideo
{
    public class PlaybackSequenceListEventArgs : EventArgs
    {
        public PlaybackSequenceListEventArgs(Guid camera, DateTime startTime, DateTime endTime, List<IDateTimeRange> sequenceList)
        {
            Camera = camera;
            StartTime = startTime;
            EndTime = endTime;
            SequenceList = sequenceList;
        }

        public Guid Camera { get; }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public List<IDateTimeRange> SequenceList { get; }
    }
}
