// Written from its callers in 054 (the still frame viewer and its presenter animate the pictures an alarm recorded of
// a camera around the alarm's time).
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The still pictures of a camera recorded around an alarm, shown one after the other in a tile.</summary>
    public interface IStillFrameContent : ITileContent
    {
        /// <summary>The camera.</summary>
        Guid EntityGuid { get; }

        /// <summary>The time of the alarm the pictures surround.</summary>
        DateTime AlarmTime { get; }

        /// <summary>The times the pictures were asked for, by slot.</summary>
        IList<DateTime> OriginalTimes { get; }

        /// <summary>How long each slot's picture shows, in milliseconds.</summary>
        IList<double> Durations { get; }

        /// <summary>The pictures received, in showing order.</summary>
        IList<ImageSource> Images { get; }

        /// <summary>The time of each picture received.</summary>
        IList<DateTime> ImageTimes { get; }

        /// <summary>The slot of each picture received.</summary>
        IList<int> ImageIndices { get; }

        /// <summary>The content's name (the camera's), as traces show it.</summary>
        string Name { get; }
    }
}
