/*
 * Adds columns derived from the cardholder to the area activity result table. When the merge
 * reaches the CardholderGuid column, MergeAssociatedColumns adds a MemberOf column. If the owning
 * AreaActivityReport has security clearance available, it also adds a SecurityClearance column,
 * then fills both row by row. PrefetchCardholders first starts one batched entity query for every
 * cardholder found in that column. GetMembershipInfo then turns each cardholder's parent groups
 * into a comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Result to the area activity report
    /// </summary>
    public class AreaActivityReportResult : AccessPointGroupActivityReportResult
    {
        #region Protected Methods
        /// <summary>
        /// Merges the associated columns.
        /// </summary>
        /// <param name="dataTable">The wrapped data table.</param>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The base merge runs first and its return value is passed back unchanged. Only the
            // CardholderGuid column triggers the extra work below.
            var mergedColumn = base.MergeAssociatedColumns(dataTable, dataColumn);

            switch (dataColumn.ColumnName)
            {
                case "CardholderGuid":
                    {
                        var memberOfInfo = InsertColumn(dataTable, "MemberOf", typeof(string));
                        DataColumn accessPermLevelInfo = null;
                        AreaActivityReport currentReport = Report as AreaActivityReport;
                        // If Report is absent or is not an AreaActivityReport, no
                        // SecurityClearance column is added and only MemberOf is filled.
                        if(currentReport != null && currentReport.IsSecurityClearanceAvailable)
                        {
                            accessPermLevelInfo = InsertColumn(dataTable, "SecurityClearance", typeof(int));
                        }
                        // The batched query for all cardholders in the column is started before
                        // the row loop that looks each of them up.
                        PrefetchCardholders(dataTable, dataColumn);
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            var column = dataRow[dataColumn.Ordinal];
                            // Cells that do not hold a GUID, such as DBNull, are skipped and leave
                            // the new columns empty.
                            if (column is Guid)
                            {
                                Guid cardholderId = (Guid)column;
                                // Update the concatenated member of infos of the current row
                                dataRow[memberOfInfo.Ordinal] = GetMembershipInfo(cardholderId);
                                if (accessPermLevelInfo != null)
                                {
                                    // The clearance comes from the cardholder's
                                    // AccessPermissionLevel. If the cardholder cannot be resolved,
                                    // the cell stays empty.
                                    var cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderId);
                                    if (cardholder != null)
                                    {
                                        dataRow[accessPermLevelInfo.Ordinal] = cardholder.AccessPermissionLevel;
                                    }
                                }
                            }
                        }
                        break;
                    }
            }

            return mergedColumn;
        }
        #endregion
        #region Private Methods

        private string GetMembershipInfo(Guid cardholderId)
        {
            var memberOf = new StringBuilder();

            var cardholder = GetSecureEntity<IBOCardholder>(cardholderId);

            // An unresolved cardholder yields an empty string rather than null.
            if (cardholder == null)
            {
                return string.Empty;
            }

            List<Guid> pareCardholders = new List<Guid>();
            // GetAllParents fills the list with parent GUIDs, and only those that resolve as
            // cardholder groups are named. For example, parents that resolve to groups named A and
            // B, plus one entity that is not a group, give "A, B".
            cardholder.GetAllParents(ref pareCardholders);

            foreach (var cardholderGuid in pareCardholders)
            {
                var cardholderGroup = GetSecureEntity<IBOCardholderGroup>(cardholderGuid);

                if (cardholderGroup != null)
                {
                    if (memberOf.Length > 0)
                    {
                        memberOf.Append(", ");
                    }

                    memberOf.Append(cardholderGroup.Name);
                }
            }

            return memberOf.ToString();
        }

        private void PrefetchCardholders(DataTable dataTable, DataColumn dataColumn)
        {
            const ValidFlags NecessaryFlagsForActivityReport = ValidFlags.Standard;

            var guidQuery = new EntityGuidQuery();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                var column = dataRow[dataColumn.Ordinal];
                if (column is Guid)
                {
                    Guid cardholderId = (Guid)column;

                    var cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderId);

                    // Only cardholders the entity manager can resolve are added, each requested
                    // with the Standard flags. A cardholder that appears on several rows is added
                    // once per row.
                    if (cardholder != null)
                        guidQuery.AddQuery(cardholder.EntityGuid, cardholder.Type, NecessaryFlagsForActivityReport);
                }
            }
            // The query is only begun here; this method does not wait for it to finish.
            Proxy.EntityManager.BeginEntityQuery(guidQuery);
        }

        #endregion
    }
}
