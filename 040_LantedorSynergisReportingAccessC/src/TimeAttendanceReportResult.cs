using System;
using System.ComponentModel;
using System.Data;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Time &amp; Attendance Summary Result
    /// </summary>
    public class TimeAttendanceReportResult : AccessControlReportResult
    {
        #region Methods

        /// <summary>
        /// Apply the user sorting request after merging the result
        /// </summary>
        public override void ApplySorting()
        {
            // The date sort is added before the base call so that the base sorting sees it in the
            // same pass.
            AddDateSortIfNeeded(SortDescriptions);
            base.ApplySorting();
        }

        /// <summary>
        /// Explicit sort descriptions for given data collection
        /// </summary>
        /// <param name="sortDescriptions">The sort descriptions to apply</param>
        private void AddDateSortIfNeeded(SortDescriptionCollection sortDescriptions)
        {
            // Stays true only while no existing sort targets the "Date" column; a user-chosen Date
            // sort in either direction is kept as is.
            var checkSortDescriptions = true;

            foreach (SortDescription sortDescription in sortDescriptions)
            {
                if (sortDescription.PropertyName == "Date")
                {
                    checkSortDescriptions = false;
                    break;
                }
            }

            if (checkSortDescriptions)
            {
                // Ascending date is appended after any user sorts, so it only breaks ties between
                // rows the user's sorts leave equal.
                sortDescriptions.Add((new SortDescription("Date", ListSortDirection.Ascending)));
            }
        }

        /// <summary>
        /// Prepares the columns that need to be kept around for later use when exporting and printing
        /// </summary>
        /// <param name="dataTable">the data table</param>
        /// <param name="dataColumn">the current column being dealt with</param>
        /// <returns>true if the column was merged, false otherwise</returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The base merge still runs for every column, including "Date", so its work is not
            // skipped by the special case below.
            var isSorted = base.MergeAssociatedColumns(dataTable, dataColumn);
            var columnName = dataColumn.ColumnName;

            switch (columnName)
            {
                case "Date":
                    {
                        // The weekday column is filled from the date already in each row, so
                        // exports and prints can show it without another query.
                        var weekDayColumn = InsertColumn(dataTable, "WeekDay", typeof(DayOfWeek));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            var timestamp = row[dataColumn.Ordinal];

                            // Rows whose date is DBNull or not a DateTime are skipped, leaving
                            // their weekday cell empty.
                            if (timestamp is DateTime)
                            {
                                var realtimestamp = (DateTime)timestamp;
                                // Stored as the integer day number, where Sunday is 0 and Saturday
                                // is 6; a row dated on a Wednesday gets 3.
                                row[weekDayColumn.Ordinal] = (int)realtimestamp.DayOfWeek;
                            }
                        }
                        // The "Date" column always counts as merged, whatever the base merge
                        // returned.
                        return true;
                    }
            }

            return isSorted;
        }

        /// <summary>
        /// Renames the columns in special cases
        /// </summary>
        /// <param name="dataTable">the data table</param>
        /// <param name="dataColumn">the data column</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }

            var columnName = dataColumn.ColumnName;

            switch (columnName)
            {
                // Area and cardholder columns are renamed to the shared GUID column names so the
                // common entity lookups and drill-downs can resolve them.
                case "Area":
                    dataColumn.ColumnName = ExtendedDataColumnNames.AccessPointGroupGuid;
                    break;
                case "Cardholder":
                    dataColumn.ColumnName = ExtendedDataColumnNames.CardholderGuid;
                    break;
                default:
                    base.RenameColumn(dataTable, dataColumn);
                    break;
            }
        }

        #endregion
    }
}
