// Written from its callers in 039 (the cardholder and visitor tile contents load their pictures through it): the
// pictures are read from the Directory's file cache one after another on one background thread, and each reader hands
// its result back to its own dispatcher.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Lantedor.Synergis.Windows.Data.FileCache
{
    /// <summary>Runs file cache reads in the order they were queued, away from the caller's (UI) thread.</summary>
    public static class FileCacheQueueManager
    {
        private static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();

        static FileCacheQueueManager()
        {
            new Thread(Run) { IsBackground = true, Name = "File cache queue" }.Start();
        }

        /// <summary>Queues the read; it runs after those queued before it.</summary>
        public static void Enqueue(Action work)
        {
            if (work == null)
                throw new ArgumentNullException(nameof(work));
            s_queue.Add(work);
        }

        private static void Run()
        {
            foreach (Action work in s_queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // One failed read (a picture the cache cannot give) does not stop the reads queued after it.
                    System.Diagnostics.Trace.TraceWarning("File cache read failed: {0}", ex);
                }
            }
        }
    }
}
