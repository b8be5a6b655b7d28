/*
 * Lets callers await work queued on an IThreadPool. A TaskCompletionSource takes the work's result
 * or its exception. The untyped overload wraps its work so that it returns true.
 */
using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Tools
{
	public static class ThreadPoolExtensionMethods
	{
		public static async Task QueueWorkItemAndWaitAsync(this IThreadPool threadPool, Func<Task> work)
		{
			await QueueWorkItemAndWaitAsync(threadPool, async () =>
			{
				await work();
				return true;
			});
		}

		public static Task<T> QueueWorkItemAndWaitAsync<T>(this IThreadPool threadPool, Func<Task<T>> work)
		{
			var tcs = new TaskCompletionSource<T>();

			threadPool.QueueWorkItem(async () =>
			{
				try
				{
					tcs.SetResult(await work());
				}
				catch (Exception ex)
				{
					tcs.SetException(ex);
				}
			});

			return tcs.Task;
		}
	}
}
