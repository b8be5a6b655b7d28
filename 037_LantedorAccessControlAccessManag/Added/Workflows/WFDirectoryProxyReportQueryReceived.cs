using System;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// A report query routed to the role. The role's reports are read from its activity-log
    /// database (the reporting subsystem); none of the queries routed here names a report the role
    /// builds, so the workflow tells the query's source that the role has answered with no rows.
    /// </summary>
    public class WFDirectoryProxyReportQueryReceived
    {
        private readonly IReportQuery m_query;
        private readonly IDatastoreProxy m_proxy;
        private readonly ILogger m_logger;
        private readonly int m_uniqueId;
        private readonly Guid m_querySource;
        private readonly Guid m_role;

        public WFDirectoryProxyReportQueryReceived(IReportQuery query, IDatastoreProxy proxy, ILogger logger, AccessControlHostService host,
            int uniqueId, Guid querySource, Guid role)
        {
            m_query = query;
            m_proxy = proxy;
            m_logger = logger;
            m_uniqueId = uniqueId;
            m_querySource = querySource;
            m_role = role;
        }

        public Task Execute()
        {
            m_logger.TraceDebug("Report query {0} ({1}) from {2}: no report of this role matches.", m_uniqueId, m_query.GetType().Name, m_querySource);
            m_proxy.ReportManager.SendQueryCompleted(m_uniqueId, m_querySource, m_role, true, ReportError.Success, string.Empty, 0);
            return Task.CompletedTask;
        }
    }
}
