using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

// Written from the callers of the access-control report queries (040's reports): what every one of them carries,
// the entities it is about (or the groups to expand into them), the events, credentials and custom field values it
// filters on, the roles that answer it, the time range, the result cap and whether times are the devices' own.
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
        public Dictionary<Guid, ReportQueryData> QueryEntities { get; } = new Dictionary<Guid, ReportQueryData>();

        public void AddEntityToQuery(Guid entity, EntityType type)
        {
            QueryEntities[entity] = new ReportQueryData(entity, type);
        }

        /// <summary>The event types asked for; empty for all.</summary>
        public Collection<EventTypeData> Events { get; set; } = new Collection<EventTypeData>();

        public List<CustomFieldFilterValue> CustomFields { get; } = new List<CustomFieldFilterValue>();

        /// <summary>The roles the query is sent to; empty for every role that answers it.</summary>
        public List<Guid> TargetRoles { get; } = new List<Guid>();

        /// <summary>Credential codes matched (SQL LIKE patterns).</summary>
        public List<string> CredentialUniqueID { get; } = new List<string>();

        /// <summary>Card formats the credentials must be of.</summary>
        public List<Guid> CredentialFormatType { get; } = new List<Guid>();

        /// <summary>Groups whose members the answering role expands into the query's entities, and those it leaves out.</summary>
        public List<Guid> IncludedExpansionEntities { get; } = new List<Guid>();

        public List<Guid> ExcludedExpansionEntities { get; } = new List<Guid>();

        public void SetExpansion(IEnumerable<Guid> included, IEnumerable<Guid> excluded)
        {
            IncludedExpansionEntities.Clear();
            IncludedExpansionEntities.AddRange(included ?? new Guid[0]);
            ExcludedExpansionEntities.Clear();
            ExcludedExpansionEntities.AddRange(excluded ?? new Guid[0]);
        }

        /// <summary>An entity the query is about (054's archive transfer queries name them so).</summary>
        public class ReportQueryData
        {
            public ReportQueryData(Guid entityGuid, EntityType entityType)
            {
                EntityGuid = entityGuid;
                EntityType = entityType;
            }

            public Guid EntityGuid { get; }
            public EntityType EntityType { get; }
        }
    }
}
