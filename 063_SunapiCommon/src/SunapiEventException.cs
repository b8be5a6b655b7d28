using System;

namespace SunapiCommon
{
    /// <summary>
    /// Defines an exception that is attached to a client to make sure the ExceptionThrown event is coming from this client.
    /// A new client can be made and this exception would otherwise be thrown by the first client.
    /// </summary>
    internal class SunapiEventException : Exception
    {
        /// <summary>
        /// Gets or sets the web client
        /// </summary>
        public SunapiWebClient Client { get; set; }

        /// <summary>
        /// Gets or sets the exception that might have been thrown
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Initializes a new instance of the SunapiEventException class
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="innerException">The inner exception</param>
        /// <param name="client">The associated web client</param>
        public SunapiEventException(string message, Exception innerException, SunapiWebClient client) : base(message, innerException)
        {
            // The client identifies which connection produced the error; RestartEventStream
            // compares it by reference with the current client.
            Client = client;
        }
    }
}
