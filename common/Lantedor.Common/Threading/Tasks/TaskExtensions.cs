using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Threading.Tasks
{
    public static class TaskExtensions
    {
        public static bool IsFaultedOrCancelled(this Task task)
        {
            return task.IsFaulted || task.IsCanceled;
        }

        /// <summary>
        /// Completes with the task's own result, or throws OperationCanceledException as soon as
        /// the token is cancelled; the task itself is not stopped.
        /// </summary>
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken ct)
        {
            var cancelled = new TaskCompletionSource<bool>();
            using (ct.Register(() => cancelled.TrySetResult(true)))
            {
                if (task != await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false))
                {
                    throw new OperationCanceledException(ct);
                }
            }
            return await task.ConfigureAwait(false);
        }
    }
}
