// Written from its callers in 054 (the recording settings list the archiving mode of each schedule).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>The archiving mode in force during a schedule.</summary>
    [Serializable]
    public class ScheduledArchivingModeXml
    {
        public ScheduledArchivingModeXml()
        {
        }

        public ScheduledArchivingModeXml(Guid schedule, ArchivingMode archivingMode)
        {
            Schedule = schedule;
            ArchivingMode = archivingMode;
        }

        public Guid Schedule { get; set; }
        public ArchivingMode ArchivingMode { get; set; }
    }
}
