using Lantedor.IntrusionDetection.Ddk.AccessControl;
using System;
using System.Collections.ObjectModel;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the abstraction of a cardholder group.
    /// </summary>
    public interface ICardholderGroup : IEntity
    {
        /// <summary>
        /// Gets a list of cardholder ids associated with this group.
        /// </summary>
        ReadOnlyCollection<Guid> Members { get; }

        /// <summary>
        /// Adds a cardholder to this cardholder group.
        /// </summary>
        void AddMember(Guid cardholder);

        /// <summary>
        /// Removes the specified cardholder id from this group.
        /// </summary>
        /// <returns>True if <see cref="ICardholder"/> is found in member list, false otherwise.</returns>
        bool RemoveCardholder(Guid cardholder);
    }
}
