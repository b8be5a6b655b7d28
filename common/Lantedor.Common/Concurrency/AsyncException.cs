using System;

namespace Lantedor.Concurrency
{
    /// <summary>A failure of an asynchronous step, carried to whoever waits for it as the inner exception.</summary>
    public class AsyncException : Exception
    {
        public AsyncException(Exception innerException)
            : base(innerException == null ? "An asynchronous operation failed." : innerException.Message, innerException)
        {
        }
    }
}
