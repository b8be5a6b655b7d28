/*
 * Extends the MicroOrm.Pocos SqlGenerator with multi-row insert and delete statements and with
 * literal value lists, and reshapes single inserts so they return the new key. When IsIdentity is
 * set, column lists leave out the identity property, using the same filter in GetColumns,
 * GetInsert and GetInsertBulk, so the values that GetValues emits line up with the columns that
 * GetInsertBulk names. Generated keys are captured through OUTPUT INTO a table variable and then
 * selected back, which is how Repository reads ids after an insert.
 */
using MicroOrm.Pocos.SqlGenerator;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Lantedor.ParkingManagement.Database.SqlGenerator
{
    /// <summary>
    /// This class is an extension of the SqlGenerator class.
    /// </summary>
    /// <typeparam name="TEntity">The type of the entity for which the SQL is generated.</typeparam>
    /// <seealso cref="MicroOrm.Pocos.SqlGenerator.SqlGenerator{TEntity}" />
    public class SqlGeneratorExtension<TEntity> : SqlGenerator<TEntity> where TEntity : new()
    {
        /// <summary>
        /// Returns the properties of the entity.
        /// </summary>
        /// <returns>
        /// Returns an <see cref="IEnumerable{PropertyMetadata}"/>
        /// </returns>
        public IEnumerable<PropertyMetadata> GetColumns()
        {
            // The identity property is matched by name, ignoring case, so database-generated keys
            // are never written.
            return (IsIdentity ? BaseProperties.Where(p => !p.Name.Equals(IdentityProperty.Name, StringComparison.InvariantCultureIgnoreCase)) : BaseProperties).ToList();
        }

        /// <summary>
        /// Gets the delete bulk.
        /// </summary>
        /// <returns>The delete SQL.</returns>
        public string GetDeleteBulk()
        {
            var sb = new StringBuilder();
            // For scheme dbo, table Vehicle and key Id this gives DELETE FROM [dbo].[Vehicle]
            // WHERE [Vehicle].[Id] IN @Id.
            if (LogicalDelete == false)
            {
                sb.AppendFormat("DELETE FROM [{0}].[{1}] WHERE {2}",
                    Scheme,
                    TableName,
                    string.Join(" AND ", KeyProperties.Select(p => string.Format("[{0}].[{1}] IN @{2}", TableName, p.ColumnName, p.Name))));
            }
            else
            {
                // Rows are kept and marked by writing LogicalDeleteValue into the status column,
                // and several key properties are combined with AND.
                sb.AppendFormat("UPDATE [{0}].[{1}] SET {2} WHERE {3}",
                    Scheme,
                    TableName,
                    string.Format("[{0}].[{1}] = {2}", TableName, StatusProperty.ColumnName, LogicalDeleteValue),
                    string.Join(" AND ", KeyProperties.Select(p => string.Format("[{0}].[{1}] IN @{2}", TableName, p.ColumnName, p.Name))));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the insert.
        /// </summary>
        /// <returns><see cref="System.String"></see></returns>
        public override string GetInsert()
        {
            var columns = (IsIdentity ? BaseProperties.Where(p => 
                !p.Name.Equals(IdentityProperty.Name, StringComparison.InvariantCultureIgnoreCase)) : BaseProperties).ToList();
            var columnNames = string.Join(", ", columns.Select(p => string.Format("[{0}].[{1}]", TableName, p.ColumnName)));
            var columnValues = string.Join(", ", columns.Select(p => string.Format("@{0}", p.Name)));
            var sb = new StringBuilder();

            // The table variable's column is UNIQUEIDENTIFIER, so this branch expects the first
            // key column to hold a Guid.
            if (IsIdentity && KeyProperties.Any())
            {
                sb.AppendLine("DECLARE @NEWIDS TABLE(Id UNIQUEIDENTIFIER);");
                sb.AppendFormat(
                    "INSERT INTO [{0}].[{1}] {2} OUTPUT INSERTED.{3} INTO @NEWIDS {4};",
                    Scheme,
                    TableName,
                    string.IsNullOrEmpty(columnNames) ? string.Empty : string.Format("({0})", columnNames),
                    KeyProperties.First().ColumnName,
                    string.IsNullOrEmpty(columnValues) ? string.Empty : string.Format(" VALUES ({0})", columnValues));
                // TOP 1 suits a single-row insert, and Repository.AddAsync reads this one id.
                sb.AppendLine("SELECT TOP 1 Id FROM @NEWIDS;");

            }
            else
            {
                // Without a generated key nothing is selected back, so the query returns no rows.
                sb.AppendFormat(
                    "INSERT INTO [{0}].[{1}] {2} {3};",
                    Scheme,
                    TableName,
                    string.IsNullOrEmpty(columnNames) ? string.Empty : string.Format("({0})", columnNames),
                    string.IsNullOrEmpty(columnValues) ? string.Empty : string.Format(" VALUES ({0})", columnValues));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the insert bulk.
        /// </summary>
        /// <returns>The insert bulk SQL.</returns>
        public string GetInsertBulk()
        {
            var columns = (IsIdentity ? BaseProperties.Where(p =>
                 !p.Name.Equals(IdentityProperty.Name, StringComparison.InvariantCultureIgnoreCase)) : BaseProperties).ToList();
            var columnNames = string.Join(", ", columns.Select(p => string.Format("[{0}].[{1}]", TableName, p.ColumnName)));
            var sb = new StringBuilder();

            if (IsIdentity && KeyProperties.Any())
            {
                sb.AppendLine("DECLARE @NEWIDS TABLE(Id UNIQUEIDENTIFIER);");
                // @VALUES is plain text, not a Dapper parameter, and Repository.AddAsync replaces
                // it with the GetValues output before running the statement.
                sb.AppendFormat(
                "INSERT INTO [{0}].[{1}] {2} OUTPUT INSERTED.{3} INTO @NEWIDS VALUES @VALUES;",
                    Scheme,
                    TableName,
                    string.IsNullOrEmpty(columnNames) ? string.Empty : string.Format("({0})", columnNames),
                    KeyProperties.First().ColumnName);
                // Every id is returned, one per inserted row, for Repository to assign by
                // position.
                sb.AppendLine("SELECT Id FROM @NEWIDS;");

            }
            else
            {
                sb.AppendFormat(
                    "INSERT INTO [{0}].[{1}] {2} VALUES @VALUES;",
                    Scheme,
                    TableName,
                    string.IsNullOrEmpty(columnNames) ? string.Empty : string.Format("({0})", columnNames));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <returns>The values SQL.</returns>
        public virtual string GetValues(IEnumerable<TEntity> entities)
        {
            // For example, two entities with Name "it's" and Count 3 give ('it''s', '3'), (...),
            // with each tuple in GetColumns order.
            return string.Join(", ", entities.Select(e => $"({string.Join(", ", GetColumns().Select(c => GetValue(e, c.Name)))})"));
        }

        private object GetValue(TEntity entity, string property)
        {
            var value = entity.GetType().GetProperty(property).GetValue(entity);

            // Enums become their underlying integer and are left unquoted, so a member backed by 2
            // is written as 2.
            if (entity.GetType().GetProperty(property).PropertyType.IsEnum)
            {
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            if (value != null)
            {
                // Dates use ISO form with a T and milliseconds, and everything else goes through
                // invariant Convert.ToString, so numbers are quoted as well, as in '3'.
                var text = value is DateTime
                    ? ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
                // Each embedded single quote is doubled so that it stays inside the string
                // literal.
                return $"'{text.Replace("'", "''")}'";
            }
            // Null properties are written as the unquoted SQL keyword null.
            return "null";
        }
    }
}
