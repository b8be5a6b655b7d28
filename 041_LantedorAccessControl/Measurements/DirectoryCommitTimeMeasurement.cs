using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>How long a commit of entity edits to the Directory took.</summary>
    public sealed class DirectoryCommitTimeMeasurement : Measurement<Stopwatch>
    {
        public DirectoryCommitTimeMeasurement() { }
        public DirectoryCommitTimeMeasurement(Stopwatch value) : base(value) { }
    }
}
