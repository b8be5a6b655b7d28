/*
 * A provider with one int column, Value, whose table is created before the given reader fills it.
 */
namespace Lantedor.Data.BulkTable
{
    /// <summary>A temporary table of one int column, [Value].</summary>
    public class BulkTableInt32DataProvider : BulkTableDataProvider
    {
        public BulkTableInt32DataProvider(BulkTableInt32DataReader reader, string tableName)
        {
            CreateTable = true;
            SqlTableType = "BulkInt32";
            TableName = tableName;
            AddColumnDescriptor("Value", typeof(int));
            DataReader = reader;
        }
    }
}
