/*
 * Wraps a value that is already available as an IAsyncResult that always reports completion, both
 * synchronously and overall, exposing the value through both Data and AsyncState.
 */
using System;
using System.Threading;

namespace UnitDriverCommon
{
	public class CompletedAsyncResult<T> : IAsyncResult
	{
		private T data;

		public object AsyncState
		{
			get { return data; }
		}

		public WaitHandle AsyncWaitHandle
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public bool CompletedSynchronously
		{
			get { return true; }
		}

		public T Data
		{
			get { return data; }
		}

		public bool IsCompleted
		{
			get { return true; }
		}

		public CompletedAsyncResult(T data)
		{
			this.data = data;
		}
	}
}
