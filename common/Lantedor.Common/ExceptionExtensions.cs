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
    }
}
