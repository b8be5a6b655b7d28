using System;

namespace Lantedor.StreamManagement.Role.EventArgs
{
    /// <summary>Event arguments used when a stream owner reconnects.</summary>
    public class StreamOwnerReconnectedEventArgs : System.EventArgs
    {
        /// <summary>Gets the owner id.</summary>
        public Guid Owner { get; private set; }

        /// <summary>Initializes a new instance of the StreamOwnerReconnectedEventArgs class.</summary>
        /// <param name="owner">The owner.</param>
        public StreamOwnerReconnectedEventArgs(Guid owner)
        {
            // Carries only the id of the owner; no other state is captured.
            Owner = owner;
        }
    }
}
