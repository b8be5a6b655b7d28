/*
 * Names the extra internal read id column and checks that a reads table has it typed as long,
 * which the row's cast to long requires.
 */
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.ParkingManagement.Extensions
{
    public static class ReadsTableExtension
    {
        public const string InternalReadIdColumn = "InternalId";

        public static bool HasInternalId(this AutoVuDataSet.ReadsDataTable readsTable)
        {
            return readsTable.Columns.Contains(InternalReadIdColumn) && readsTable.Columns[InternalReadIdColumn].DataType == typeof(long);
        }
    }
}
