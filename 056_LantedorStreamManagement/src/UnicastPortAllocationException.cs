using System;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Exception thrown when allocation failed.
    /// </summary>
    sealed class UnicastPortAllocationException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnicastPortAllocationException" /> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        internal UnicastPortAllocationException(string message)
            : base(message)
        {
        }
        #endregion
    }
}
