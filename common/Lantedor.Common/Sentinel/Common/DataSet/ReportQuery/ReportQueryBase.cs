using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

// Written from the callers of the access-control report queries (040's reports): what every one of them carries,
// the entities it is about, the time range, the result cap and whether times are the devices' own.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public abstract class ReportQueryBase : IReportQuery, IQuery
    {
        protected ReportQueryBase(ReportQueryType type, bool convertUsingDeviceTimeZone)
        {
            ReportQueryType = type;
            ConvertUsingDeviceTimeZone = convertUsingDeviceTimeZone;
        }

        public ReportQueryType ReportQueryType { get; private set; }

        public Guid UniqueId { get; } = Guid.NewGuid();

        /// <summary>True when times are given and shown in each device's time zone.</summary>
        public bool ConvertUsingDeviceTimeZone { get; private set; }

        public int MaxResultsCount { get; set; }

        public DataRange<DateTime> TimeRange { get; set; }

        /// <summary>The entities the query is about, by id.</summary>
        public Dictionary<Guid, EntityType> QueryEntities { get; } = new Dictionary<Guid, EntityType>();

        public void AddEntityToQuery(Guid entity, EntityType type)
        {
            QueryEntities[entity] = type;
        }
    }
}
