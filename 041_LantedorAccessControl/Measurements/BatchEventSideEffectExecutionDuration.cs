using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.Logging
{
    /// <summary>How long the side effects of a batch of unit events took.</summary>
    public sealed class BatchEventSideEffectExecutionDuration : Measurement<Stopwatch>
    {
        public BatchEventSideEffectExecutionDuration(Stopwatch value) : base(value) { }
    }
}
