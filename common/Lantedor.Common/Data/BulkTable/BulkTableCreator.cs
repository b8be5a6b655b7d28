/*
 * Static helpers for temporary tables on a caller's connection and optional transaction. A table
 * name is made unique by a process-wide counter and part of a new Guid. If the provider asks, the
 * table is created with columns from its descriptors, then filled by SqlBulkCopy from the
 * provider's reader. The table is later dropped by name.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;

namespace Lantedor.Data.BulkTable
{
    /// <summary>Creates, fills (SqlBulkCopy from the provider's reader) and drops temporary tables.</summary>
    public static class BulkTableCreator
    {
        /// <summary>
        /// Shared by all calls in the process; only changed through Interlocked.
        /// </summary>
        private static int s_counter;

        /// <summary>A table name no other call of this process gets: the prefix and a number.</summary>
        public static string GetUniqueName(string prefix)
        {
            // The first call with prefix #Ids gives #Ids1_ followed by eight hex digits of a new
            // Guid; Interlocked gives concurrent callers distinct numbers.
            return prefix + Interlocked.Increment(ref s_counter) + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Any type not listed, including double and decimal, maps to nvarchar(max).
        /// </summary>
        public static string SqlTypeOf(Type type)
        {
            if (type == typeof(int)) return "int";
            if (type == typeof(long)) return "bigint";
            if (type == typeof(DateTime)) return "datetime";
            if (type == typeof(Guid)) return "uniqueidentifier";
            if (type == typeof(bool)) return "bit";
            return "nvarchar(max)";
        }

        public static void CreateBulkTable(BulkTableDataProvider provider, SqlConnection connection, SqlTransaction transaction = null)
        {
            if (provider.CreateTable)
            {
                // A provider with no column descriptors gets one int column named Value.
                var columns = provider.Columns.Count == 0
                    ? "[Value] int"
                    : string.Join(", ", provider.Columns.Select(c => "[" + c.Key + "] " + SqlTypeOf(c.Value)));
                using (var create = new SqlCommand("CREATE TABLE " + provider.TableName + " (" + columns + ")", connection, transaction))
                    create.ExecuteNonQuery();
            }

            // Without column mappings, SqlBulkCopy maps the reader's columns to the table by
            // position, so the reader's field order must match the columns' order. A null
            // transaction runs the copy outside any transaction.
            using (var copy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction) { DestinationTableName = provider.TableName })
                copy.WriteToServer(provider.DataReader);
        }

        public static void DropBulkTable(BulkTableDataProvider provider, SqlConnection connection, SqlTransaction transaction = null)
        {
            using (var drop = new SqlCommand("DROP TABLE " + provider.TableName, connection, transaction))
                drop.ExecuteNonQuery();
        }
    }
}
