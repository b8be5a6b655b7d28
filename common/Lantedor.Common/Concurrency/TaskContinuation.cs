/*
 * Wraps a Task as a continuation: Schedule calls the resume action once the task ends, and
 * EndContinuation then yields the task's outcome.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Lantedor.Concurrency
{
    /// <summary>A task a callflow waits on.</summary>
    public sealed class TaskContinuation : IContinuation
    {
        public TaskContinuation(Task task)
        {
            Task = task;
        }

        public Task Task { get; private set; }

        /// <summary>Throws what ended the task, if it failed.</summary>
        public void EndContinuation()
        {
            // Rethrows the first inner exception with its original stack through
            // ExceptionDispatchInfo, rather than the AggregateException wrapper.
            if (Task.IsFaulted && Task.Exception != null)
                ExceptionDispatchInfo.Capture(Task.Exception.InnerException ?? Task.Exception).Throw();
            // Returns at once for a finished task. A cancelled task throws an AggregateException
            // here, and an unfinished one blocks.
            Task.Wait();
        }

        void IContinuation.Schedule(Action resume)
        {
            // Resumes on the thread that completes the task, whether it succeeded, failed or was
            // cancelled.
            Task.ContinueWith(_ => resume(), TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
