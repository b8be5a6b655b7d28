/*
 * Collects rows from partial AutoVuDataSet results into one set and caps it at a maximum row
 * count. The query type picks which table is counted: summary reports count ParkingZoneActivities,
 * and all other types count ParkingSessions. Callers merge each batch with MergePartialResult.
 * GetResultSet then trims rows past the cap from the stored set itself, so the trim carries over
 * to later calls.
 */
namespace Lantedor.ParkingManagement.Query
{
    using System.Linq;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Synergis.Common.Enumerations;

    public class ParkingQueryBatcher
    {
        private AutoVuDataSet m_resultSet;
        private int m_maxResults;
        private ReportQueryType m_queryType;

        public ParkingQueryBatcher(ReportQueryType queryType, int maxResults)
        {
            this.m_queryType = queryType;
            this.m_maxResults = maxResults;
            this.m_resultSet = new AutoVuDataSet();
        }

        public int MaxResultsCount => m_maxResults;

        public ReportQueryType QueryType => m_queryType;

        public int ResultsCount => QueryType == ReportQueryType.ParkingSummaryReport ? m_resultSet.ParkingZoneActivities.Count : m_resultSet.ParkingSessions.Count;

        public AutoVuDataSet GetResultSet()
        {
            // A maxResults of zero or less means no limit, so every row is returned as is.
            if (m_maxResults <= 0 || ResultsCount <= m_maxResults)
            {
                return m_resultSet;
            }

            if (QueryType == ReportQueryType.ParkingSummaryReport)
            {
                // Rows past the cap are copied to a list first, so the table is not changed while
                // Skip enumerates it. With a cap of 100 and 130 rows, the last 30 are removed.
                m_resultSet.ParkingZoneActivities.Skip(MaxResultsCount).ToList().ForEach(r => m_resultSet.ParkingZoneActivities.RemoveParkingZoneActivitiesRow(r));
            }
            else
            {
                m_resultSet.ParkingSessions.Skip(MaxResultsCount).ToList().ForEach(r => m_resultSet.ParkingSessions.RemoveParkingSessionsRow(r));
            }

            m_resultSet.AcceptChanges();

            return m_resultSet;
        }

        public void MergePartialResult(AutoVuDataSet partialResult)
        {
            if(partialResult == null)
            {
                return;
            }

            // While the counted table is still empty, the partial set replaces the stored set
            // instead of being merged into it.
            if(ResultsCount == 0)
            {
                m_resultSet = partialResult;
                return;
            }

            if (partialResult.ParkingSessions.Any())
            {
                m_resultSet.ParkingSessions.Merge(partialResult.ParkingSessions);
            }

            if (partialResult.ParkingZoneActivities.Any())
            {
                m_resultSet.ParkingZoneActivities.Merge(partialResult.ParkingZoneActivities);
            }

            m_resultSet.AcceptChanges();
        }
    }
}
