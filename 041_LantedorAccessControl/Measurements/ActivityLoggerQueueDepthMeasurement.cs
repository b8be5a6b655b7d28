using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.Reporting.Monitoring
{
    /// <summary>How many events were waiting to be written to the activity log.</summary>
    public sealed class ActivityLoggerQueueDepthMeasurement : Measurement<int>
    {
        public ActivityLoggerQueueDepthMeasurement(int value) : base(value) { }
    }
}
