/*
 * Serializes the role's edits and commits on the datastore proxy: callers queue under one lock,
 * and a single drain task runs every queued edit before any commit. Commits asked for together
 * collapse into one UpdateDS call, and its failure reaches every caller's handler. Freeze reasons
 * hold back only commits, and WaitForIdle awaits an empty queue with no pending commit.
 */
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager
{
	/// <summary>
	/// The role's entity updater: the queued edits run one after another, in the order they were
	/// queued; the commits asked for while edits are still queued make one commit after them; and
	/// while the updater is frozen (for one or more reasons) commits wait until the last reason is
	/// thawed. Work items get a token cancelled when the role stops.
	/// </summary>
	public sealed class AccessManagerRoleProxyEntityUpdaterDebouncingUpdatesAndFreezable : IProxyEntityUpdaterService, IFreezable, IDisposable
	{
		private readonly IDatastoreProxy m_proxy;
		private readonly ILogger m_logger;
		private readonly CancellationTokenSource m_stopping = new CancellationTokenSource();

		private readonly object m_lock = new object();
		private readonly Queue<Tuple<string, Action<CancellationToken>>> m_work = new Queue<Tuple<string, Action<CancellationToken>>>();
		private readonly List<Action<SystemError>> m_commitCallbacks = new List<Action<SystemError>>();
		private readonly Dictionary<Guid, string> m_freezeReasons = new Dictionary<Guid, string>();
		private readonly List<TaskCompletionSource<bool>> m_idleWaiters = new List<TaskCompletionSource<bool>>();
		private bool m_commitPending;
		/// <summary>
		/// Set while a drain task exists, so at most one drain runs at a time and items run
		/// strictly in queue order.
		/// </summary>
		private bool m_running;

		/// <summary>Raised after each commit with the time it took.</summary>
		public event Action<Stopwatch> CommitDuration;

		/// <summary>Raised with the number of queued work items whenever it changes.</summary>
		public event Action<int> PendingTasksCountChanged;

		public AccessManagerRoleProxyEntityUpdaterDebouncingUpdatesAndFreezable(IDatastoreProxy proxy, ILogger logger, IServiceLifetimeProvider lifetime)
		{
			m_proxy = proxy;
			m_logger = logger;
			// Without a lifetime or its Stopping source, only Dispose cancels the token.
			lifetime?.Stopping?.Task.ContinueWith(_ => m_stopping.Cancel(), TaskContinuationOptions.ExecuteSynchronously);
		}

		public void QueueWorkItem(string tag, Action<CancellationToken> work)
		{
			int count;
			lock (m_lock)
			{
				m_work.Enqueue(Tuple.Create(tag, work));
				count = m_work.Count;
				StartIfStopped();
			}
			PendingTasksCountChanged?.Invoke(count);
		}

		public Task QueueWorkItemAndWaitAsync(string tag, Action<CancellationToken> work)
		{
			// Asynchronous continuations keep the awaiting code off the drain thread, where it
			// would stall the queue.
			var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			QueueWorkItem(tag, cancellation =>
			{
				try
				{
					work(cancellation);
					done.SetResult(true);
				}
				catch (Exception exception)
				{
					// The failure goes to the returned task, so Drain does not log it.
					done.SetException(exception);
				}
			});
			return done.Task;
		}

		public void QueueCommit(Action<SystemError> onError)
		{
			lock (m_lock)
			{
				// Example: three QueueCommit calls made while edits are queued give one commit
				// after the edits, and on failure all three handlers get its error.
				m_commitCallbacks.Add(onError);
				m_commitPending = true;
				StartIfStopped();
			}
		}

		public Task WaitForIdle()
		{
			lock (m_lock)
			{
				// The updater is already idle only when no drain is running, nothing is queued and
				// no commit is pending.
				if (!m_running && m_work.Count == 0 && !m_commitPending)
					return Task.FromResult(true);
				var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
				m_idleWaiters.Add(waiter);
				return waiter.Task;
			}
		}

		public void Freeze(Guid reasonId, string reason)
		{
			lock (m_lock)
			{
				// Freezing twice with one id just overwrites the reason, and one Thaw of that id
				// clears it.
				m_freezeReasons[reasonId] = reason;
			}
		}

		public void Thaw(Guid reasonId)
		{
			lock (m_lock)
			{
				m_freezeReasons.Remove(reasonId);
				// Edits never wait on freezes, so only a pending commit needs the restart.
				if (m_freezeReasons.Count == 0 && m_commitPending)
					StartIfStopped();
			}
		}

		public void Dispose()
		{
			// Only cancels the token; queued items still run, each receiving the cancelled token.
			m_stopping.Cancel();
		}

		/// <summary>Called under the lock.</summary>
		private void StartIfStopped()
		{
			if (m_running)
				return;
			m_running = true;
			Task.Run(() => Drain());
		}

		private void Drain()
		{
			while (true)
			{
				Tuple<string, Action<CancellationToken>> item = null;
				List<Action<SystemError>> commitCallbacks = null;
				List<TaskCompletionSource<bool>> idleWaiters = null;
				int count = 0;
				// Choosing what to run and clearing m_running happen in one locked step, so work
				// queued as the loop ends is either taken here or starts a new drain.
				lock (m_lock)
				{
					// Edits come first, so a commit waits until the queue is empty, including
					// edits queued in the meantime.
					if (m_work.Count > 0)
					{
						item = m_work.Dequeue();
						count = m_work.Count;
					}
					else if (m_commitPending && m_freezeReasons.Count == 0)
					{
						commitCallbacks = new List<Action<SystemError>>(m_commitCallbacks);
						m_commitCallbacks.Clear();
						m_commitPending = false;
					}
					else
					{
						// Nothing left that may run now; a frozen commit stays pending until thawed.
						m_running = false;
						// A commit held by a freeze keeps the idle waiters waiting until a thaw
						// lets it run.
						if (!m_commitPending)
						{
							idleWaiters = new List<TaskCompletionSource<bool>>(m_idleWaiters);
							m_idleWaiters.Clear();
						}
					}
				}

				if (item != null)
				{
					// Reports the count left after this dequeue: three queued items raise 2, 1 and
					// 0.
					PendingTasksCountChanged?.Invoke(count);
					try
					{
						item.Item2(m_stopping.Token);
					}
					catch (Exception exception)
					{
						// A failing edit is logged with its tag, and the loop goes on to the next
						// item.
						m_logger?.TraceError(exception, "Entity update '{0}' failed: {1}", item.Item1, exception.Message);
					}
				}
				else if (commitCallbacks != null)
				{
					Commit(commitCallbacks);
				}
				else
				{
					idleWaiters?.ForEach(waiter => waiter.SetResult(true));
					return;
				}
			}
		}

		private void Commit(List<Action<SystemError>> callbacks)
		{
			var duration = Stopwatch.StartNew();
			SystemError error = null;
			bool committed;
			try
			{
				// With no pending changes, the commit counts as done without calling UpdateDS.
				committed = !m_proxy.EntityManager.HasChanges || m_proxy.EntityManager.UpdateDS(out error);
			}
			catch (Exception exception)
			{
				committed = false;
				error = new SystemError(0) { Origin = exception };
			}
			duration.Stop();
			// Raised for every commit, failed or not; the handlers below run only on failure.
			CommitDuration?.Invoke(duration);

			if (committed)
				return;
			foreach (var callback in callbacks)
			{
				try
				{
					callback?.Invoke(error);
				}
				catch (Exception exception)
				{
					// One handler's exception is logged, and the remaining handlers still run.
					m_logger?.TraceError(exception, "Entity commit error handler failed: {0}", exception.Message);
				}
			}
		}
	}
}
