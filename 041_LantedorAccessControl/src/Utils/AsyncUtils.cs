using System.Threading;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;

namespace Lantedor.AccessControl.Utils
{
    public static class AsyncUtils
    {
        /// <summary>
        /// The original task is returned, not tcs.Task. A fault sets tcs through
        /// SetException with t.Exception; a cancel sets tcs through SetCanceled.
        /// </summary>
        public static Task<T> ContinueWithTaskCompletionSource<T>(this Task<T> task, TaskCompletionSource<T> tcs, CancellationToken? cancellationToken = default)
        {
            task.ContinueWith(t =>
            {
                if (t.IsCanceled)
                    tcs.SetCanceled();
                else if (t.IsFaultedOrCancelled())
                    tcs.SetException(t.Exception);
                else
                    tcs.SetResult(t.Result);
            });

            return task;
        }
    }
}
