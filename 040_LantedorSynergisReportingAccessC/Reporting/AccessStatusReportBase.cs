// Written from its callers: 040's cardholder and credential status reports (and the management reports on them).
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>A report listing cardholders or credentials with their access status.</summary>
    public abstract class AccessStatusReportBase : AccessControlReport
    {
        /// <summary>Ends the report's entity page query: one row per entity found, its id in a Guid column (the credential status report's rows).</summary>
        protected override void OnProxyEntityQueryCompleted(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityQueryCompletedEventArgs args)
        {
            var dataTable = new System.Data.DataTable();
            dataTable.Columns.Add("Guid", typeof(System.Guid));
            foreach (var entityGuid in args.Result)
            {
                dataTable.Rows.Add(entityGuid);
            }

            ArrangeDataTableFromEntityPageQuery(args.UniqueId, args.Success, args.Error, dataTable);
        }

        /// <summary>
        /// Ends the entity page query of that cookie: its rows (one entity a row) are merged into the result, or its error
        /// is raised; either way the report completes. The answer of another query is left alone.
        /// </summary>
        protected void ArrangeDataTableFromEntityPageQuery(int cookie, bool success, Lantedor.Synergis.Common.SystemError error, System.Data.DataTable dataTable, bool disposeDataTable = true)
        {
            if (!VerifyCookie(cookie))
            {
                return;
            }

            if (success)
            {
                Result.MergeResult(dataTable);
                OnDataReceived(new DataReceivedEventArgs());
            }
            else
            {
                ThrowError(new ReportQueryError(Lantedor.Sentinel.Common.Config.Enumerations.ReportError.QueryError,
                    error == null ? string.Empty : error.ExceptionMessage ?? Lantedor.Sentinel.Resources.TLanguage.GetString(error.ResourceId)));
            }

            if (disposeDataTable)
            {
                dataTable.Dispose();
            }

            OnCompleted();
        }
    }
}
