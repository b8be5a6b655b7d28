/*
 * Wraps a directory cardholder payload behind ICardholder. Names and expiration date read and
 * write straight through to the payload, collections come out read-only, and group and credential
 * changes go through methods that edit the payload's lists. Picture storage and credential lookup
 * are left to the EntityManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Lantedor.Sentinel.DSProxy.BO;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>A cardholder of the directory.</summary>
    internal class Cardholder : Entity<TBOCardholder>, ICardholder
    {
        public Cardholder(TBOCardholder payload, EntityManager manager) : base(payload, manager, typeof(ICardholder))
        {
        }

        public string FirstName { get => Payload.FirstName; set => Payload.FirstName = value; }
        public string LastName { get => Payload.LastName; set => Payload.LastName = value; }
        public DateTime? ExpirationDate { get => Payload.ExpirationDate; set => Payload.ExpirationDate = value; }
        public ReadOnlyCollection<Guid> CardholderGroups => ReadOnly(Payload.CardholderGroups);
        public ReadOnlyCollection<Guid> Credentials => ReadOnly(Payload.Credentials);

        public CardholderState State
        {
            get
            {
                CardholderState state;
                // The success flag is not checked, so State is whatever the converter left in the
                // out value.
                EnumerationConverter.TryConvertFromInternal(Payload.AccessStatus, out state);
                return state;
            }
        }

        public void SetPicture(Image picture) => Manager.SetCardholderPicture(this, picture);
        public void AddCardholderGroup(Guid group) => AddOnce(Payload.CardholderGroups, group);
        /// <summary>
        /// Reports whether the group was in the list; RemoveCredential drops that result.
        /// </summary>
        public bool RemoveCardholderGroup(Guid group) => Payload.CardholderGroups.Remove(group);
        public void AddCredential(Guid credential) => AddOnce(Payload.Credentials, credential);
        public void RemoveCredential(Guid credential) => Payload.Credentials.Remove(credential);

        public IList<ICredential> GetActiveCredentials()
        {
            // Works on a copy of the credential ids. Ids that resolve to null are dropped, and
            // only Active credentials are kept.
            return Manager.RetrieveEntity<ICredential>(Payload.Credentials.ToList())
                .Where(credential => credential != null && credential.State == CredentialState.Active).ToList();
        }
    }
}
