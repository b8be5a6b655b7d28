// Written from its callers in 054 (the blocking dialog and action, whose XAML hold it: the level and time of a video block).
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    public partial class VideoBlockingCtl : System.Windows.Controls.UserControl
    {
        public IWorkspace Workspace { get; private set; }
        public Guid Camera { get; private set; }
        public bool IsStartTimeConfigurable { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan Duration { get; set; }
        public int BlockingLevel { get; set; }
        /// <summary>The blocking level of the user who sets the block.</summary>
        public int UserLevel { get; set; }
        public EndTimeType EndTimeType { get; set; }

        /// <summary>
        /// Shows a block: its end is infinite when it ends at DateTime.MaxValue, relative when it
        /// lasts a duration, absolute otherwise (the inverse of how the block action is filled).
        /// </summary>
        public void Initialize(IWorkspace workspace, DateTime startTime, DateTime endTime, TimeSpan duration, int blockingLevel, int userLevel, Guid camera)
        {
            Workspace = workspace;
            Camera = camera;
            StartTime = startTime;
            EndTime = endTime;
            Duration = duration;
            BlockingLevel = blockingLevel;
            UserLevel = userLevel;
            EndTimeType = endTime == DateTime.MaxValue ? EndTimeType.Infinite : duration > TimeSpan.Zero ? EndTimeType.Relative : EndTimeType.Absolute;
        }
    }
}
