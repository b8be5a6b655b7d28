// Written from its caller in 054 (the camera timeline provider).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.Video
{
    /// <summary>Asks the archivers for the recorded sequences of cameras over a time range.</summary>
    public class SequenceQuery : IReportQuery, IQuery
    {
        public SequenceQuery(bool includeEncrypted)
        {
            IncludeEncrypted = includeEncrypted;
        }

        public bool IncludeEncrypted { get; }

        public ReportQueryType ReportQueryType => ReportQueryType.VideoSequence;

        public Guid UniqueId { get; } = Guid.NewGuid();

        public Dictionary<Guid, EntityType> Entities { get; } = new Dictionary<Guid, EntityType>();

        public SortingOption SortOrder { get; set; }

        public DataRange<DateTime> TimeRange { get; set; }

        /// <summary>The step, in seconds, the answer is grouped by.</summary>
        public int Precision { get; set; }

        /// <summary>The archivers asked (none: every archiver of the cameras).</summary>
        public List<Guid> TargetRoles { get; set; } = new List<Guid>();

        /// <summary>The most sequences answered.</summary>
        public int MaxResultsCount { get; set; }

        public void AddEntityToQuery(Guid entity, EntityType type)
        {
            Entities[entity] = type;
        }
    }
}
