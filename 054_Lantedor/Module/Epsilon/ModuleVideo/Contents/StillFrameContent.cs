// Written from its callers in 054 (the video content builder builds it; the still frame viewer and presenter show it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;

namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    /// <summary>
    /// The still pictures an alarm kept of a camera, around the alarm's time: the slots come from the alarm's still
    /// frame settings; the pictures are filled in by the presenter as the archiver answers.
    /// </summary>
    public class StillFrameContent : EntityContent, IStillFrameContent
    {
        /// <summary>The empty content a clone starts from.</summary>
        private StillFrameContent()
        {
            OriginalTimes = new List<DateTime>();
            Durations = new List<double>();
        }

        public StillFrameContent(IBOCamera camera, IAlarmStillFrameInfo stillFrameInfo, DateTime alarmTime)
        {
            EntityGuid = camera.EntityGuid;
            Name = camera.Name;
            Title = camera.Name;
            AlarmTime = alarmTime;
            OriginalTimes = stillFrameInfo.FrameTimes.ToList();
            Durations = stillFrameInfo.FrameDurations.ToList();
        }

        public DateTime AlarmTime { get; private set; }

        public IList<DateTime> OriginalTimes { get; private set; }

        public IList<double> Durations { get; private set; }

        public IList<ImageSource> Images { get; } = new List<ImageSource>();

        public IList<DateTime> ImageTimes { get; } = new List<DateTime>();

        public IList<int> ImageIndices { get; } = new List<int>();

        public string Name { get; private set; }

        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);
            var content = clone as StillFrameContent;
            if (content != null)
            {
                content.Name = Name;
                content.AlarmTime = AlarmTime;
                content.OriginalTimes = OriginalTimes.ToList();
                content.Durations = Durations.ToList();
            }
        }
    }
}
