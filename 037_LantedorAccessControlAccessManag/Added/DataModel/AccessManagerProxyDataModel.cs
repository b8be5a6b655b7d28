using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// The access-control data a unit's card database is built from, read from the Directory: the
    /// active credentials assigned to a cardholder. The Directory's credential gives its card as
    /// its UniqueID ("card number in text", or "facility:card"); a credential whose UniqueID is no
    /// card number is left out.
    /// </summary>
    public class AccessManagerProxyDataModel : IAccessControlDataModel
    {
        private readonly IDatastoreProxy m_proxy;

        public AccessManagerProxyDataModel(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
        }

        public IList<UnitCredential> GetCredentials(Guid unitGuid)
        {
            var credentials = new List<UnitCredential>();
            foreach (var guid in m_proxy.EntityManager.GetEntityList(EntityType.Credential))
            {
                var credential = m_proxy.EntityManager.GetEntity<IBOCredential>(guid);
                if (credential == null || credential.Cardholder == Guid.Empty || credential.AccessStatus != AccessStatus.Active)
                    continue;
                var parts = (credential.UniqueID ?? string.Empty).Split(':');
                int facility = 0;
                long card;
                if (parts.Length > 2 || (parts.Length == 2 && !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out facility))
                    || !long.TryParse(parts[parts.Length - 1], NumberStyles.None, CultureInfo.InvariantCulture, out card))
                    continue;
                credentials.Add(new UnitCredential(credential.Cardholder, credential.EntityGuid, facility, card));
            }
            return credentials;
        }
    }
}
