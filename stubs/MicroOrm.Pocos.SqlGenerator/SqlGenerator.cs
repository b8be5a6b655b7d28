// Stand-in for the MicroOrm.Pocos.SqlGenerator library, written from 046's callers (not from the
// library's code): T-SQL for one model type, built from its [StoredAs], [KeyProperty] and
// [NonStored] attributes; values are always Dapper parameters named after the properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MicroOrm.Pocos.SqlGenerator.Attributes;

namespace MicroOrm.Pocos.SqlGenerator
{
    /// <summary>A stored property and the column it maps to.</summary>
    public class PropertyMetadata
    {
        public PropertyMetadata(PropertyInfo property)
        {
            PropertyInfo = property;
            var storedAs = property.GetCustomAttribute<StoredAsAttribute>();
            ColumnName = storedAs != null ? storedAs.Value : property.Name;
        }

        public PropertyInfo PropertyInfo { get; private set; }
        public string Name => PropertyInfo.Name;
        public string ColumnName { get; private set; }
    }

    public interface ISqlGenerator<TEntity> where TEntity : new()
    {
        string TableName { get; }
        string Scheme { get; }
        bool IsIdentity { get; }
        PropertyMetadata IdentityProperty { get; }
        IEnumerable<PropertyMetadata> KeyProperties { get; }
        IEnumerable<PropertyMetadata> BaseProperties { get; }
        bool LogicalDelete { get; }
        PropertyMetadata StatusProperty { get; }
        object LogicalDeleteValue { get; }

        string GetInsert();
        string GetSelect(object filters, int? rowCount);
        string GetUpdate();
        string GetDelete();
    }

    public class SqlGenerator<TEntity> : ISqlGenerator<TEntity> where TEntity : new()
    {
        public SqlGenerator()
        {
            var type = typeof(TEntity);
            var table = type.GetCustomAttribute<StoredAsAttribute>();
            TableName = table != null ? table.Value : type.Name;
            Scheme = "dbo";

            var stored = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetCustomAttribute<NonStoredAttribute>() == null)
                .ToList();
            BaseProperties = stored.Select(p => new PropertyMetadata(p)).ToList();
            KeyProperties = BaseProperties.Where(p => p.PropertyInfo.GetCustomAttribute<KeyPropertyAttribute>() != null).ToList();
            IdentityProperty = KeyProperties.FirstOrDefault(p => p.PropertyInfo.GetCustomAttribute<KeyPropertyAttribute>().Identity);
        }

        public string TableName { get; protected set; }
        public string Scheme { get; protected set; }
        public bool IsIdentity => IdentityProperty != null;
        public PropertyMetadata IdentityProperty { get; protected set; }
        public IEnumerable<PropertyMetadata> KeyProperties { get; protected set; }
        public IEnumerable<PropertyMetadata> BaseProperties { get; protected set; }

        /// <summary>Rows are marked deleted through StatusProperty instead of being deleted; no model here has one.</summary>
        public bool LogicalDelete => StatusProperty != null;
        /// <summary>
        /// Nothing here assigns StatusProperty or LogicalDeleteValue, so LogicalDelete is always
        /// false and GetDelete always emits a plain DELETE. The library fills them from a
        /// [StatusProperty] property and its [Deleted] enum value, and in that case it marks rows
        /// as deleted instead of removing them.
        /// </summary>
        public PropertyMetadata StatusProperty { get; protected set; }
        public object LogicalDeleteValue { get; protected set; }

        private string Column(PropertyMetadata p) => $"[{TableName}].[{p.ColumnName}]";

        private string KeyCondition() =>
            string.Join(" AND ", KeyProperties.Select(p => $"{Column(p)} = @{p.Name}"));

        public virtual string GetInsert()
        {
            var columns = BaseProperties.Where(p => p != IdentityProperty).ToList();
            return $"INSERT INTO [{Scheme}].[{TableName}] ({string.Join(", ", columns.Select(Column))}) " +
                   $"VALUES ({string.Join(", ", columns.Select(p => "@" + p.Name))});";
        }

        /// <summary>The properties of <paramref name="filters"/> become equality conditions on the columns of the same names.</summary>
        public virtual string GetSelect(object filters, int? rowCount)
        {
            var columns = BaseProperties.Select(p => p.ColumnName == p.Name ? Column(p) : $"{Column(p)} AS [{p.Name}]");
            var sql = $"SELECT {(rowCount.HasValue ? $"TOP {rowCount.Value} " : string.Empty)}{string.Join(", ", columns)} FROM [{Scheme}].[{TableName}]";
            var conditions = (filters?.GetType().GetProperties() ?? new PropertyInfo[0])
                .Select(f => BaseProperties.First(p => p.Name == f.Name))
                .Select(p => $"{Column(p)} = @{p.Name}")
                .ToList();
            if (conditions.Any())
                sql += " WHERE " + string.Join(" AND ", conditions);
            return sql + ";";
        }

        public virtual string GetUpdate()
        {
            var columns = BaseProperties.Where(p => !KeyProperties.Contains(p));
            return $"UPDATE [{Scheme}].[{TableName}] SET {string.Join(", ", columns.Select(p => $"{Column(p)} = @{p.Name}"))} WHERE {KeyCondition()};";
        }

        public virtual string GetDelete()
        {
            if (LogicalDelete)
                return $"UPDATE [{Scheme}].[{TableName}] SET {Column(StatusProperty)} = {LogicalDeleteValue} WHERE {KeyCondition()};";
            return $"DELETE FROM [{Scheme}].[{TableName}] WHERE {KeyCondition()};";
        }
    }
}
