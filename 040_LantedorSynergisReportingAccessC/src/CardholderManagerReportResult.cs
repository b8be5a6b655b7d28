namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System.Data;

    /// <summary>
    /// Represents a report result for the card holder report
    /// </summary>
    public class CardholderManagerReportResult : CardholderStatusReportResult
    {
        /// <summary>
        /// Merges the columns in the data table.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column to merge.</param>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            bool merged = base.MergeAssociatedColumns(dataTable, dataColumn);

            return merged;
        }
    }
}
