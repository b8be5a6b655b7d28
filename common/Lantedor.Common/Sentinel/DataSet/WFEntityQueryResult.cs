// Written from its callers in 049 (the browser items and views that end an entity query).
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>
    /// The ids an asynchronous entity query found, as its End call returns them.
    /// </summary>
    public class WFEntityQueryResult : EntityQueryResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WFEntityQueryResult"/> class.
        /// </summary>
        public WFEntityQueryResult(IEnumerable<Guid> results)
            : base(results)
        {
        }

        /// <summary>
        /// Gets the number of entities found.
        /// </summary>
        public int ResultCount => Results.Count;

        /// <summary>False when the query failed (040's access report then stops).</summary>
        public bool Successful { get; set; } = true;
    }
}
