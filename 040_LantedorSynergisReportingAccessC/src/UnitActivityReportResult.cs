/*
 * Adds a Tamper column to unit activity results and fills it from the XML held in each row's
 * XmlData column.
 */
using System.Data;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Report;
using Lantedor.Synergis.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Unit activity report result
    /// </summary>
    public class UnitActivityReportResult : ActivityReportResultBase
    {
        #region Protected Methods

        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            var columnName = dataColumn.ColumnName;
            // Only the XmlData column triggers this step. The Tamper column is added even when the
            // table has no rows, and rows whose XML is null or yields no tamper information leave
            // Tamper unset.
            if (columnName == UnitActivityReport.XmlDataColumn)
            {
                InsertColumn(dataTable, UnitActivityReport.TamperColumn, typeof(string));
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var xmlData = row[dataColumn.Ordinal] as string;
                        if (xmlData != null)
                        {
                            var tamperInfo = TamperExtraInformation.Load(xmlData);
                            if (tamperInfo != null)
                            {
                                // The board is followed by the interface id padded to two digits,
                                // e.g. board X with interface 3 gives "X [03]".
                                row[UnitActivityReport.TamperColumn] = string.Format("{0} [{1:d2}]", tamperInfo.Board, tamperInfo.InterfaceId);
                            }
                        }
                    }
                }
            }

            // The base merge runs for every column, XmlData included, after Tamper has been added.
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }

        #endregion Protected Methods
    }
}
