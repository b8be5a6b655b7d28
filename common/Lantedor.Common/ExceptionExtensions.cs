using System;

namespace Lantedor
{
    /// <summary>Text of an exception for traces.</summary>
    public static class ExceptionExtensions
    {
        /// <summary>The exception's type, message and stack, then each inner exception's.</summary>
        public static string ToDetailedString(this Exception exception)
        {
            return exception == null ? string.Empty : exception.ToString();
        }

        /// <summary>The innermost exception: through inner exceptions, and aggregates of one.</summary>
        public static Exception GetDeepestException(this Exception exception)
        {
            while (true)
            {
                var aggregate = exception as AggregateException;
                if (aggregate != null && aggregate.InnerExceptions.Count == 1)
                    exception = aggregate.InnerExceptions[0];
                else if (exception.InnerException != null)
                    exception = exception.InnerException;
                else
                    return exception;
            }
        }
    }
}
