using Lantedor.IntrusionDetection.Ddk.AccessControl;
using System;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the abstraction of a credential entity.
    /// </summary>
    public interface ICredential : IEntity
    {
        /// <summary>
        /// Gets or sets the current state of the credential.
        /// </summary>
        CredentialState State { get; set; }

        /// <summary>
        /// Gets or sets the current credential type.
        /// </summary>
        CredentialType CredentialType { get; set; }

        /// <summary>
        /// Gets or sets the current credential format.
        /// </summary>
        ICredentialFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the guid of the associated cardholder.
        /// </summary>
        Guid Cardholder { get; set; }

        /// <summary>
        /// Gets or sets the unique id of the credential.
        /// </summary>
        string UniqueId { get; set; }

        /// <summary>
        /// Gets or sets the credential expiration date.
        /// </summary>
        DateTime? ExpirationDate { get; set; }
    }
}
