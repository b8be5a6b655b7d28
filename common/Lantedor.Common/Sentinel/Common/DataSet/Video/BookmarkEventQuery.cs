using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.Video
{
    /// <summary>Asks the archivers for the bookmarks of entities over a time range.</summary>
    public class BookmarkEventQuery : IReportQuery, IQuery
    {
        public BookmarkEventQuery(bool includeEncrypted)
        {
            IncludeEncrypted = includeEncrypted;
        }

        public bool IncludeEncrypted { get; }

        public Lantedor.Synergis.Common.Enumerations.ReportQueryType ReportQueryType => Lantedor.Synergis.Common.Enumerations.ReportQueryType.VideoEvent;

        public Guid UniqueId { get; } = Guid.NewGuid();

        public Dictionary<Guid, EntityType> Entities { get; } = new Dictionary<Guid, EntityType>();

        public SortingOption SortOrder { get; set; }

        public DataRange<DateTime> TimeRange { get; set; }

        public void AddEntityToQuery(Guid entity, EntityType type)
        {
            Entities[entity] = type;
        }

        /// <summary>The step, in seconds, the bookmarks are grouped by (one per step at most).</summary>
        public int Precision { get; set; }
    }
}
