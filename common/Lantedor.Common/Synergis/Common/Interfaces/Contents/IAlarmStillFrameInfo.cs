// Written from its caller in 054 (the video content builder builds a still frame content from a camera, this and the
// alarm's time).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>The still pictures an alarm keeps of a camera: the times they were taken and how long each is shown.</summary>
    public interface IAlarmStillFrameInfo
    {
        /// <summary>The times of the pictures, in showing order.</summary>
        IList<DateTime> FrameTimes { get; }

        /// <summary>How long each picture is shown, in milliseconds, by the index of its time.</summary>
        IList<double> FrameDurations { get; }
    }
}
