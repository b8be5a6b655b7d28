/*
 * Adds visitor columns to a cardholder-manager result table. After the base merge runs, a column
 * named CardholderGuid triggers four extra columns. Each row's GUID is then looked up as a visitor
 * entity to fill the access status text, the check-in date, the escort-required text and the
 * escort name. The base merge's return value is passed back unchanged.
 */
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Data;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    public class VisitorManagerReportResult :CardholderManagerReportResult
    {
        /// <summary>
        /// Merges associated columns.
        /// </summary>
        /// <param name="dataTable">Data table.</param>
        /// <param name="dataColumn">Data column.</param>
        /// <returns>Result of the base merge.</returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The base merge runs before the visitor columns are inserted. Its result is kept and
            // returned at the end, whatever the visitor lookup below does.
            var result = base.MergeAssociatedColumns(dataTable, dataColumn);

            if (dataColumn.ColumnName == "CardholderGuid")
            {
                var accessStatusColumn = this.InsertColumn(dataTable, "VisitorAccessStatusName", typeof(string));
                var checkinDateColumn = this.InsertColumn(dataTable, VisitorReport.VisitorCheckinDateField, typeof(DateTime));
                var escortColumn = this.InsertColumn(dataTable, VisitorReport.VisitorEscortField, typeof(string));
                var mandatoryEscortColumn = this.InsertColumn(dataTable, "EscortMandatory", typeof(string));

                foreach (DataRow row in dataTable.Rows)
                {
                    var guid = row[dataColumn.Ordinal];

                    // Cells that do not hold a Guid, such as DBNull, are skipped, and their new
                    // columns stay empty. A GUID that does not resolve to a visitor is skipped the
                    // same way.
                    if (guid is Guid)
                    {
                        Guid entityGuid = (Guid)guid;
                        var cardholder = Proxy.EntityManager.GetEntity<IBOVisitor>(entityGuid);

                        if (cardholder != null)
                        {
                            // The access status text comes from the resource id on the enumeration
                            // value's attribute.
                            row[accessStatusColumn.Ordinal] = TLanguage.GetString(cardholder.AccessStatus.GetEnumerationAttribute().ResourceId);
                            row[checkinDateColumn.Ordinal] = cardholder.CheckinDate;
                            // Resource 1739 is used only when an escort is set and MandatoryEscort
                            // is true. A true flag with an empty escort still gives 1740.
                            row[mandatoryEscortColumn.Ordinal] = cardholder.Escort != Guid.Empty && cardholder.MandatoryEscort ? TLanguage.GetString(1739) : TLanguage.GetString(1740);

                            if (cardholder.Escort != Guid.Empty)
                            {
                                // The escort column is left empty when the escort GUID no longer
                                // resolves to an entity.
                                var escort = Proxy.EntityManager.GetEntity<IBOEntity>(cardholder.Escort);
                                if (escort != null)
                                {
                                    row[escortColumn.Ordinal] = escort.Name;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
