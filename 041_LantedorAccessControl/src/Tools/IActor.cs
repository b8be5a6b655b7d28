using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Tools
{
    /// <summary>
    /// Interface of SAFE actors.  SAFE -> isolated source of mutation in the system.
    /// Aka only this classe can mutate the underlying state.  Combined with messages.
    /// Only manner to mutate the state....
    /// </summary>
    /// <typeparam name="MessageType">Messages the actor processes.</typeparam>
    /// <typeparam name="StateType">That actor state</typeparam>
    public interface IActor<MessageType, StateType> : IDisposable
    {
        /// <summary>
        /// Enqueues and wait for message to be processed.
        /// </summary>
        /// <param name="message">The message to be sent to actor.</param>
        Task EnqueueAsync(MessageType message);

        /// <summary>
        /// Will enqueue but won't await at all.
        /// </summary>
        /// <param name="message">The message to be sent to actor.</param>
        void Enqueue(MessageType message);
    }
}
