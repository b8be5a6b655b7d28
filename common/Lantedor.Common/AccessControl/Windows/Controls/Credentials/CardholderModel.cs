// Written from its callers (040's cardholder status report shows where and when a cardholder was last let in).
using System;
using System.Linq;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    public class CardholderModel
    {
        /// <summary>"Area (time)" of the area the cardholder last entered, from the areas' people counts; empty when none counts the cardholder.</summary>
        public static string GetLastAccessInformation(IDatastoreProxy proxy, IBOCardholder cardholder)
        {
            var last = proxy.EntityManager.GetEntityList(EntityType.Area)
                .Select(id => proxy.EntityManager.GetEntity<TBOArea>(id))
                .Where(area => area != null && area.PeopleCount != null)
                .SelectMany(area => area.PeopleCount.Where(record => record.Cardholder == cardholder.EntityGuid).Select(record => new { area, record }))
                .OrderByDescending(entry => entry.record.LastAccess)
                .FirstOrDefault();
            return last == null ? string.Empty : string.Format("{0} ({1})", last.area.Name, last.record.LastAccess.ToLocalTime());
        }
    }
}
