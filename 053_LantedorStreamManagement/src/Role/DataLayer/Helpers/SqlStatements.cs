/*
 * Builds the T-SQL text used for one table from its name, its ordered column list and its key
 * column name. The constructor fills every statement property once, so those strings are fixed
 * after construction, while the Build methods produce variants on each call from caller-supplied
 * columns or updates. Values are bound through parameters named @param1, @param2 and so on in
 * column order, with the key bound as @id, and table and column names are written into the text as
 * given. Several results end with 'WHERE ', 'IN ' or a literal {0} that the caller completes by
 * appending text or by calling string.Format.
 */
using System.Collections.Generic;
using System.Text;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    public sealed class SqlStatements
    {
        /// <summary>
        /// Param1 to Param5 equal the first five names produced from ParamPrefix plus a 1-based
        /// index, so callers can bind those positions by constant.
        /// </summary>
        public const string IdParamName = "@id";
        public const string ParamPrefix = "@param";
        public const string Param1 = "@param1";
        public const string Param2 = "@param2";
        public const string Param3 = "@param3";
        public const string Param4 = "@param4";
        public const string Param5 = "@param5";

        /// <summary>
        /// Read only by the private Build methods during construction, so changing the list
        /// afterwards does not alter any statement.
        /// </summary>
        private readonly List<string> m_columnNames;
        /// <summary>
        /// Compared to each column name ignoring case; the matching column is left out of SET
        /// clauses and of InsertWithIndexFormat.
        /// </summary>
        private readonly string m_primaryKeyColumn;
        private readonly string m_tableName;

        /// <summary>
        /// Holds 'DELETE FROM [dbo].[Table] ' with a trailing space, which DeleteWhereId and
        /// DeleteWhereIn extend.
        /// </summary>
        public string DeleteAll
        {
            get; private set;
        }

        /// <summary>
        /// In theory this command will give i more performance, but require DROP permissionon the table...
        /// </summary>
        public string DeleteAllWithTruncate
        {
            get;
            private set;
        }

        /// <summary>
        /// DELETE FROM [dbo].[Review] WHERE [Id]=@id
        /// </summary>
        public string DeleteWhereId
        {
            get; private set;
        }

        public string DeleteWhereIn
        {
            // Ends with 'WHERE '; the caller appends the predicate.
            get; private set;
        }

        public string InsertFormat
        {
            // Lists every column including the key, numbered @param1 to @paramN in column order.
            // For columns Id, Name, Value with key Id it gives '(Id,Name,Value) VALUES
            // (@param1,@param2,@param3)'.
            get; private set;
        }

        public string InsertWithIndexFormat
        {
            // Leaves the key column out and restarts numbering at @param1. With columns Id, Name,
            // Value and key Id it gives '(Name,Value) VALUES (@param1,@param2)', the same
            // numbering as UpdateFormat.
            get; private set;
        }

        public string TableName
        {
            get { return m_tableName; }
        }

        public string UpdateFormat
        {
            // Sets each non-key column from @param1 upward and filters on the key with @id, e.g.
            // 'SET Name=@param1,Value=@param2 WHERE Id=@id'.
            get; private set;
        }

        public string SelectAll
        {
            get; private set;
        }

        public string SelectCount
        {
            // COUNT over the key column counts the rows whose key is not NULL.
            get; private set;
        }

        /// <summary>
        /// SELECT [Id],[CustomFieldId],[EntityGuid],[StringValue],[IntValue],[BoolValue],[DateTimeValue],[DoubleValue] FROM [dbo].[CustomFieldDataTable] WHERE [Id]=@id
        /// </summary>
        public string SelectWhereId
        {
            get; private set;
        }

        /// <summary>
        /// SELECT [Id],[CustomFieldId],[EntityGuid],[StringValue],[IntValue],[BoolValue],[DateTimeValue],[DoubleValue] FROM [dbo].[CustomFieldDataTable] WHERE {0}.
        /// Format valid: {0} where.
        /// </summary>
        public string SelectWhere
        {
            get; private set;
        }

        /// <summary>
        /// SELECT [Id],...,[DoubleValue] FROM [dbo].[CustomFieldDataTable] WHERE [Id] IN 
        /// </summary>
        public string SelectWhereIdIn
        {
            // Ends with 'IN '; the caller appends the parenthesised list of key values.
            get; private set;
        }

        /// <summary>
        /// SELECT [Id],...,[DoubleValue] FROM [dbo].[CustomFieldDataTable] WHERE 
        /// </summary>
        public string SelectWhereIn
        {
            // Same text as SelectAll followed by 'WHERE ', for a predicate the caller appends.
            get; private set;
        }

        #region Public Methods

        /// <summary>
        /// Please update unit tests if you modify any of those
        /// </summary>
        public SqlStatements(string tableName, List<string> columnNames, string primaryKeyColumn)
        {
            m_tableName = tableName;
            m_columnNames = columnNames;
            m_primaryKeyColumn = primaryKeyColumn;

            // The four builders read only the fields set above and the properties they set
            // themselves, so their order does not matter. An empty column list, or one holding
            // only the key column, makes BuildInsertStatement remove a comma that is not there and
            // throw ArgumentOutOfRangeException.
            BuildSelectStatements();
            BuildDeleteStatements();
            BuildInsertStatement();
            BuildUpdateStatement();
        }

        /// <summary>
        /// Primarily to be used for debugging this class
        /// </summary>
        public string ToString(bool extended)
        {
            // The extended form prints only a subset: SelectWhere, SelectWhereIn, DeleteWhereIn,
            // InsertWithIndexFormat and UpdateFormat are not listed.
            if (!extended)
            {
                return "SQL Statements for <" + m_tableName + ">";
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendLine(ToString(false));
            builder.AppendLine("      Select all: " + SelectAll);
            builder.AppendLine("    Select where: " + SelectWhereId);
            builder.AppendLine("    Select count: " + SelectCount);
            builder.AppendLine("       Select in: " + SelectWhereIdIn);
            builder.AppendLine("      Delete all: " + DeleteAll);
            builder.AppendLine(" Delete where Id: " + DeleteWhereId);
            builder.AppendLine("          Insert: " + InsertFormat);
            return builder.ToString();
        }

        /// <summary>
        /// Returns a displayable string representation of this instance.
        /// </summary>
        public override string ToString()
        {
            return ToString(false);
        }

        public string BuildSelectAllSpecificColumns(IList<string> columns, bool distinct = false)
        {
            // The distinct flag chooses SELECT DISTINCT; the given column names are not bracketed
            // here.
            return distinct
                       ? string.Format("SELECT DISTINCT {0} FROM [dbo].[{1}]", columns.StringJoin(", "), m_tableName)
                       : string.Format("SELECT {0} FROM [dbo].[{1}]", columns.StringJoin(", "), m_tableName);
        }

        public string BuildSelectAllSpecificColumnsWhere(IList<string> columns)
        {
            // The doubled braces come out as a literal {0}, so the result is itself a format
            // string; for example, string.Format(result, "[Id]=@id") completes the WHERE clause.
            return string.Format("SELECT {0} FROM [dbo].[{1}] WHERE {{0}} ", columns.StringJoin(", "), m_tableName);
        }

        public string BuildUpdateAllStatement(Dictionary<string, object> updates)
        {
            // UPDATE [dbo].[CustomFieldDataTable] SET StringValue=@param1,IntValue=@param2
            StringBuilder updateStatementSetClause = new StringBuilder();
            int updatedColumnIndex = 0;
            foreach (string column in updates.Keys)
            {
                if (string.Compare(column, m_primaryKeyColumn, true) != 0)
                {
                    string paramName = ParamPrefix + (++updatedColumnIndex);
                    updateStatementSetClause.AppendFormat("{0}={1},", column, paramName);
                }
            }

            // Throws ArgumentOutOfRangeException when updates is empty or holds only the key
            // column, since no trailing comma exists to remove.
            updateStatementSetClause.Remove(updateStatementSetClause.Length - 1, 1);
            return string.Format("UPDATE [dbo].[{0}] SET {1}", m_tableName, updateStatementSetClause);
        }

        public string BuildUpdateAllStatementWhere(Dictionary<string, object> updates)
        {
            return BuildUpdateAllStatement(updates) + " WHERE ";
        }

        /// <summary>
        /// OUTPUT INSERTED.x returns each changed row's values after the update, and the clause
        /// sits between SET and WHERE as T-SQL requires. An empty columnToGet throws on the comma
        /// removal below.
        /// </summary>
        public string BuildUpdateAllStatementAndGetUpdatedWhere(Dictionary<string, object> updates, IList<string> columnToGet)
        {
            // UPDATE [dbo].[CustomFieldDataTable] SET ... OUTPUT INSERTED.StringValue, INSERTED.Id WHERE 
            StringBuilder updateStatementGetResultClause = new StringBuilder();
            foreach(string columnName in columnToGet)
            {
                updateStatementGetResultClause.AppendFormat(" INSERTED.{0},", columnName);
            }

            updateStatementGetResultClause.Remove(updateStatementGetResultClause.Length - 1, 1);
            return BuildUpdateAllStatement(updates) + " OUTPUT " + updateStatementGetResultClause + " WHERE ";
        }

        public string BuildUpdateAllStatementWhereId(Dictionary<string, object> updates)
        {
            // Appends the key filter to the WHERE form, giving '... WHERE  Id=@id ' with the key
            // name unbracketed and bound through @id.
            return string.Format(BuildUpdateAllStatementWhere(updates) + " {0}={1} ", m_primaryKeyColumn, IdParamName);
        }

        #endregion Public Methods

        #region Private Methods

        private void BuildDeleteStatements()
        {
            DeleteAll = string.Format("DELETE FROM [dbo].[{0}] ", m_tableName);
            DeleteAllWithTruncate = string.Format("TRUNCATE TABLE [dbo].[{0}] ", m_tableName);
            StringBuilder builder = new StringBuilder();
            builder.Append(DeleteAll);
            builder.AppendFormat("WHERE [{0}]={1}", m_primaryKeyColumn, IdParamName);
            DeleteWhereId = builder.ToString();

            StringBuilder builder2 = new StringBuilder();
            builder2.Append(DeleteAll);
            builder2.AppendFormat("WHERE ");
            DeleteWhereIn = builder2.ToString();
        }

        private void BuildInsertStatement()
        {
            StringBuilder columns = new StringBuilder();
            StringBuilder columnsWithoutIndex = new StringBuilder();
            StringBuilder paramNames = new StringBuilder();
            StringBuilder paramNamesWithoutIndex = new StringBuilder();

            int paramIndex = 0;
            int paramIndexWithoutIndex = 0;
            foreach (string columnName in m_columnNames)
            {
                // This counter covers every column for InsertFormat. The second counter advances
                // only for non-key columns, so InsertWithIndexFormat has no gap in its numbering.
                string paramName = ParamPrefix + (++paramIndex);

                // Do not redim!
                columns.AppendFormat("{0},", columnName);
                paramNames.AppendFormat("{0},", paramName);

                if (string.Compare(columnName, m_primaryKeyColumn, true) != 0)
                {
                    paramName = ParamPrefix + (++paramIndexWithoutIndex);

                    // Do not redim!
                    columnsWithoutIndex.AppendFormat("{0},", columnName);
                    paramNamesWithoutIndex.AppendFormat("{0},", paramName);
                }
            }

            // Remove last comma
            columns.Remove(columns.Length - 1, 1);
            paramNames.Remove(paramNames.Length - 1, 1);

            columnsWithoutIndex.Remove(columnsWithoutIndex.Length - 1, 1);
            paramNamesWithoutIndex.Remove(paramNamesWithoutIndex.Length - 1, 1);

            // INSERT INTO [dbo].[EventPersonTrace] (EventId,EventType,...,EntityDescription) VALUES (@param1,@param2,...,@param14) 
            InsertFormat = string.Format(
                    "INSERT INTO [dbo].[{0}] ({1}) VALUES ({2}) ",
                    m_tableName, columns, paramNames);

            InsertWithIndexFormat = string.Format(
                    "INSERT INTO [dbo].[{0}] ({1}) VALUES ({2}) ",
                    m_tableName, columnsWithoutIndex, paramNamesWithoutIndex);
        }

        private void BuildUpdateStatement()
        {
            // Do not redim!
            StringBuilder set = new StringBuilder();

            int paramIndex = 0;
            foreach (string columnName in m_columnNames)
            {
                // Ignores case, so a column listed as 'id' still matches key 'Id' and is kept out
                // of SET.
                if (string.Compare(columnName, m_primaryKeyColumn, true) != 0)
                {
                    string paramName = ParamPrefix + (++paramIndex);
                    set.AppendFormat("{0}={1},", columnName, paramName);
                }
            }

            // Remove last comma
            set.Remove(set.Length - 1, 1);

            // UPDATE [dbo].[CustomFieldDataTable] SET StringValue=@param1, ... WHERE Id=@id
            UpdateFormat = string.Format("UPDATE [dbo].[{0}] SET {1} WHERE {2}={3} ", m_tableName, set, m_primaryKeyColumn, IdParamName);
        }

        private void BuildSelectStatements()
        {
            // Do not redim!
            StringBuilder selectColumn = new StringBuilder();
            selectColumn.Append("SELECT ");

            // Add the column/properties names
            foreach (string columnName in m_columnNames)
            {
                // Column names are bracketed in SELECT text but written bare in INSERT and UPDATE
                // text.
                selectColumn.AppendFormat("[{0}],", columnName);
            }

            // Remove last comma
            selectColumn.Remove(selectColumn.Length - 1, 1);

            // Add FROM table
            selectColumn.AppendFormat(" FROM [dbo].[{0}] ", m_tableName);

            // First statement used is SelectAll -> concat string
            SelectAll = selectColumn.ToString();

            // Do not redim!
            StringBuilder whereInclude = new StringBuilder();
            whereInclude.Append(selectColumn);
            whereInclude.AppendFormat("WHERE [{0}]={1}", m_primaryKeyColumn, IdParamName);
            SelectWhereId = whereInclude.ToString();

            // Do not redim!
            StringBuilder whereClause = new StringBuilder();
            whereClause.Append(selectColumn);
            // The doubled braces leave a literal {0} for the caller's string.Format.
            whereClause.AppendFormat("WHERE {{0}} ");
            SelectWhere = whereClause.ToString();

            // Do not redim!
            StringBuilder inClause = new StringBuilder();
            inClause.Append(selectColumn);
            inClause.AppendFormat("WHERE [{0}] IN ", m_primaryKeyColumn);
            SelectWhereIdIn = inClause.ToString();

            // Do not redim!
            StringBuilder inWithoutSelectClause = new StringBuilder();
            inWithoutSelectClause.Append("SELECT ");

            // Add the column/properties names
            foreach (string columnName in m_columnNames)
            {
                inWithoutSelectClause.AppendFormat("[{0}],", columnName);
            }

            // Remove last comma
            inWithoutSelectClause.Remove(inWithoutSelectClause.Length - 1, 1);

            // Add FROM table
            inWithoutSelectClause.AppendFormat(" FROM [dbo].[{0}] ", m_tableName);
            inWithoutSelectClause.Append("WHERE ");
            SelectWhereIn = inWithoutSelectClause.ToString();

            SelectCount = string.Format("SELECT COUNT([{0}]) FROM [dbo].[{1}]", m_primaryKeyColumn, m_tableName);
        }

        #endregion Private Methods
    }
}
