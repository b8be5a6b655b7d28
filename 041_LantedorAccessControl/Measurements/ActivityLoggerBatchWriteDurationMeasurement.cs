using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.Reporting.Monitoring
{
    /// <summary>How long writing a batch of events to the activity log took.</summary>
    public sealed class ActivityLoggerBatchWriteDurationMeasurement : Measurement<Stopwatch>
    {
        public ActivityLoggerBatchWriteDurationMeasurement(Stopwatch value) : base(value) { }
    }
}
