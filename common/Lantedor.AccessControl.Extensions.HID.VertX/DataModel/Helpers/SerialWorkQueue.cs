using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers
{
    /// <summary>One background thread that runs the queued work items in turn.</summary>
    public sealed class SerialWorkQueue
    {
        private readonly BlockingCollection<Action> m_items = new BlockingCollection<Action>();
        private readonly Thread m_thread;

        public SerialWorkQueue(string name)
        {
            m_thread = new Thread(Run) { IsBackground = true, Name = name };
            m_thread.Start();
        }

        public void Enqueue(Action item)
        {
            if (!m_items.IsAddingCompleted)
                m_items.Add(item);
        }

        /// <summary>Stops taking items and waits that long for the queued ones to finish.</summary>
        public void Dispose(int timeoutMilliseconds)
        {
            m_items.CompleteAdding();
            m_thread.Join(timeoutMilliseconds);
        }

        private void Run()
        {
            foreach (var item in m_items.GetConsumingEnumerable())
            {
                try
                {
                    item();
                }
                catch (Exception)
                {
                    // One failing item does not stop the others.
                }
            }
        }
    }
}
