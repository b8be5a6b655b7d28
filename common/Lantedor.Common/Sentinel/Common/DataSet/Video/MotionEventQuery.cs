// Written from its caller in 054 (the camera timeline provider).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.Video
{
    /// <summary>Asks the archivers for the motion found on cameras over a time range, one time per precision step with motion.</summary>
    public class MotionEventQuery : IReportQuery, IQuery
    {
        public MotionEventQuery(bool includeEncrypted)
        {
            IncludeEncrypted = includeEncrypted;
        }

        public bool IncludeEncrypted { get; }

        public ReportQueryType ReportQueryType => ReportQueryType.MotionEvent;

        public Guid UniqueId { get; } = Guid.NewGuid();

        public Dictionary<Guid, EntityType> Entities { get; } = new Dictionary<Guid, EntityType>();

        public SortingOption SortOrder { get; set; }

        public DataRange<DateTime> TimeRange { get; set; }

        /// <summary>The step, in seconds, the answer is grouped by.</summary>
        public int Precision { get; set; }

        public void AddEntityToQuery(Guid entity, EntityType type)
        {
            Entities[entity] = type;
        }
    }
}
