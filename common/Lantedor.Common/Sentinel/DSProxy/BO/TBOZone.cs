using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's reading of a zone entity.</summary>
    public static class TBOZone
    {
        /// <summary>How the zone works; ServerManaged when the zone is not known or says nothing.</summary>
        public static ZoneWorkingBehavior GetZoneWorkingBehavior(Guid zone, IDatastoreProxy proxy)
        {
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(zone) as IBOZone;
            return entity?.WorkingBehavior ?? ZoneWorkingBehavior.ServerManaged;
        }
    }

}
