// Written from its callers in 054 (the recording page lists each schedule of an archiver with its archiving mode).
using System;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule
{
    /// <summary>A schedule of the recording settings, as the list shows it, and the archiving mode in force during it.</summary>
    public class ScheduledArchivingMode
    {
        public Guid ScheduleId { get; set; }
        public string ScheduleName { get; set; }
        public ImageSource Icon { get; set; }
        public ArchivingMode ArchivingMode { get; set; }
    }
}
