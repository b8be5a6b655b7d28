using System;
using System.Collections.Generic;
using System.Linq;

using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

namespace Lantedor.ParkingManagement.Query
{
    /// <summary>
    /// Class that handles splitting large IParkingReportPlateFilterQueries
    /// </summary>
    public class ParkingQuerySplitter
    {
        private const int DefaultSplitStep = 1000;

        private bool ReadIdsRemain
        {
            // The index only moves forward, so once every read id has been handed out the splitter
            // stays exhausted.
            get { return m_currentSplitIndex < m_readIds.Count; }
        }

        private readonly int m_maxResultsCount;
        private readonly IParkingReportPlateFilterQuery m_originalQuery;
        private readonly List<long> m_readIds;
        private readonly int m_splitAmount;
        private int m_currentSplitIndex;

        #region Construction

        /// <summary>
        /// Create a new query splitter based on an original query
        /// and the default split amount.
        /// </summary>
        /// <param name="platerFilterQuery">Original query</param>
        public ParkingQuerySplitter(IParkingReportPlateFilterQuery platerFilterQuery) :
            this(platerFilterQuery, DefaultSplitStep)
        {
        }

        /// <summary>
        /// Create a new query splitter based on an original query
        /// and an amount split.
        /// </summary>
        /// <param name="platerFilterQuery">Original query</param>
        /// <param name="splitAmount">How many read ids should be in each split.</param>
        public ParkingQuerySplitter(IParkingReportPlateFilterQuery platerFilterQuery, int splitAmount)
        {
            Guard.ArgumentNotNull(platerFilterQuery, nameof(platerFilterQuery));
            if (splitAmount < 1)
            {
                throw new ArgumentException($"{splitAmount} must be at least 1");
            }
            m_originalQuery = platerFilterQuery;
            // The limit is captured once here. Later changes to the original query's
            // MaxResultsCount are not seen.
            m_maxResultsCount = m_originalQuery.MaxResultsCount;
            m_splitAmount = splitAmount;
            // A null read id list is treated as empty, so HasNextQuery is false from the start and
            // no partial query is produced.
            m_readIds = m_originalQuery.ReadIds?.ToList() ?? new List<long>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get a new query with a subset of the original query's read ids.
        /// </summary>
        /// <param name="currentResultCount">The overall number of results in the query result so far. Used to adjust
        /// <see cref="IQuery.MaxResultsCount"/> of the returned query.</param>
        /// <returns>Partial query with a subset of the read ids in the original query.</returns>
        public IParkingReportPlateFilterQuery GetNextPartialQuery(int currentResultCount)
        {
            if (!HasNextQuery(currentResultCount))
            {
                return null;
            }

            // The last batch may be smaller than the split amount. For example, 2500 ids with a
            // step of 1000 give batches of 1000, 1000 and 500.
            int count = Math.Min(m_splitAmount, m_readIds.Count - m_currentSplitIndex);
            List<long> splitList = m_readIds.GetRange(m_currentSplitIndex, count);
            m_currentSplitIndex += count;

            // The original query must also implement IParkingZoneReportQuery, otherwise this cast
            // throws. Each batch is a clone that differs only in its read ids and limit.
            IParkingReportPlateFilterQuery newQuery = (IParkingReportPlateFilterQuery)((IParkingZoneReportQuery)m_originalQuery).Clone();
            newQuery.ReadIds = splitList;
            // A positive limit is reduced by the results already gathered. For example, a limit of
            // 500 with 320 results so far gives 180. A limit of zero or below is copied unchanged
            // by the clone.
            if (m_maxResultsCount > 0)
            {
                newQuery.MaxResultsCount = m_maxResultsCount - currentResultCount;
            }

            return newQuery;
        }

        /// <summary>
        /// Whether or not there is any query split remaining.
        /// </summary>
        /// <param name="currentResultCount">The overall number of results in the query result so far.</param>
        /// <returns>Whether or not there is an additional query to be run.</returns>
        public bool HasNextQuery(int currentResultCount)
        {
            // A negative limit means no limit. A limit of zero makes this false, so it stops
            // splitting even though GetNextPartialQuery treats zero as no limit.
            return ReadIdsRemain && (m_maxResultsCount < 0 || currentResultCount < m_maxResultsCount);
        }

        #endregion
    }
}
