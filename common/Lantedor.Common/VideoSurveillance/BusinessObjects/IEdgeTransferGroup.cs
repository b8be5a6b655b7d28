// Written from its callers in 051: a group of edge recorders whose video is transferred to the
// archiver on a schedule (the engine reads these values from the agent's settings XML).
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public interface IEdgeTransferGroup
    {
        Guid GroupKey { get; }
        string GroupName { get; }
        int GroupSimultaneousDownload { get; }
        int AllBlnValues { get; }
        int SelectedDaysOfWeek { get; }
        int BufferLast { get; }
        int NbTimeInterval { get; }
        int RecordAfterEventTime { get; }
        int RecordBeforeEventTime { get; }
        DateTime ScheduleConfigTime { get; }
        int ScheduleTimeUnit { get; }
        int TimeIntervalFromHour { get; }
        int TimeIntervalFromMin { get; }
        int TimeIntervalFromSec { get; }
        int TimeIntervalOption { get; }
        int TimeIntervalStartHour { get; }
        int TimeIntervalStartMin { get; }
        int TimeIntervalStartSec { get; }
        int TimeIntervalToHour { get; }
        int TimeIntervalToMin { get; }
        int TimeIntervalToSec { get; }
        int TimeIntervalUnit { get; }
        int TricklingDelay { get; }
    }
}
