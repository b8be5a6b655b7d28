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

        /// <summary>The task, or a TimeoutException (with the message, when one is given) once the timeout has passed first.</summary>
        public static async Task TimeoutAfter(this Task task, TimeSpan timeout, string message = null)
        {
            if (task != await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false))
                throw new TimeoutException(string.IsNullOrEmpty(message) ? "The operation did not end within " + timeout + "." : message);
            await task.ConfigureAwait(false);
        }

        /// <summary>The task's result, or a TimeoutException (with the message, when one is given) once the timeout has passed first.</summary>
        public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout, string message = null)
        {
            if (task != await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false))
                throw new TimeoutException(string.IsNullOrEmpty(message) ? "The operation did not end within " + timeout + "." : message);
            return await task.ConfigureAwait(false);
        }

        /// <summary>Waits for the task's result; its own exception is thrown, not an AggregateException.</summary>
        public static T GetResultOrRethrow<T>(this Task<T> task)
        {
            return task.GetAwaiter().GetResult();
        }

        /// <summary>Runs the continuation on the thread that completes the task.</summary>
        public static Task ContinueWithInline(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
