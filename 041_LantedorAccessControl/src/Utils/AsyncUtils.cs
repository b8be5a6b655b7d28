using System.Threading;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;

namespace Lantedor.AccessControl.Utils
{
    public static class AsyncUtils
    {
        /// <summary>
        /// The original task is returned, not tcs.Task. A fault or cancel sets tcs through
        /// SetException with t.Exception.
        /// </summary>
        public static Task<T> ContinueWithTaskCompletionSource<T>(this Task<T> task, TaskCompletionSource<T> tcs, CancellationToken? cancellationToken = default)
        {
            task.ContinueWith(t =>
            {
                if (t.IsFaultedOrCancelled())
                    tcs.SetException(t.Exception);
                else
                    tcs.SetResult(t.Result);
            });

            return task;
        }
    }
}
