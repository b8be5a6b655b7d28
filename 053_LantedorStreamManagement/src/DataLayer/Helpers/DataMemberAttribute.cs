using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.DataLayer.Helpers
{
    /// <summary>
    /// Attribute to be applied to table data memmbers
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class DataMemberAttribute : Attribute
    {
        /// <summary>
        /// Flag to be set if attribute is primary key
        /// </summary>
        public bool IsPrimaryKey { get; private set; }

        /// <summary>
        /// Column name associated with the data member
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Column ordering
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DataMemberAttribute()
            : this(String.Empty, Int32.MinValue, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column name</param>
        public DataMemberAttribute(string name)
            : this(name, Int32.MinValue, false)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="order">Order in which to appear in the structure</param>
        public DataMemberAttribute(string name, int order)
            : this(name, order, false)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="order">Order in which to appear in the structure</param>
        /// <param name="isPrimaryKey">Flag for the primary key</param>
        protected DataMemberAttribute(string name, int order, bool isPrimaryKey)
        {
            // Int32.MinValue is the order used when none is given, so two such members on one type
            // collide in GetColumns.
            this.Name = name;
            this.Order = order;
            this.IsPrimaryKey = isPrimaryKey;
        }

        /// <summary>
        /// Return a list of the columns that represent the current objects table.
        /// </summary>
        /// <param name="objectType">Type of the object that contains the data members.</param>
        /// <returns>List of column mappings, ordered as they should appear in the table.</returns>
        public static IEnumerable<SqlBulkCopyColumnMapping> GetColumnMapping(Type objectType)
        {
            return GetColumnMapping(objectType, true);
        }

        /// <summary>
        /// When withId is false, members marked with PrivateKeyDataMemberAttribute are skipped; the
        /// order of the mappings follows reflection order, not Order.
        /// </summary>
        public static IEnumerable<SqlBulkCopyColumnMapping> GetColumnMapping(Type objectType, bool withId)
        {
            List<SqlBulkCopyColumnMapping> mapping = new List<SqlBulkCopyColumnMapping>();

            foreach (PropertyInfo property in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (DataMemberAttribute attrib in property.GetCustomAttributes(true).OfType<DataMemberAttribute>())
                {
                    if ((!(attrib is PrivateKeyDataMemberAttribute)) || withId)
                    {
                        // An empty or null column name falls back to the property name, and the
                        // same name is used for source and destination.
                        string name = string.IsNullOrEmpty(attrib.Name) ? property.Name : attrib.Name;

                        mapping.Add(new SqlBulkCopyColumnMapping(name, name));
                    }
                }
            }

            return mapping;
        }

        /// <summary>
        /// Method used to return a list of columns for the object's declaring type. The primaryKeyColumn parameter is an out parameter of the column name for the incomming type's primary key.
        /// </summary>
        /// <param name="objectType">Type of the object that contains the data members.</param>
        /// <param name="primaryKeyColumn">Out parameter of the column name of the Primary Key for the objects table.</param>
        /// <returns>List of column names, ordered as they should appear in the repository.</returns>
        public static List<string> GetColumns(Type objectType, out string primaryKeyColumn)
        {
            // Keyed by Order so a duplicate order is detected and the result can be sorted by it.
            Dictionary<int, string> columns = new Dictionary<int, string>();
            primaryKeyColumn = String.Empty;

            foreach (PropertyInfo property in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (DataMemberAttribute attrib in property.GetCustomAttributes(true).OfType<DataMemberAttribute>())
                {
                    string attribName = attrib.Name;
                    if (String.IsNullOrEmpty(attribName))
                    {
                        attribName = property.Name;
                    }

                    // Two members with the same Order are rejected, including two that both left
                    // Order unset.
                    if (columns.ContainsKey(attrib.Order))
                    {
                        throw new Exception(String.Format("2 DataMemberAttributes ({0} and {1}) share the same order ({2}) on type {3}",
                            property.Name, columns[attrib.Order], attrib.Order, objectType.GetFriendlyTypeFullName()));
                    }
                    columns.Add(attrib.Order, attribName);

                    if (attrib.IsPrimaryKey)
                    {
                       if (!String.IsNullOrEmpty(primaryKeyColumn))
                        {
                            throw new Exception("DataObject of type " + objectType.Name + " has more than one primary key.");
                        }
                        primaryKeyColumn = attribName;
                        // Stops reading further attributes on this property once its primary key
                        // is found.
                        break;
                    }
                }
            }

            // Every data object must define exactly one primary key; none or more than one throws.
            if (String.IsNullOrEmpty(primaryKeyColumn))
            {
                throw new Exception("No primary key was specified for DataObject of type " + objectType.Name);
            }

            // Cannot actually be reached, because the primary key check above already requires at
            // least one column.
            if (columns.Count == 0)
            {
                throw new Exception("No data members were specified for DataObject of type " + objectType.Name);
            }

            //Orders the keys ascending so that the values come out ordered as well - you can't assume the keys come out of the dictionay ordered.
            List<int> orderedKeys = columns.Keys.ToList();
            // For example orders 3, 1, 2 map to columns in the sequence 1, 2, 3; the gaps between
            // orders do not matter.
            orderedKeys.Sort();
            return orderedKeys.Select(
                delegate(int order)
                    {
                        return columns[order];
                    }).ToList();
        }

    }
}
