using System;
using System.Linq;

using Lantedor.ParkingManagement.Database.Domain.Repository;
using Lantedor.ParkingManagement.Proxy;

namespace Lantedor.ParkingManagement.Query.PreFilters
{
    /// <summary>
    /// This filter removes all the parking zone with deleted entity from a query.
    /// </summary>
    public class PruneDeletedZonesFilter : IParkingQueryModification
    {
        private readonly IParkingManagementProxy m_proxy;

        #region Construction

        /// <summary>
        /// Create a new instance of <see cref="PruneDeletedZonesFilter"/>.
        /// </summary>
        public PruneDeletedZonesFilter(IParkingManagementProxy proxy)
        {
            if (proxy == null)
                throw new ArgumentNullException(nameof(proxy));

            m_proxy = proxy;
        }

        #endregion

        public void Adjust(ParkingReportQuery queryToAdjust)
        {
            if (queryToAdjust == null)
                return;

            // Where is lazy, so each zone's existence is checked against the proxy every time
            // ZoneIds is enumerated, not once here. A null ZoneIds throws.
            queryToAdjust.ZoneIds = queryToAdjust.ZoneIds.Where(id => m_proxy.EntityExist(id));
        }
    }
}
