/*
 * Extends result merging so that a CardholderGuid column gains CardholderName, CardholderFirstName
 * and CardholderLastName columns. Rows that hold the all-cardholders GUID get resource string 260
 * as their name and empty first and last names; other rows are not written here.
 */
using System;
using System.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;

namespace Lantedor.Synergis.Reporting.AccessControl;

public class AccessReportResult : ProxyReportResult
{
    protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
    {
        // The base merge runs first, and its return value is passed back unchanged.
        bool result = base.MergeAssociatedColumns(dataTable, dataColumn);
        string columnName = dataColumn.ColumnName;
        if (columnName == "CardholderGuid")
        {
            DataColumn nameColumn = InsertColumn(dataTable, "CardholderName", typeof(string));
            DataColumn firstNameColumn = InsertColumn(dataTable, "CardholderFirstName", typeof(string));
            DataColumn lastNameColumn = InsertColumn(dataTable, "CardholderLastName", typeof(string));
            foreach (DataRow dataRow in dataTable.Rows)
            {
                object obj = dataRow[dataColumn.Ordinal];
                // The type test stops DBNull or non-Guid cells from being cast.
                if (obj is Guid && (Guid)obj == Guids.AllCardholders)
                {
                    dataRow[nameColumn.Ordinal] = TLanguage.GetString(260);
                    dataRow[firstNameColumn.Ordinal] = string.Empty;
                    dataRow[lastNameColumn.Ordinal] = string.Empty;
                }
            }
        }

        return result;
    }
}
