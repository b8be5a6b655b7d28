// Written from its callers: the report initializers of 040 and 054 (Discover, InsertColumn), 039's search
// providers (Merge) and the report results of 049 (Merge with the report).
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>
    /// The merge methods the modules register, by the source column they expand: a merge adds readable columns
    /// (names, states) beside a column of GUIDs or XML in a result table.
    /// </summary>
    public static class ReportMergingMethods
    {
        private static readonly Dictionary<string, Action<IDatastoreProxy, IReport, DataTable, DataColumn>> s_methods =
            new Dictionary<string, Action<IDatastoreProxy, IReport, DataTable, DataColumn>>(StringComparer.Ordinal);

        /// <summary>Registers the static methods of the type tagged [MergeAssociatedColumns]; a later one replaces an earlier one for the same column.</summary>
        public static void Discover(Type type)
        {
            foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (MergeAssociatedColumnsAttribute attribute in method.GetCustomAttributes(typeof(MergeAssociatedColumnsAttribute), false))
                {
                    var merge = (Action<IDatastoreProxy, IReport, DataTable, DataColumn>)Delegate.CreateDelegate(
                        typeof(Action<IDatastoreProxy, IReport, DataTable, DataColumn>), method);
                    lock (s_methods)
                    {
                        s_methods[attribute.ColumnName] = merge;
                    }
                }
            }
        }

        /// <summary>Runs the merge method registered for the column's name, if any, with the workspace's proxy and no report.</summary>
        /// <returns>True when a merge method ran.</returns>
        public static bool Merge(IWorkspace workspace, DataTable dataTable, DataColumn dataColumn)
        {
            Action<IDatastoreProxy, IReport, DataTable, DataColumn> merge;
            lock (s_methods)
            {
                if (!s_methods.TryGetValue(dataColumn.ColumnName, out merge))
                {
                    return false;
                }
            }

            merge(workspace.Proxy, null, dataTable, dataColumn);
            return true;
        }

        /// <summary>Runs the merge method registered for the column's name on a report's result; false when none is.</summary>
        public static bool Merge(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            Action<IDatastoreProxy, IReport, DataTable, DataColumn> merge;
            lock (s_methods)
            {
                if (!s_methods.TryGetValue(dataColumn.ColumnName, out merge))
                {
                    return false;
                }
            }

            merge(proxy, report, dataTable, dataColumn);
            return true;
        }

        /// <summary>The table's column of that name, added with the type when the table has none.</summary>
        public static DataColumn InsertColumn(DataTable dataTable, string columnName, Type type)
        {
            return dataTable.Columns.Contains(columnName) ? dataTable.Columns[columnName] : dataTable.Columns.Add(columnName, type);
        }
    }
}
