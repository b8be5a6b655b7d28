using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Lantedor.IntrusionDetection.Ddk.AccessControl;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the abstraction of a cardholder entity.
    /// </summary>
    public interface ICardholder : IEntity
    {
        /// <summary>
        /// Gets or sets the cardholder first name.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the cardholder last name.
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Sets the cardholder picture.
        /// </summary>
        /// <remarks>Maximum allowed is 120 pixels.</remarks>
        void SetPicture(Image picture);

        /// <summary>
        /// Gets a list of cardholder group ids associated with cardholder.
        /// </summary>
        ReadOnlyCollection<Guid> CardholderGroups { get; }

        /// <summary>
        /// Gets or sets the cardholder expiration date.
        /// </summary>
        DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets the cardholder current state.
        /// </summary>
        CardholderState State { get; }

        /// <summary>
        /// Gets a list of credential ids associated with cardholder.
        /// </summary>
        ReadOnlyCollection<Guid> Credentials { get; }

        /// <summary>
        /// Adds a cardholder group to this cardholder.
        /// </summary>
        void AddCardholderGroup(Guid group);

        /// <summary>
        /// Removes the specified cardholder group id from this cardholder.
        /// </summary>
        /// <returns>True if group is found in member list, false otherwise.</returns>
        bool RemoveCardholderGroup(Guid group);

        /// <summary>
        /// Adds credential guid to this cardholder.
        /// </summary>
        void AddCredential(Guid credential);

        /// <summary>
        /// Removes the specified credential guid from this cardholder.
        /// </summary>
        void RemoveCredential(Guid credential);

        /// <summary>
        /// Gets the active credentials of this cardholder.
        /// </summary>
        IList<ICredential> GetActiveCredentials();
    }
}
