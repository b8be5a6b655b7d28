using System;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Describes an interface to follow the history of an operation
    /// </summary>
    public interface IMediaRouterRequestContext
    {
        /// <summary>
        /// Gets the elapsed time since this object was created
        /// </summary>
        TimeSpan ElapsedTime { get; }

        /// <summary>
        /// Sets the current debug context
        /// </summary>
        /// <param name="message">The message to add</param>
        void AddTrace(string message);

        /// <summary>
        /// Gets the debug trace context
        /// </summary>
        string DebugContext { get; }
    }
}
