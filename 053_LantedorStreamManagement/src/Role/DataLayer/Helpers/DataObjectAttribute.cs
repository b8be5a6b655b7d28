/*
 * Maps a class to a database table through attributes. DataTable builds an empty ADO.NET schema
 * with one column per DataMemberAttribute found on the type's instance properties, and
 * GetTableName reads the class-level DataObjectAttribute. GetSqlStatements joins that table name
 * with the column list and key column from DataMemberAttribute.GetColumns into a SqlStatements
 * instance, whose SQL text is built once on construction. PrivateKeyDataMemberAttribute marks the
 * key property so the schema can leave it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Lantedor.StreamManagement.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Database table name
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class DataObjectAttribute : Attribute
    {
        public string TableName { get; private set; }

        public DataObjectAttribute()
        {
            TableName = string.Empty;
        }

        public DataObjectAttribute(string tableName)
        {
            TableName = tableName;
        }

        public static DataTable DataTable(Type objectType)
        {
            // Includes the key column; pass false to the other overload to omit properties marked
            // with PrivateKeyDataMemberAttribute.
            return DataTable(objectType, true);
        }

        public static DataTable DataTable(Type objectType, bool withId)
        {
            var mapping = new DataTable();

            // Search for any attributes
            foreach (PropertyInfo property in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A property carrying several DataMemberAttribute instances adds one column per
                // attribute, and a repeated column name makes Columns.Add throw
                // DuplicateNameException.
                foreach (DataMemberAttribute attribute in property.GetCustomAttributes(true).OfType<DataMemberAttribute>())
                {
                    if (!(attribute is PrivateKeyDataMemberAttribute) || withId)
                    {
                        string name = string.IsNullOrEmpty(attribute.Name) ? property.Name : attribute.Name;
                        // An empty attribute name falls back to the property name, and Nullable
                        // types are unwrapped because DataColumn does not accept Nullable<T>; for
                        // example, an int? property becomes an Int32 column.
                        mapping.Columns.Add(new DataColumn(name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
                    }
                }
            }

            return mapping;
        }

        public static SqlStatements GetSqlStatements(Type objectType)
        {
            string tableName = GetTableName(objectType);
            string primaryKeyColumn;
            List<string> columnNames = DataMemberAttribute.GetColumns(objectType, out primaryKeyColumn);

            return new SqlStatements(tableName, columnNames, primaryKeyColumn);
        }

        public static string GetTableName(Type objectType)
        {
            var dbTableName = string.Empty;

            // Search for any attributes
            IEnumerable<DataObjectAttribute> attributes = objectType.GetCustomAttributes(true).OfType<DataObjectAttribute>();
            foreach (DataObjectAttribute attribute in attributes)
            {
                // An attribute built with the parameterless constructor has an empty name, so the
                // class name is used instead.
                dbTableName = attribute.TableName;
                if (string.IsNullOrEmpty(dbTableName))
                {
                    dbTableName = objectType.Name;
                }
            }

            // Reached only when the type carries no DataObjectAttribute, since any attribute
            // yields a non-empty name.
            if (string.IsNullOrEmpty(dbTableName))
            {
                throw new Exception("TableName was not specified for DataObject of type " + objectType.Name);
            }

            return dbTableName;
        }
    }
    
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class PrivateKeyDataMemberAttribute : DataMemberAttribute
    {
        // Do not map the ID
        public PrivateKeyDataMemberAttribute()
            : base(string.Empty, int.MinValue, true)
        {
        }

        // Do not map the ID
        public PrivateKeyDataMemberAttribute(string name)
            : base(name, int.MinValue, true)
        {
        }

        // Do not map the ID
        public PrivateKeyDataMemberAttribute(string name, int order)
            : base(name, order, true)
        {
        }
    }
}
