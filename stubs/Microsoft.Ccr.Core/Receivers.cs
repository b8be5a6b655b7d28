// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): receivers, choices and interleaves.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Ccr.Core.Arbiters;

namespace Microsoft.Ccr.Core
{
    /// <summary>Receives messages of one port and runs a handler for each.</summary>
    public class ActionReceiver<T> : ReceiverTask, IPortListener<T>
    {
        private readonly Port<T> _port;
        private readonly Handler<T> _handler;
        private readonly Func<T, IEnumerator<ITask>> _iterator;
        private readonly bool _observeOnly;

        public ActionReceiver(bool persist, Port<T> port, Handler<T> handler) : base(persist)
        {
            _port = port ?? throw new ArgumentNullException(nameof(port));
            _handler = handler;
        }

        /// <summary>A receiver whose handler is an iterator, run to its end for each message.</summary>
        internal ActionReceiver(bool persist, Port<T> port, Func<T, IEnumerator<ITask>> iterator) : this(persist, port, (Handler<T>)null)
        {
            _iterator = iterator;
        }

        private ActionReceiver(Port<T> port) : this(false, port, (Handler<T>)null)
        {
            _observeOnly = true;
        }

        /// <summary>Fires for the first message of the port but leaves it there.</summary>
        internal static ActionReceiver<T> Observer(Port<T> port) => new ActionReceiver<T>(port);

        bool IPortListener<T>.Stopped => Stopped;

        bool IPortListener<T>.ObservesOnly => _observeOnly;

        internal override void Attach() => _port.AddListener(this);

        internal override void Detach()
        {
            Stop();
            _port.RemoveListener(this);
        }

        Offer IPortListener<T>.Offer(T item, ref List<Action> deferred)
        {
            if (!TryClaim()) return Offer.Detach;
            var job = Job(item);
            (deferred ?? (deferred = new List<Action>())).Add(() => Deliver(job));
            if (_observeOnly) return Offer.Detach;
            return KeepsListening ? Offer.Taken : Offer.Taken | Offer.Detach;
        }

        /// <summary>The work for one message: runs the handler, then reports how it ended.</summary>
        private Action<Action<Exception>> Job(T item)
        {
            if (_iterator != null)
                return done => TaskRunner.Start(new ReceiverIterativeTask(() => _iterator(item)), Queue, Context, done);
            if (_handler == null)
                return done => done(null);
            return done => done(Dispatcher.Run(Context, () => _handler(item)));
        }
    }

    /// <summary>Takes the first message offered to any of its receivers and runs that one's handler.</summary>
    public class Choice : ITask, ITaskStart, IReceiverOwner
    {
        private readonly ReceiverTask[] _branches;
        private int _claimed;
        private DispatcherQueue _queue;
        private Causality[] _context;
        private Action<Exception> _done;

        /// <summary>A choice among one-shot receivers (persistent ones count as one-shot here).</summary>
        public Choice(params ReceiverTask[] branches)
        {
            _branches = branches ?? throw new ArgumentNullException(nameof(branches));
        }

        void ITaskStart.Start(DispatcherQueue queue, Causality[] context, Action<Exception> done)
        {
            _queue = queue;
            _context = _context ?? context;
            _done = done;
            foreach (var branch in _branches) branch.Bind(this, queue, _context);
            foreach (var branch in _branches)
            {
                if (Volatile.Read(ref _claimed) != 0) break;
                branch.Attach();
            }
        }

        bool IReceiverOwner.TryClaim(ReceiverTask receiver) => Interlocked.CompareExchange(ref _claimed, 1, 0) == 0;

        bool IReceiverOwner.KeepsPersistent => false;

        void IReceiverOwner.Deliver(ReceiverTask receiver, Action<Action<Exception>> job)
        {
            foreach (var branch in _branches) branch.Detach();
            _queue.Schedule(() => job(error => TaskRunner.Complete(_done, _context, error)));
        }
    }

    public class TeardownReceiverGroup
    {
        public TeardownReceiverGroup(params ReceiverTask[] branches) { Branches = branches ?? new ReceiverTask[0]; }
        internal ReceiverTask[] Branches { get; }
    }

    public class ExclusiveReceiverGroup
    {
        public ExclusiveReceiverGroup(params ReceiverTask[] branches) { Branches = branches ?? new ReceiverTask[0]; }
        internal ReceiverTask[] Branches { get; }
    }

    public class ConcurrentReceiverGroup
    {
        public ConcurrentReceiverGroup(params ReceiverTask[] branches) { Branches = branches ?? new ReceiverTask[0]; }
        internal ReceiverTask[] Branches { get; }
    }

