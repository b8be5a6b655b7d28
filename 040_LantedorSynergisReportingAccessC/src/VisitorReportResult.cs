/*
 * Fills the visitor report's result table. RenameColumn renames the incoming Guid column to
 * GuestGuid. When MergeAssociatedColumns sees that column, it inserts the visitor columns and
 * fills each row from the cached visitor, plus the escort's entity name. MergeCustomFieldsColumns
 * adds one column for each visitor custom field marked ShowInReports. The associated-columns merge
 * then defers to the base for the return value.
 */
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Data;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Report result object
    /// </summary>
    public class VisitorReportResult : AccessControlReportResult
    {
        /// <summary>
        /// Merges associated columns with result.
        /// </summary>
        /// <param name="dataTable">DataTable to which to merge associated columns.</param>
        /// <param name="dataColumn">Data column used as link between result and associated columns.</param>
        /// <returns>Result of merge.</returns>
        /// <exception cref="System.ArgumentNullException">dataTable is null.</exception>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            // Only the GuestGuid column adds visitor data. Any other column goes straight to the
            // base merge.
            if (dataColumn.ColumnName == VisitorReport.GuestGuidField)
            {
                var guestFirstNameColumn = this.InsertColumn(dataTable, VisitorReport.GuestFirstNameField, typeof(string));
                var guestLastNameColumn = this.InsertColumn(dataTable, VisitorReport.GuestLastNameField, typeof(string));
                var arrivalTimeColumn = this.InsertColumn(dataTable, VisitorReport.ArrivalTimeField, typeof(DateTime));
                var departureTimeColumn = this.InsertColumn(dataTable, VisitorReport.DepartureTimeField, typeof(DateTime));
                var visitorCheckinDateColumn = this.InsertColumn(dataTable, VisitorReport.VisitorCheckinDateField, typeof(DateTime));
                var visitorCheckoutDateColumn = this.InsertColumn(dataTable, VisitorReport.VisitorCheckoutDateField, typeof(DateTime));
                var cardholderPictureColumn = this.InsertColumn(dataTable, "CardholderPicture", typeof(Guid));
                var escortColumn = this.InsertColumn(dataTable, VisitorReport.VisitorEscortField, typeof(string));
                var mandatoryEscortColumn = this.InsertColumn(dataTable, "EscortMandatory", typeof(string));

                foreach (DataRow row in dataTable.Rows)
                {
                    var guid = row[dataColumn.Ordinal];

                    if (guid is Guid)
                    {
                        // The GUID is first passed through ApplySecurity, and the returned GUID is
                        // what gets looked up.
                        Guid entityGuid = ApplySecurity(VisitorReport.GuestGuidField, (Guid)guid);
                        // Without a proxy or VisitorManager, the columns are still inserted but
                        // every row stays empty.
                        if (Proxy != null && Proxy.VisitorManager != null)
                        {
                            // Visitors are read from the VisitorManager cache. A null result
                            // leaves that row's visitor cells unset.
                            var visitor = Proxy.VisitorManager.GetCachedVisitor(entityGuid);

                            if (visitor != null)
                            {
                                row[guestFirstNameColumn.Ordinal] = visitor.FirstName;
                                row[guestLastNameColumn.Ordinal] = visitor.LastName;
                                // ActivationDate and ExpirationDate fill the Arrival and Departure
                                // columns, mirroring how VisitorReport.ApplyFilter maps those
                                // filters.
                                row[arrivalTimeColumn.Ordinal] = visitor.ActivationDate;
                                row[departureTimeColumn.Ordinal] = visitor.ExpirationDate;
                                row[visitorCheckinDateColumn.Ordinal] = visitor.CheckinDate;
                                row[visitorCheckoutDateColumn.Ordinal] = visitor.CheckoutDate;
                                row[cardholderPictureColumn.Ordinal] = visitor.Picture;
                                // The text is resource 1739 only when an escort GUID is set and
                                // MandatoryEscort is true. A visitor flagged mandatory but with no
                                // escort gets 1740.
                                row[mandatoryEscortColumn.Ordinal] = visitor.Escort != Guid.Empty && visitor.MandatoryEscort ? TLanguage.GetString(1739) : TLanguage.GetString(1740);
                                if (visitor.Escort != Guid.Empty)
                                {
                                    // The escort name comes from the entity manager. It is left
                                    // empty when the escort entity is not found.
                                    var escort = Proxy.EntityManager.GetEntity<IBOEntity>(visitor.Escort);
                                    if (escort != null)
                                    {
                                        row[escortColumn.Ordinal] = escort.Name;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The base merge runs after the visitor columns are filled, and its return value is
            // the method's result.
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }

        /// <summary>
        /// Merges custom fields columns with result
        /// </summary>
        /// <param name="dataTable">DataTable where to put new columns</param>
        /// <param name="dcColumn">DataColumn used as link between result and associated columns</param>
        /// <returns>Result of merge</returns>
        /// <exception cref="System.Exception">The column is not part of the data table</exception>
        /// <exception cref="System.ArgumentNullException">dataTable is null.</exception>
        protected override bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            // The linking column must already belong to the table, or an exception is thrown.
            if (!dataTable.Columns.Contains(dcColumn.ColumnName))
            {
                throw new Exception("The column is not part of the data table");
            }

            // The base is not called here. The method returns true after handling GuestGuid and
            // false for any other column.
            if (dcColumn.ColumnName == VisitorReport.GuestGuidField)
            {
                foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(Proxy, EntityType.Visitor))
                {
                    // Custom fields not marked ShowInReports get no column.
                    if (customField.ShowInReports)
                    {
                        DataColumn column = this.InsertCustomFieldColumn(dataTable, customField, EntityType.Visitor);
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // Cells holding DBNull fail the type test and are skipped, so that
                            // custom field cell stays empty for the row.
                            if (row[dcColumn.Ordinal] is Guid?)
                            {
                                var guid = (Guid?)row[dcColumn.Ordinal];
                                if (guid.HasValue)
                                {
                                    row[column.Ordinal] = this.GetCustomFieldValueWrapper(customField, guid.Value);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renames a columns if its too long or needs to be customized.
        /// </summary>
        /// <param name="dataTable">Data table.</param>
        /// <param name="dataColumn">Data column.</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            string columnName = dataColumn.ColumnName;
            // The Guid column built by VisitorReport's completion handler is renamed here. The
            // GuestGuid checks in both merge methods compare against this new name.
            if (columnName == "Guid")
            {
                dataColumn.ColumnName = VisitorReport.GuestGuidField;
            }
            else
            {
                // Every other column keeps the base renaming rules.
                base.RenameColumn(dataTable, dataColumn);
            }
        }
    }
}
