using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>How many commits to the Directory were waiting.</summary>
    public sealed class DirectoryCommitPendingTasksCount : Measurement<int>
    {
        public DirectoryCommitPendingTasksCount() { }
        public DirectoryCommitPendingTasksCount(int value) : base(value) { }
    }
}