    /// <summary>
    /// A reader/writer lock over receivers: exclusive handlers (iterators until their end) run
    /// alone, concurrent ones together; a teardown message stops the receivers, lets the work
    /// already taken finish, runs its handler alone and ends the interleave.
    /// </summary>
    public class Interleave : ITask, ITaskStart, IReceiverOwner
    {
        private readonly ReceiverTask[] _teardown, _exclusive, _concurrent;
        private readonly object _sync = new object();
        private readonly Queue<Action<Action<Exception>>> _pendingExclusive = new Queue<Action<Action<Exception>>>();
        private readonly Queue<Action<Action<Exception>>> _pendingConcurrent = new Queue<Action<Action<Exception>>>();
        private Action<Action<Exception>> _pendingTeardown;
        private int _stopping;
        private int _runningConcurrent;
        private bool _exclusiveRunning;
        private DispatcherQueue _queue;
        private Causality[] _context;
        private Action<Exception> _done;

        /// <summary>An interleave with no receivers.</summary>
        public Interleave() : this(null, null, null)
        {
        }

        /// <summary>
        /// This constructor is internal in the stub, so code outside this assembly can only build
        /// an empty Interleave. In CCR the three-group constructor is public and is the usual way
        /// to build an interleave.
        /// </summary>
        internal Interleave(TeardownReceiverGroup teardown, ExclusiveReceiverGroup exclusive, ConcurrentReceiverGroup concurrent)
        {
            _teardown = teardown?.Branches ?? new ReceiverTask[0];
            _exclusive = exclusive?.Branches ?? new ReceiverTask[0];
            _concurrent = concurrent?.Branches ?? new ReceiverTask[0];
        }

        private IEnumerable<ReceiverTask> All()
        {
            foreach (var r in _teardown) yield return r;
            foreach (var r in _exclusive) yield return r;
            foreach (var r in _concurrent) yield return r;
        }

        void ITaskStart.Start(DispatcherQueue queue, Causality[] context, Action<Exception> done)
        {
            _queue = queue;
            _context = _context ?? context;
            _done = done;
            foreach (var receiver in All()) receiver.Bind(this, queue, _context);
            foreach (var receiver in All()) receiver.Attach();
        }

        bool IReceiverOwner.TryClaim(ReceiverTask receiver)
        {
            if (Array.IndexOf(_teardown, receiver) >= 0) return Interlocked.CompareExchange(ref _stopping, 1, 0) == 0;
            return Volatile.Read(ref _stopping) == 0;
        }

        bool IReceiverOwner.KeepsPersistent => true;

        void IReceiverOwner.Deliver(ReceiverTask receiver, Action<Action<Exception>> job)
        {
            bool teardown = Array.IndexOf(_teardown, receiver) >= 0;
            List<Action> start;
            lock (_sync)
            {
                if (teardown) _pendingTeardown = job;
                else if (Array.IndexOf(_exclusive, receiver) >= 0) _pendingExclusive.Enqueue(job);
                else _pendingConcurrent.Enqueue(job);
                start = Pump();
            }
            if (teardown)
                foreach (var r in All()) r.Detach();
            foreach (var s in start) s();
        }

        /// <summary>Under the lock: picks the work that may start now.</summary>
        private List<Action> Pump()
        {
            var start = new List<Action>();
            if (_exclusiveRunning) return start;
            if (_pendingExclusive.Count > 0)
            {
                if (_runningConcurrent == 0)
                {
                    _exclusiveRunning = true;
                    start.Add(Launch(_pendingExclusive.Dequeue(), exclusive: true, teardown: false));
                }
                return start;
            }
            while (_pendingConcurrent.Count > 0)
            {
                _runningConcurrent++;
                start.Add(Launch(_pendingConcurrent.Dequeue(), exclusive: false, teardown: false));
            }
            if (_pendingTeardown != null && _runningConcurrent == 0)
            {
                _exclusiveRunning = true;
                start.Add(Launch(_pendingTeardown, exclusive: true, teardown: true));
                _pendingTeardown = null;
            }
            return start;
        }

        private Action Launch(Action<Action<Exception>> job, bool exclusive, bool teardown)
        {
            return () => _queue.Schedule(() => job(error => Finished(exclusive, teardown, error)));
        }

        private void Finished(bool exclusive, bool teardown, Exception error)
        {
            if (teardown)
            {
                TaskRunner.Complete(_done, _context, error);
                return;
            }
            if (error != null) Dispatcher.Report(_context, error);
            List<Action> start;
            lock (_sync)
            {
                if (exclusive) _exclusiveRunning = false;
                else _runningConcurrent--;
                start = Pump();
            }
            foreach (var s in start) s();
        }
    }
}
