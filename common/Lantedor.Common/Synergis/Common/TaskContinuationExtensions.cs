using System;
using System.Threading.Tasks;

namespace Lantedor.Synergis.Common
{
    /// <summary>Task helpers the directory proxy's callers use.</summary>
    public static class TaskContinuationExtensions
    {
        /// <summary>A task already completed with the value.</summary>
        public static Task<T> TaskFromResult<T>(this T value)
        {
            return Task.FromResult(value);
        }

        /// <summary>
        /// Runs the continuation once the task completed; a faulted or canceled task passes its fault or
        /// cancellation on instead of running it.
        /// </summary>
        public static Task<T> ContinueWithEx<T>(this Task task, Func<Task, T> continuation)
        {
            var source = new TaskCompletionSource<T>();
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    source.SetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled)
                    source.SetCanceled();
                else
                {
                    try
                    {
                        source.SetResult(continuation(t));
                    }
                    catch (Exception ex)
                    {
                        source.SetException(ex);
                    }
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            return source.Task;
        }
    }
}
