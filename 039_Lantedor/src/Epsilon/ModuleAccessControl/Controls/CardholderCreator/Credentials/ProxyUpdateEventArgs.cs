namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event arguments of CredentialProxyUpdated.
    /// </summary>
    public class ProxyUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message resource Id.
        /// </summary>
        public int MessageResourceId { get; private set; }

        /// <summary>
        /// Gets the relate credentials.
        /// </summary>
        public IList<string> RelatedCredentials { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyUpdateEventArgs" /> class.
        /// </summary>
        /// <param name="messageResourceId">The message resource identifier.</param>
        /// <param name="relatedCredentials">The owner of credential.</param>
        internal ProxyUpdateEventArgs(int messageResourceId, IList<string> relatedCredentials)
        {
            // Both values are stored as given; a null list is not checked here, so handlers must
            // allow for it.
            MessageResourceId = messageResourceId;
            // The list is kept by reference, so later changes by the caller show through to
            // handlers.
            RelatedCredentials = relatedCredentials;
        }
    }
}
