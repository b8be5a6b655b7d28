// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): the base of every receiver.
using System;
using System.Threading;

namespace Microsoft.Ccr.Core.Arbiters
{
    /// <summary>What owns receivers: a choice (one message in all) or an interleave (a lock).</summary>
    internal interface IReceiverOwner
    {
        /// <summary>Called under a port's lock: may this receiver take a message now?</summary>
        bool TryClaim(ReceiverTask receiver);

        /// <summary>Whether the owner lets persistent receivers stay attached.</summary>
        bool KeepsPersistent { get; }

        /// <summary>Called once the port's lock is released, for a message the receiver took.</summary>
        void Deliver(ReceiverTask receiver, Action<Action<Exception>> job);
    }

    /// <summary>
    /// A receiver: attached to a port when activated, it runs its handler on its queue for each
    /// message it takes. A one-shot receiver takes one message; a persistent one keeps taking.
    /// Yielded by an iterator, it completes when its (first) handler has run.
    /// </summary>
    public abstract class ReceiverTask : ITask, ITaskStart
    {
        private Action<Exception> _done;
        private int _claimed;
        private int _completed;
        private volatile bool _stopped;

        internal ReceiverTask(bool persist)
        {
            Persistent = persist;
        }

        internal bool Persistent { get; }
        internal DispatcherQueue Queue { get; private set; }
        internal Causality[] Context { get; private set; }
        internal IReceiverOwner Owner { get; private set; }

        internal bool Stopped => _stopped;

        /// <summary>Whether the receiver stays on its port after taking a message.</summary>
        internal bool KeepsListening => Persistent && (Owner == null || Owner.KeepsPersistent);

        void ITaskStart.Start(DispatcherQueue queue, Causality[] context, Action<Exception> done)
        {
            Bind(null, queue, context);
            _done = done;
            Attach();
        }

        internal void Bind(IReceiverOwner owner, DispatcherQueue queue, Causality[] context)
        {
            Owner = owner;
            Queue = queue;
            Context = Context ?? context;
        }

        internal abstract void Attach();

        /// <summary>Stops the receiver and takes it off its port.</summary>
        internal abstract void Detach();

        internal void Stop() => _stopped = true;

        /// <summary>Called under the port's lock.</summary>
        internal bool TryClaim()
        {
            if (_stopped) return false;
            if (!KeepsListening && Interlocked.Exchange(ref _claimed, 1) != 0) return false;
            return Owner == null || Owner.TryClaim(this);
        }

        /// <summary>Hands the job for a taken message to the owner, or runs it on the queue.</summary>
        internal void Deliver(Action<Action<Exception>> job)
        {
            if (Owner != null)
            {
                Owner.Deliver(this, job);
                return;
            }
            Queue.Schedule(() => job(error =>
            {
                if (Interlocked.Exchange(ref _completed, 1) == 0) TaskRunner.Complete(_done, Context, error);
                else if (error != null) Dispatcher.Report(Context, error);
            }));
        }
    }
}
