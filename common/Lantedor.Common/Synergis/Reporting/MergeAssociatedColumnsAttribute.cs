// Written from its callers: the report initializers of 040 and 054 tag their merge methods with the source column they expand.
using System;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Marks a static merge method (proxy, report, table, column) that adds readable columns for one source column.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MergeAssociatedColumnsAttribute : Attribute
    {
        public MergeAssociatedColumnsAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        /// <summary>The name of the source column the method expands.</summary>
        public string ColumnName { get; }
    }
}
