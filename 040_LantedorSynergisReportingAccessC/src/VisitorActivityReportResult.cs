using System;
using System.Data;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Directory.Proxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Result for the report <see cref="VisitorActivityReport"/>
    /// </summary>
    public class VisitorActivityReportResult : AccessControlReportResult
    {
        #region Properties

        /// <summary>
        /// Gets and sets the visitor
        /// </summary>
        public IVisitorInfo Visitor { private get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Merges the visitor results to the final data table
        /// </summary>
        /// <param name="dt">The data table containing the report results</param>
        /// <returns>True if merge is done correctly</returns>
        public override bool MergeResult(DataTable dt)
        {
            if (dt != null)
            {
                // Both columns are added even when Visitor is null, so the table schema does not
                // depend on whether a visitor was resolved.
                var cardholderGuidColumn = InsertColumn(dt, Windows.Data.Fields.ExtendedDataColumnNames.GuestGuid, typeof(Guid));
                var cardholderNameColumn = InsertColumn(dt, Windows.Data.Fields.ExtendedDataColumnNames.GuestName, typeof(string));

                if (Visitor != null)
                {
                    foreach (ReportDataSet.SynergisEventsRow row in dt.Rows)
                    {
                        // ApplySecurity may hide the Guid; an empty result means the user may not
                        // see this visitor, so the name is left blank as well.
                        var editedGuid = ApplySecurity(Windows.Data.Fields.ExtendedDataColumnNames.GuestGuid, Visitor.Guid);
                        row[cardholderGuidColumn] = editedGuid;

                        if (editedGuid != Guid.Empty)
                        {
                            row[cardholderNameColumn] = Visitor.Name;
                        }
                    }
                }
            }

            // The base merge always runs, including when dt is null.
            return base.MergeResult(dt);
        }

        /// <summary>
        /// Prepares the columns that need to be kept around for later use when exporting and printing
        /// </summary>
        /// <param name="dataTable">The data table</param>
        /// <param name="dataColumn">The current column being dealt with</param>
        /// <returns>True if the column was merged, false otherwise</returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }

        /// <summary>
        /// Merges the custom fields columns of an other data table with the current data table in memory.
        /// </summary>
        /// <param name="dataTable">Current data table in memory</param>
        /// <param name="dcColumn">Custom field data column to add to the data table.</param>
        /// <returns>True if processed successfully? False if an expection is thrown.</returns>
        protected override bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }

            // Only columns already in the table are accepted; an unknown name throws before
            // anything is changed.
            if (!dataTable.Columns.Contains(dcColumn.ColumnName))
            {
                throw new Exception("The column is not part of the data table");
            }

            switch (dcColumn.ColumnName)
            {
                case ExtendedDataColumnNames.CardholderGuid:
                    {

                        // The visitor's custom fields are attached when the CardholderGuid column
                        // is merged, since every row belongs to the same single visitor.
                        foreach (var customField in CustomFieldHelper.GetRelatedCustomFields(Proxy, EntityType.Visitor))
                        {
                            if (customField.ShowInReports)
                            {
                                var col = InsertCustomFieldColumn(dataTable, customField, EntityType.Visitor);

                                // The value is read once per field and copied onto every row; this
                                // relies on Visitor having been set in Execute.
                                object fieldValue = Visitor.CustomFields[customField.Guid];


                                foreach (DataRow row in dataTable.Rows)
                                {
                                    var cvw = new CustomFieldValueWrapper(Visitor.Guid, customField.Guid, fieldValue);
                                    row[col.Ordinal] = cvw;
                                }
                            }
                        }
                        // Returns true after the custom field columns are added; the
                        // CardholderGuid column is not passed to the base merge.
                        return true;
                    }
                default:
                    return base.MergeCustomFieldsColumns(dataTable, dcColumn);
            }
        }
        #endregion
    }
}
