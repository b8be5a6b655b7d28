/*
 * Runs an actor. Posted messages wait in a Dataflow buffer, and one background loop, started by
 * the constructor on the given pool or on Task.Run, folds each batch into a private state through
 * an async function. Dispose cancels the loop's token; with letItCrash set, a failing batch also
 * ends the loop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Collections.Generic;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Tools
{
	public class ActorWithBoundedQueue<MessageType, StateType> : IActor<MessageType, StateType>, IDisposable
	{
		private readonly Func<StateType, MessageType[], Task<StateType>> m_act;
		/// <summary>
		/// Only the batch constructor sets this; the per-message constructor leaves it false.
		/// </summary>
		private readonly bool m_letItCrash;
		private readonly CancellationTokenSource m_cancellationTokenSource = new CancellationTokenSource();
		private readonly BufferBlock<MessageType> m_messages;
		private bool m_isDisposed;

		private StateType m_state;
		private IThreadPool m_threadPool;
		private readonly ILogger m_logger;

		public int ItemCount => m_messages.Count;

		public event Action<MessageType[], StateType, Exception> OnException;

		public ActorWithBoundedQueue(
			Func<StateType, MessageType[], Task<StateType>> actMultiple,
			StateType initialState = default(StateType),
			IThreadPool threadPool = null,
			bool letItCrash = false,
			ILogger logger = null)
			: this(initialState)
		{
			m_letItCrash = letItCrash;
			m_act = actMultiple;
			m_logger = logger;
			this.StartProcessing(threadPool);
		}

		public ActorWithBoundedQueue(
			Func<StateType, MessageType, Task<StateType>> act,
			StateType initialState = default(StateType),
			IThreadPool threadPool = null,
			ILogger logger = null)
			: this(initialState)
		{
			// Adapts a per-message function to batches: each message awaits the previous one and
			// gets its state, so messages a, b give act(act(s, a), b).
			m_act = async (state, messages) =>
			{
				foreach (var message in messages)
					state = await act(state, message);

				return state;
			};

			m_logger = logger;
			this.StartProcessing(threadPool);
		}

		// create instance of actor
		private ActorWithBoundedQueue(StateType initialState)
		{
			m_state = initialState;
			m_messages = new BufferBlock<MessageType>();
		}

		public void Dispose()
		{
			if (!m_isDisposed)
			{
				m_isDisposed = true;
				m_cancellationTokenSource.Cancel();
			}
		}

		public void Enqueue(MessageType message)
		{
			// After Dispose, messages are dropped silently: EnqueueAsync returns a completed task
			// and TryEnqueue returns false.
			if (m_isDisposed)
				return;

			m_messages.Post(message);
		}

		public Task EnqueueAsync(MessageType message)
		{
			if (m_isDisposed)
				return Task.FromResult(true);

			return m_messages.SendAsync(message);
		}

		public int GetQueueDepth()
		{
			return m_messages.Count;
		}

		public bool TryEnqueue(MessageType message)
		{
			if (m_isDisposed)
				return false;

			return m_messages.Post(message);
		}

		// process messages in thread pool
		private async Task Process()
		{
			while (!m_cancellationTokenSource.IsCancellationRequested)
			{
				MessageType message = default(MessageType);
				IList<MessageType> messages;

				try
				{
					await Task.Yield();

					// Waits for one message, then takes everything else already buffered and puts
					// the first message at the front. With a, b and c queued, the batch is [a, b,
					// c] in posting order.
					message = await m_messages.ReceiveAsync();

					if (m_messages.TryReceiveAll(out messages))
						messages.Insert(0, message);
					else
						messages = new List<MessageType>() { message };

					try
					{
						Task<StateType> stateTask = m_act(m_state, messages.ToArray());
						try
						{
							var newState = await stateTask;
							// State is replaced only after the batch succeeds, so a failed batch
							// leaves the previous state for the next one.
							m_state = newState;
						}
						catch (Exception ex)
						{
							// Handlers get a copy of the batch and the unchanged state before the
							// exception is rethrown to the logging catch.
							OnException?.Invoke(messages.ToArray(), m_state, ex);
							throw;
						}
					}
					catch (ThreadAbortException)
					{
					}
					catch (Exception ex)
					{
						// With letItCrash the exception is rethrown through the outer catch as
						// well, which ends Process, so no later messages are handled.
						if (m_letItCrash)
							throw;

						m_logger?.Warning?.Trace(ex, "Crashed while processing messages");
					}
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					if (m_letItCrash)
						throw;

					m_logger?.Warning?.Trace(ex, "Crashed while processing messages");
				}
			}
		}

		private void StartProcessing(IThreadPool threadPool)
		{
			m_threadPool = threadPool;
			if (threadPool != null)
				threadPool.QueueWorkItem(Process);
			else
				Task.Run(Process);
		}
	}
}
