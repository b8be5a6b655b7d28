using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Tools
{
	/// <summary>
	/// A blocking queue that will refuse to Enqueue items after it has reached max size
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class BoundedBlockingQueue<T> : IDisposable
	{
		/// <summary>
		/// Set on any queue changes, such as Dequeue/Enqueue or Drain calls
		/// </summary>
		public readonly AutoResetEvent Change = new AutoResetEvent(false);

		/// <summary>
		/// Set whenever this queue is non-empty.
		/// </summary>
		public readonly ManualResetEvent NonEmpty = new ManualResetEvent(false);

		/// <summary>
		/// Enqueue blocks and TryEnqueue refuses once Count reaches this value.
		/// </summary>
		readonly int maxSize;
		readonly Queue<T> queue = new Queue<T>();
		private bool m_isDisposed;

		public int Count
		{
			get
			{
				lock (Change)
					return queue.Count;
			}
		}

		public BoundedBlockingQueue(int maxSize)
		{
			this.maxSize = maxSize;
		}

		/// <summary>
		/// Stores a nul element. Taking this element will cause the waiting threads to exit!!
		/// </summary>
		public void Dispose()
		{
			if (!m_isDisposed)
			{
				m_isDisposed = true;

				// Enqueued under the lock, bypassing the size limit; consumers that take this
				// default value are expected to exit.
				lock (Change)
				{
					queue.Enqueue(default(T));
					UpdateNonEmptyState();
				}
				// Waiters are pulsed once the lock can be taken.
				if (Monitor.TryEnter(Change, Timeout.Infinite))
				{
					try
					{
						Monitor.PulseAll(Change);
					}
					finally
					{
						Monitor.Exit(Change);
					}
				}
			}
		}

		/// <summary>
		/// Removes the first element from the collection.
		/// If <see cref="Count"/> is zero, Dequeue blocks in a Wait state
		/// until a new element is put in the queue by Enqueue.
		/// </summary>
		/// <returns></returns>
		public T Dequeue()
		{
			lock (Change)
			{
				while (queue.Count == 0)
					Monitor.Wait(Change);

				var result = queue.Dequeue();
				// Leaving exactly maxSize - 1 means the queue was just full, so blocked producers
				// are woken. With maxSize 10, this fires when the count drops from 10 to 9.
				if (queue.Count == maxSize - 1)
					Monitor.PulseAll(Change);

				UpdateNonEmptyState();
				return result;
			}
		}

		/// <summary>
		/// Removes the first element from the queue. If "Count" is zero, <see cref="DequeueBefore"/> blocks
		/// until a new element is put in the queue by Enqueue or the designed dateTime elapses. In the first case
		/// "timedout" is set to False, in the second "timedout" is True, and the method returns the default value
		/// for type T. 
		/// </summary>
		/// <param name="deadline"></param>
		/// <param name="timedout"></param>
		/// <returns></returns>
		public T DequeueBefore(DateTime deadline, out bool timedout)
		{
			timedout = false;
			lock (Change)
			{
				while (queue.Count == 0)
				{
					// Negative remaining time is clamped to zero because Monitor.Wait rejects
					// negative timeouts.
					var remainingTime = deadline - DateTime.UtcNow;
					if (remainingTime.TotalMilliseconds < 0)
						remainingTime = TimeSpan.Zero;

					Monitor.Wait(Change, remainingTime);

					// Test timeout;
					if (DateTime.UtcNow >= deadline)
					{
						timedout = true;
						return default(T);
					}
				}

				var result = queue.Dequeue();
				if (queue.Count == maxSize - 1)
					Monitor.PulseAll(Change);

				UpdateNonEmptyState();
				return result;
			}
		}

		/// <summary>
		/// Returns all elements available when the call was made and clears the queue.
		/// If the queue is empty, Drains returns an array with zero element.
		/// </summary>
		/// <returns></returns>
		public T[] Drain()
		{
			lock (Change)
			{
				var items = queue.ToArray();

				queue.Clear();
				UpdateNonEmptyState();
				// Wakes every producer blocked on a full queue, because space was freed.
				Monitor.PulseAll(Change);

				return items;
			}
		}

		public void Enqueue(T item)
		{
			if (m_isDisposed)
				throw new ObjectDisposedException(ToString());

			lock (Change)
			{
				// Rechecks disposal on each wakeup so producers blocked on a full queue fail
				// rather than wait forever.
				while (queue.Count >= maxSize)
				{
					if (m_isDisposed)
						throw new ObjectDisposedException(ToString());

					Monitor.Wait(Change);
				}

				queue.Enqueue(item);
				UpdateNonEmptyState();
				// Only the empty-to-one transition wakes consumers, because no consumer waits
				// while the queue is non-empty.
				if (queue.Count == 1)
					Monitor.PulseAll(Change);
			}
		}

		/// <summary>
		/// If <see cref="Count"/> is zero, Peek blocks in a Wait state
		/// until a new element is put in the queue by Enqueue.
		/// </summary>
		/// <returns></returns>
		public T Peek()
		{
			lock (Change)
			{
				while (queue.Count == 0)
					Monitor.Wait(Change);

				return queue.Peek();
			}
		}


		public bool TryEnqueue(T item)
		{
			lock (Change)
			{
				if (queue.Count >= maxSize)
					return false;

				queue.Enqueue(item);
				// Set directly, which matches UpdateNonEmptyState because the queue was just made
				// non-empty.
				NonEmpty.Set();
				if (queue.Count == 1)
					Monitor.PulseAll(Change);

				return true;
			}
		}

		public T TryPeek()
		{
			lock (Change)
			{
				// An empty queue returns default(T), which cannot be told apart from a stored
				// default value.
				if (queue.Count == 0)
					return default(T);
				return queue.Peek();
			}
		}

		/// <summary>
		/// Called by many producers/consumers methods
		/// </summary>
		void UpdateNonEmptyState()
		{
			// Callers hold the Change lock, so the event matches the count seen under it.
			if (queue.Count == 0)
				NonEmpty.Reset();
			else
				NonEmpty.Set();
		}
	}
}
