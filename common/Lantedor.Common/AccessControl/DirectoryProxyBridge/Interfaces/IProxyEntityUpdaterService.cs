// Written from its callers in 037 (every change the Access Manager makes to Directory entities goes through it).
using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Synergis.Common;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>
    /// Runs a role's edits of Directory entities one after another, and commits them to the
    /// Directory when asked. Each work item is named by a tag for the log.
    /// </summary>
    public interface IProxyEntityUpdaterService
    {
        /// <summary>The work is given a token cancelled when the role stops (a plain delegate goes through the role's QueueWorkItem extension).</summary>
        void QueueWorkItem(string tag, Action<CancellationToken> work);

        /// <summary>Completes when the work item has run, or faults with what it threw.</summary>
        Task QueueWorkItemAndWaitAsync(string tag, Action<CancellationToken> work);

        /// <summary>Commits the edits made so far; onError is called when the Directory refuses them.</summary>
        void QueueCommit(Action<SystemError> onError);

        /// <summary>Completes once no work item and no commit is waiting.</summary>
        Task WaitForIdle();
    }
}
