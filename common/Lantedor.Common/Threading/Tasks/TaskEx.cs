using System;
using System.Threading.Tasks;

namespace Lantedor.Threading.Tasks
{
    public static class TaskEx
    {
        /// <summary>A task already completed successfully.</summary>
        public static readonly Task CompletedTask = Task.FromResult(true);

        /// <summary>
        /// Lets the task run on without waiting for it; a fault is observed (so it is never
        /// rethrown as an unobserved exception) and traced.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            if (task == null)
                return;
            task.ContinueWith(t => System.Diagnostics.Trace.TraceWarning("Fire-and-forget task failed: {0}", t.Exception),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>Waits for the task and throws what made it fail (not wrapped in an AggregateException).</summary>
        public static void WaitOrRethrow(this Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>The task's result once it has ended; throws what made it fail.</summary>
        public static T GetResultOrRethrow<T>(Task<T> task)
        {
            WaitOrRethrow(task);
            return task.Result;
        }
    }
}
