/*
 * Wraps a value in an IAsyncResult that already reports itself complete and synchronous, so
 * BeginNotify can hand its request straight to EndNotify.
 */
using System;
using System.Threading;

namespace ONVIFUnitDriver.Events
{
    class CompletedAsyncResult<T>: IAsyncResult
    {
        private readonly T _data;

        public CompletedAsyncResult(T data) { _data = data; }

        public T Data { get { return _data; } }

        #region Implementation of IAsyncResult

        /// <summary>
        /// Returns the wrapped data, not a caller-supplied state object.
        /// </summary>
        public object AsyncState { get { return _data; } }

        public WaitHandle AsyncWaitHandle { get { throw new Exception("The method or operation is not implemented."); } }

        public bool CompletedSynchronously { get { return true; } }

        public bool IsCompleted { get { return true; } }

        #endregion
    }
}
