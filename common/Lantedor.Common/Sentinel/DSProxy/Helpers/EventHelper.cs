using System;
using System.Linq;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// Written from its callers (040's door activity and access rule reports show the access point of an event).
namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class EventHelper
    {
        /// <summary>The access point's name, after the name of the entity it belongs to ("Door 1 - Reader in"); empty when unknown.</summary>
        public static string GetAccessPointInfo(IDatastoreProxy proxy, Guid accessPointGuid)
        {
            var accessPoint = proxy.EntityManager.GetEntity<IBOEntity>(accessPointGuid);
            if (accessPoint == null)
                return string.Empty;
            var parentGuid = accessPoint.Parents == null ? Guid.Empty : accessPoint.Parents.FirstOrDefault();
            var parent = parentGuid == Guid.Empty ? null : proxy.EntityManager.GetEntity<IBOEntity>(parentGuid);
            return parent == null ? accessPoint.Name : parent.Name + " - " + accessPoint.Name;
        }
    }
}
