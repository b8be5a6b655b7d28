using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// Written from its callers (040's troubleshooter report: who may pass an access point at a time). The access rules
// that name the access point or its group and whose schedule covers the time are read: the cardholders a granting
// rule applies to have access, unless a denying rule applies to them too.
namespace Lantedor.Platform.Common.Core.Troubleshooter
{
    public static class TroubleshooterHelper
    {
        public static ICollection<Guid> GetWhoHasAccess(IDatastoreProxy proxy, Guid accessPoint, DateTime timestamp, int maxResultCount)
        {
            var point = proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
            var targets = new HashSet<Guid> { accessPoint };
            if (point != null && point.GetParentAPG() != Guid.Empty)
                targets.Add(point.GetParentAPG());

            var granted = new HashSet<Guid>();
            var denied = new HashSet<Guid>();
            foreach (Guid ruleGuid in proxy.EntityManager.GetEntityList(EntityType.AccessRule))
            {
                var rule = proxy.EntityManager.GetEntity<IBOAccessPointRule>(ruleGuid);
                if (rule == null || rule.AccessPoint == null || !rule.AccessPoint.Any(targets.Contains))
                    continue;
                var schedule = rule.Schedule == Guid.Empty ? null : proxy.EntityManager.GetEntity<IBOSchedule>(rule.Schedule);
                if (schedule != null && !CoverageSerializer.Deserialize(schedule.XmlData).IsTimeCovered(timestamp))
                    continue;
                (rule.Positive ? granted : denied).UnionWith(rule.GetAllCardholder(true));
            }

            var result = granted.Where(cardholder => !denied.Contains(cardholder)).ToList();
            if (result.Count > maxResultCount)
                throw new TooManyResultsException(result.Take(maxResultCount).ToList());
            return result;
        }

        /// <summary>More cardholders have access than the caller asked for; the first ones are kept.</summary>
        public class TooManyResultsException : Exception
        {
            public TooManyResultsException(ICollection<Guid> partialResults)
                : base("Too many results.")
            {
                PartialResults = partialResults;
            }

            public ICollection<Guid> PartialResults { get; private set; }
        }
    }
}
