// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): ports and port sets.
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core.Arbiters;

namespace Microsoft.Ccr.Core
{
    [Flags]
    internal enum Offer
    {
        /// <summary>Not taken; keep offering items to the listener.</summary>
        Declined = 0,
        Taken = 1,
        /// <summary>Remove the listener from the port.</summary>
        Detach = 2,
    }

    /// <summary>A receiver attached to a port. Offer is called under the port's lock.</summary>
    internal interface IPortListener<T>
    {
        bool Stopped { get; }

        /// <summary>Fires on a message without taking it; offered messages before the others.</summary>
        bool ObservesOnly { get; }

        /// <summary>Actions that must run once the lock is released go to <paramref name="deferred"/>.</summary>
        Offer Offer(T item, ref List<Action> deferred);
    }

    /// <summary>
    /// A queue of messages: a message posted while no attached receiver takes it is stored until
    /// one does. Thread-safe.
    /// </summary>
    public class Port<T>
    {
        private readonly object _sync = new object();
        private readonly LinkedList<T> _items = new LinkedList<T>();
        private readonly List<IPortListener<T>> _listeners = new List<IPortListener<T>>();

        public virtual void Post(T item)
        {
            List<Action> deferred = null;
            lock (_sync)
            {
                bool taken = false;
                for (int i = 0; i < _listeners.Count && !taken;)
                {
                    var offer = _listeners[i].Offer(item, ref deferred);
                    taken = (offer & Offer.Taken) != 0;
                    if ((offer & Offer.Detach) != 0) _listeners.RemoveAt(i);
                    else i++;
                }
                if (!taken) _items.AddLast(item);
            }
            RunDeferred(deferred);
        }

        /// <summary>Takes the oldest stored message, if any.</summary>
        public bool Test(out T item)
        {
            lock (_sync)
            {
                if (_items.Count == 0)
                {
                    item = default(T);
                    return false;
                }
                item = _items.First.Value;
                _items.RemoveFirst();
                return true;
            }
        }

        /// <summary>The number of stored messages.</summary>
        public int ItemCount
        {
            get { lock (_sync) return _items.Count; }
        }

        /// <summary>Drops the stored messages.</summary>
        public void Clear()
        {
            lock (_sync) _items.Clear();
        }

        /// <summary>A one-shot receiver that takes the next message and does nothing else.</summary>
        public ReceiverTask Receive() => new ActionReceiver<T>(false, this, (Handler<T>)null);

        /// <summary>A one-shot receiver that takes the next message and runs the handler.</summary>
        public ReceiverTask Receive(Handler<T> handler) => new ActionReceiver<T>(false, this, handler);

        /// <summary>A task that takes the next <paramref name="itemCount"/> messages, then runs the handler with them.</summary>
        public ITask Join(int itemCount, Handler<T[]> handler) => new ReceiverIterativeTask(() => JoinSteps(itemCount, handler));

        private IEnumerator<ITask> JoinSteps(int itemCount, Handler<T[]> handler)
        {
            var items = new T[itemCount];
            for (int i = 0; i < itemCount; i++)
            {
                int index = i;
                yield return Receive(item => items[index] = item);
            }
            handler(items);
        }

        /// <summary>Attaches a receiver; it is first offered the messages already stored.</summary>
        internal void AddListener(IPortListener<T> listener)
        {
            List<Action> deferred = null;
            lock (_sync)
            {
                bool attached = !listener.Stopped;
                for (var node = _items.First; node != null && attached;)
                {
                    var next = node.Next;
                    var offer = listener.Offer(node.Value, ref deferred);
                    if ((offer & Offer.Taken) != 0) _items.Remove(node);
                    if ((offer & Offer.Detach) != 0) attached = false;
                    node = next;
                }
                if (attached && listener.ObservesOnly) _listeners.Insert(0, listener);
                else if (attached) _listeners.Add(listener);
            }
            RunDeferred(deferred);
        }

        internal void RemoveListener(IPortListener<T> listener)
        {
            lock (_sync) _listeners.Remove(listener);
        }

        private static void RunDeferred(List<Action> deferred)
        {
            if (deferred == null) return;
            foreach (var action in deferred) action();
        }
    }

    /// <summary>Two ports used as one: a message goes to the port of its type.</summary>
    public class PortSet<T0, T1>
    {
        public PortSet() : this(new Port<T0>(), new Port<T1>())
        {
        }

        public PortSet(Port<T0> port0, Port<T1> port1)
        {
            P0 = port0 ?? throw new ArgumentNullException(nameof(port0));
            P1 = port1 ?? throw new ArgumentNullException(nameof(port1));
        }

        internal Port<T0> P0 { get; }
        internal Port<T1> P1 { get; }

        public void Post(T0 item) => P0.Post(item);

        public void Post(T1 item) => P1.Post(item);

        public static implicit operator Port<T0>(PortSet<T0, T1> portSet) => portSet?.P0;

        public static implicit operator Port<T1>(PortSet<T0, T1> portSet) => portSet?.P1;

        /// <summary>
        /// A task that completes once a message is (or already was) posted to either port, and
        /// leaves that message in place for whoever receives it.
        /// </summary>
        public static explicit operator Choice(PortSet<T0, T1> portSet)
        {
            return new Choice(ActionReceiver<T0>.Observer(portSet.P0), ActionReceiver<T1>.Observer(portSet.P1));
        }

        /// <summary>
        /// Calls the Begin method at once with a callback that posts the IAsyncResult to P0;
        /// an exception thrown by Begin goes to P1. For PortSet&lt;IAsyncResult, Exception&gt;.
        /// </summary>
        public static PortSet<T0, T1> From(Action<AsyncCallback> begin)
        {
            if (!typeof(T0).IsAssignableFrom(typeof(IAsyncResult)) || !typeof(T1).IsAssignableFrom(typeof(Exception)))
                throw new InvalidOperationException("From needs a PortSet<IAsyncResult, Exception>.");
            var portSet = new PortSet<T0, T1>();
            try
            {
                begin(asyncResult => portSet.P0.Post((T0)(object)asyncResult));
            }
            catch (Exception e)
            {
                portSet.P1.Post((T1)(object)e);
            }
            return portSet;
        }
    }

    public static class PortSetExtensions
    {
        /// <summary>Receives one message from either port and runs the handler of its type.</summary>
        public static Choice Choice<T0, T1>(this PortSet<T0, T1> portSet, Handler<T0> handler0, Handler<T1> handler1)
        {
            return Arbiter.Choice(portSet, handler0, handler1);
        }
    }
}
