/*
 * Looks up an area through the datastore proxy's entity manager and returns its people-count
 * records for one cardholder, or an empty sequence when the area is not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.Domain.Strategies;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.AccessManager.Services.HistoryServices
{
	public class AreaCardholderPositionTrackingServiceFromProxy : IAreaCardholderPositionTrackingService
	{
		private readonly IDatastoreProxy m_proxy;

		public AreaCardholderPositionTrackingServiceFromProxy(IDatastoreProxy proxy)
		{
			m_proxy = proxy;
		}

		public IEnumerable<PeopleCountRecord> GetRecords(Guid area, Guid cardholder)
		{
			var entity = m_proxy.EntityManager.GetEntity<IBOArea>(area);
			if (entity == null)
				return Enumerable.Empty<PeopleCountRecord>();
			// The filter is deferred, so the area's records are only read when the caller
			// enumerates the result.
			return entity.PeopleCount.Where(record => record.Cardholder == cardholder);
		}
	}
}
