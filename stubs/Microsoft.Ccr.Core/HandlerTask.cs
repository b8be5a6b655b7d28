// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): a task that runs one plain handler once.
using System;

namespace Microsoft.Ccr.Core
{
    public delegate void Handler();

    public static partial class Arbiter
    {
        /// <summary>A task that runs <paramref name="handler"/> once on the queue it is enqueued to.</summary>
        public static ITask FromHandler(Handler handler)
        {
            return new HandlerTask(handler);
        }

        private sealed class HandlerTask : ITask, ITaskStart
        {
            private readonly Handler _handler;
            private Causality[] _context;

            public HandlerTask(Handler handler)
            {
                _handler = handler ?? throw new ArgumentNullException(nameof(handler));
            }

            void ITaskStart.Start(DispatcherQueue queue, Causality[] context, Action<Exception> done)
            {
                _context = _context ?? context;
                queue.Schedule(() =>
                {
                    var error = Dispatcher.RunKeepingContext(ref _context, () => _handler());
                    TaskRunner.Complete(done, _context, error);
                });
            }
        }
    }
}
