/*
 * Chains continuations onto tasks so that the next step runs only when the previous task ran to
 * completion; if the previous task faulted or was canceled, the returned task faults instead. The
 * overloads cover tasks with or without a result, and continuations that return nothing, a value
 * or another task.
 */
using System;
using System.Threading.Tasks;

namespace Lantedor.StreamManagement.Role.Common
{
	public static class TaskExtension
	{
		public static Task Next(this Task theTask, Action continuationAction)
		{
			return theTask.ContinueWith(task =>
			{
				if (theTask.Status != TaskStatus.RanToCompletion)
				{
					// Throws the previous task's AggregateException, which the returned task wraps
					// again. A canceled task has no Exception, so a generic one is thrown, and the
					// returned task faults rather than being canceled.
					throw task.Exception ?? new Exception("The task could not be completed");
				}

				continuationAction();
			});
		}

		public static Task<TOutput> Next<TOutput>(this Task theTask, Func<TOutput> continuationAction)
		{
			return theTask.ContinueWith(task =>
				{
					if (theTask.Status != TaskStatus.RanToCompletion)
					{
						throw task.Exception ?? new Exception("The task could not be completed");
					}

					return continuationAction();
				});
		}

		public static Task Next<TInput>(this Task<TInput> theTask, Action<TInput> continuationAction)
		{
			return theTask.ContinueWith(task =>
			{
				if (theTask.Status != TaskStatus.RanToCompletion)
				{
					throw task.Exception ?? new Exception("The task could not be completed");
				}

				continuationAction(task.Result);
			});
		}

		public static Task<TOutput> Next<TInput, TOutput>(this Task<TInput> theTask, Func<TInput, TOutput> continuationAction)
		{
			return theTask.ContinueWith(task =>
				{
					if (theTask.Status != TaskStatus.RanToCompletion)
					{
						throw task.Exception ?? new Exception("The task could not be completed");
					}

					return continuationAction(task.Result);
				});
		}

		public static Task<TOutput> Next<TInput, TOutput>(this Task<TInput> theTask, Func<TInput, Task<TOutput>> continuationAction)
		{
			return theTask.ContinueWith<Task<TOutput>>(task =>
			{
				if (theTask.Status != TaskStatus.RanToCompletion)
				{
					throw task.Exception ?? new Exception("The task could not be completed");
				}

				// Unwrap makes the returned task finish when the task from the continuation
				// finishes, not as soon as the continuation returns it.
				return continuationAction(task.Result);
			}).Unwrap();
		}
	}
}
