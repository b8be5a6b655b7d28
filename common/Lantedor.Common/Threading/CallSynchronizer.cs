namespace Lantedor.Threading
{
    public static class CallSynchronizer
    {
        /// <summary>
        /// What can be told of a worker thread that does not answer: its name, state and queue.
        /// The stack of another managed thread cannot be read on this runtime.
        /// </summary>
        public static string GetStackTrace(WorkerThread workerThread)
        {
            var thread = workerThread.Thread;
            return string.Format("Thread '{0}' ({1}), {2} work item(s) waiting; its stack cannot be read from another thread.", thread.Name, thread.ThreadState, workerThread.QueueCount);
        }
    }
}
