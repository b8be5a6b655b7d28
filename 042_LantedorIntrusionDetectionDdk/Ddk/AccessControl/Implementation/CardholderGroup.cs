/*
 * Presents a directory cardholder-group payload as an ICardholderGroup whose members are
 * cardholder Guids. Reads return the payload list through the Entity base's ReadOnly, and
 * additions go through its AddOnce.
 */
using System;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.DSProxy.BO;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>A cardholder group of the directory.</summary>
    internal class CardholderGroup : Entity<TBOCardholderGroup>, ICardholderGroup
    {
        public CardholderGroup(TBOCardholderGroup payload, EntityManager manager) : base(payload, manager, typeof(ICardholderGroup))
        {
        }

        public ReadOnlyCollection<Guid> Members => ReadOnly(Payload.Members);
        public void AddMember(Guid cardholder) => AddOnce(Payload.Members, cardholder);
        /// <summary>
        /// Edits the payload list directly and returns false when the Guid was not a member.
        /// </summary>
        public bool RemoveCardholder(Guid cardholder) => Payload.Members.Remove(cardholder);
    }
}
