/*
 * Provides generic create, read, update and delete operations on one SQL Server table for a
 * data-object type, using SQL text built once per type from that type's attribute. The operations
 * run inside SqlCommandSafeCaller.ExecuteSafe: each opens a connection from the context, creates a
 * text command carrying a transaction, runs it through ExecuteNonQuery or ExecuteReader, which
 * roll the transaction back and rethrow on SQL failure, and then commits with CommitTransaction.
 * Rows are turned into objects by creating a new TDataObject and calling Fill with a
 * SqlDataObjectReader over the current row. Deletes first cascade through the access objects of
 * registered referencing tables, so dependent rows go before the rows they point to. Timings are
 * logged through StartChrono and StopChrono only when performance tracing is enabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Diagnostics;

using Lantedor.Data;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Base for one table's access object; TDataObject must have a parameterless constructor
    /// because every read creates instances with new() before filling them, and TId is the type of
    /// the table's identity used by Get, Delete and GetIn.
    /// </summary>
    public abstract class DataAccessObject<TDataObject, TId> : IDataAccessObject where TDataObject : IDataObject, new()
    {
        #region Fields
        /// <summary>
        /// Foreign keys grouped by referencing table type; the delete cascades walk these groups,
        /// which hold the same entries as m_foreignKeyInfos.
        /// </summary>
        private readonly ILookup<Type, IForeignKeyInfo<IDataAccessObject, IDataAccessObject>> m_foreignKeyGroupings;
        /// <summary>
        /// One entry per table that references this one, each pairing the referencing access object
        /// and its column with this object as the referenced side.
        /// </summary>
        private readonly IEnumerable<IForeignKeyInfo<IDataAccessObject, IDataAccessObject>> m_foreignKeyInfos;
        /// <summary>
        /// True only when no referencing tables were registered; DeleteAll then uses the truncate
        /// form of the statement instead of the plain delete.
        /// </summary>
        private readonly bool m_truncateOnDelete;
        /// <summary>
        /// Static per closed generic type, so each TDataObject/TId combination has its own
        /// statement set, filled once by the static constructor.
        /// </summary>
        protected static readonly SqlStatements s_sqlStatements;
        #endregion

        #region Properties
        /// <summary>
        /// Not cached: each read of Count runs the SelectCount statement against the database in
        /// its own committed transaction.
        /// </summary>
        public int Count { get { return GetCountSpecific(s_sqlStatements.SelectCount); } }
        protected DataAccessContext Context { get; private set; }
        public DataAccess DataAccess { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Runs once per closed generic type before first use, reading the statement set from the
        /// attribute on TDataObject.
        /// </summary>
        static DataAccessObject()
        {
            s_sqlStatements = DataObjectAttribute.GetSqlStatements(typeof(TDataObject));
        }

        /// <summary>
        /// foreignKeyInfos lists tables whose rows reference this table; passing null or an empty
        /// list means deletes cascade nowhere and DeleteAll may truncate.
        /// </summary>
        protected DataAccessObject(DataAccessContext dataAccessContext, DataAccess dataAccess, IEnumerable<ForeignKeyTableInfo<IDataAccessObject>> foreignKeyInfos = null)
        {
            Context = dataAccessContext;

            DataAccess = dataAccess;

            // Each table info is rewrapped with this instance as the referenced table, keeping its
            // referencing access object and column name.
            m_foreignKeyInfos = foreignKeyInfos == null ? Enumerable.Empty<IForeignKeyInfo<IDataAccessObject, IDataAccessObject>>() : foreignKeyInfos.Select(info =>
                new ForeignKeyInfo<IDataAccessObject, IDataAccessObject>(info.ReferencingTable, this, info.ColumnName));

            // ToLookup materializes the lazy Select above once, so the grouping is built
            // immediately from the wrapped infos.
            m_foreignKeyGroupings = m_foreignKeyInfos.ToLookup(foreignKey => foreignKey.TableType);

            m_truncateOnDelete = !m_foreignKeyInfos.Any();
        }
        #endregion

        #region Events
        protected virtual void OnObjectAdded()
        {
        }

        protected virtual void OnObjectDeleted()
        {
        }

        protected virtual void OnObjectUpdated()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Inserts each object with its own connection, command and commit, so a failure part way
        /// leaves the earlier objects committed.
        /// </summary>
        public void Add(ICollection<TDataObject> objectCollection)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                // The insert statement is chosen from the first object only, so all objects in the
                // collection are expected to share its UsesIndex value; an empty collection makes
                // First throw.
                var addStatement = objectCollection.First().UsesIndex ? s_sqlStatements.InsertWithIndexFormat : s_sqlStatements.InsertFormat;

                foreach (var @object in objectCollection)
                {
                    var addCommand = new StringBuilder(addStatement);

                    // Objects that use an identity column leave the id out of the values, letting
                    // the database generate it.
                    var dataList = @object.UsesIndex ? @object.GetValuesWithoutId() : @object.GetValues();

                    // Parameters are named by position starting at @param1; null and
                    // DateTime.MinValue are both sent as DBNull, so a MinValue date is stored as
                    // NULL. Example: values (5, null) give @param1=5 and @param2=DBNull.
                    var paramList = dataList.Select((valueToInsert, paramIndex) => new SqlParameter
                    {
                        Value = valueToInsert == null || (valueToInsert is DateTime && (DateTime)valueToInsert == DateTime.MinValue) ? DBNull.Value : valueToInsert,
                        ParameterName = "@param" + (paramIndex + 1),
                        SqlDbType = GetDbType(valueToInsert)
                    });

                    using (var connection = Context.GetConnection())
                    using (SqlCommand insertCommand = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, addCommand.ToString(), paramList))
                    {
                        // For identity tables the same command, still on the same connection and
                        // transaction, is reused to read back the generated key.
                        if (@object.UsesIndex)
                        {
                            ExecuteNonQuery(insertCommand);

                            // @@IDENTITY returns the last identity value generated on the
                            // connection, which is written into the object via SetIdentity.
                            insertCommand.CommandText = "SELECT @@IDENTITY";

                            object newIdentity = insertCommand.ExecuteScalar();
                            @object.SetIdentity(newIdentity);
                        }
                        else
                        {
                            ExecuteNonQuery(insertCommand);
                        }
                        // Commit happens per object, after the identity has been read, and
                        // OnObjectAdded is raised once per inserted object.
                        CommitTransaction(insertCommand);
                        OnObjectAdded();
                    }
                }
            });
        }

        /// <summary>
        /// Single-object form of Add: same statement choice, parameter rules and identity
        /// read-back, in one transaction.
        /// </summary>
        public void Add(TDataObject dataObject)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                string statement = dataObject.UsesIndex ? s_sqlStatements.InsertWithIndexFormat : s_sqlStatements.InsertFormat;

                var dataList = dataObject.UsesIndex ? dataObject.GetValuesWithoutId() : dataObject.GetValues();

                // ToList materializes the parameters once so the command receives a concrete list;
                // null and DateTime.MinValue become DBNull.
                var paramList = dataList.Select((valueToInsert, paramIndex) => new SqlParameter
                {
                    Value = valueToInsert == null || (valueToInsert is DateTime && (DateTime)valueToInsert == DateTime.MinValue) ? DBNull.Value : valueToInsert,
                    ParameterName = "@param" + (paramIndex + 1),
                    SqlDbType = GetDbType(valueToInsert)
                }).ToList();

                using (var connection = Context.GetConnection())
                using (SqlCommand insertCommand = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, statement, paramList))
                {
                    if (dataObject.UsesIndex)
                    {
                        ExecuteNonQuery(insertCommand);

                        insertCommand.CommandText = "SELECT @@IDENTITY";

                        object newIdentity = insertCommand.ExecuteScalar();
                        dataObject.SetIdentity(newIdentity);
                    }
                    else
                    {
                        ExecuteNonQuery(insertCommand);
                    }
                    CommitTransaction(insertCommand);
                    OnObjectAdded();
                }
            });
        }

        /// <summary>
        /// Removes dependent rows in referencing tables before deleting the row with this id, each
        /// step in its own transaction.
        /// </summary>
        public void Delete(TId id)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                // Runs before this table's delete, so referencing rows are gone first; each
                // referencing table may cascade further through its own dependencies.
                DeleteDependencies(new[] { id });

                IList<SqlParameter> param = new List<SqlParameter>
                {
                    new SqlParameter("@id", id)
                };

                // This overload of CreateSqlTextCommand takes no isolation level, unlike most
                // calls in this class.
                using (var connection = Context.GetConnection())
                using (SqlCommand command = connection.CreateSqlTextCommand(s_sqlStatements.DeleteWhereId, param))
                {
                    ExecuteNonQuery(command);

                    CommitTransaction(command);

                    OnObjectDeleted();
                }
            });
        }

        /// <summary>
        /// Deletes the given ids and returns the total number of affected rows; an empty collection
        /// returns 0 without touching the database.
        /// </summary>
        public int Delete(ICollection<TId> idList)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                if (idList.Count == 0)
                {
                    return 0;
                }

                var stopwatch = StartChrono(); // performance logging
                // Dependencies of all ids are removed in one pass, each in its own transactions,
                // before this table's rows are deleted.
                DeleteDependencies(idList);

                using (var connection = Context.GetConnection())
                using (SqlCommand command = connection.CreateSqlTextCommandNoParam(IsolationLevel.Unspecified, s_sqlStatements.DeleteWhereId))
                {
                    var firstId = idList.First();
                    // The parameter's SQL type comes from the first id only, so all ids are
                    // expected to be of that type.
                    var idParam = new SqlParameter("@id", GetDbType(firstId));
                    command.Parameters.Add(idParam);

                    int nbRows = 0;
                    foreach (var id in idList)
                    {
                        idParam.Value = id;
                        // Row counts are summed per execution. Example: ids {a, b, c} where b no
                        // longer exists gives 1 + 0 + 1 = 2.
                        nbRows += ExecuteNonQuery(command);
                    }
                    
                    CommitTransaction(command);
                    OnObjectDeleted();

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Delete {0} row(s) on table {1}: {2} ms.", idList.Count, s_sqlStatements.TableName, StopChrono(stopwatch))); // performance logging
                    }

                    return nbRows;
                }
            });
        }

        /// <summary>
        /// Clears the whole table after first clearing every referencing table.
        /// </summary>
        public void DeleteAll()
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                // Each referencing access object's DeleteAll runs first and clears its own
                // referencers in turn, so the cascade reaches the deepest tables before this one.
                DeleteAllDependencies();
                
                using (var connection = Context.GetConnection())
                using (var command = connection.CreateSqlTextCommandNoParam(IsolationLevel.ReadCommitted,
                    m_truncateOnDelete ? s_sqlStatements.DeleteAllWithTruncate : s_sqlStatements.DeleteAll))
                {
                    ExecuteNonQuery(command);

                    CommitTransaction(command);
                    OnObjectDeleted();

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Delete all table {0}: {1} ms.", s_sqlStatements.TableName, StopChrono(stopwatch))); // performance logging 
                    }
                }
            });
        }

        /// <summary>
        /// Deletes rows whose columnName value is (or, with not, is not) in columnValues, cascades
        /// to their dependents, and returns the identities of the rows selected for deletion; an
        /// empty value list returns null rather than an empty list.
        /// </summary>
        public IList<object> DeleteWhereIn<T>(string columnName, IEnumerable<T> columnValues, bool not)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                IList<SqlParameter> param = new List<SqlParameter>();
                // BuildInList appends any needed parameters to param, which is later reused by the
                // delete command so its @in names match strIds.
                var strIds = BuildInList(columnValues, param);
                if (string.IsNullOrEmpty(strIds))
                {
                    return null;
                }

                IList<TDataObject> dependencies;
                if (not)
                {
                    IList<SqlParameter> selectParam = new List<SqlParameter>();
                    // A second BuildInList call builds the same list text into a fresh parameter
                    // list, because the select runs on a separate command from the delete.
                    string selectStatement = new StringBuilder(s_sqlStatements.SelectWhereIn).Append(columnName).Append(" NOT IN (").Append(BuildInList(columnValues, selectParam)).Append(")").ToString();
                    dependencies = new List<TDataObject>();
                    using (var selectConnection = Context.GetConnection())
                    using (var selectCommand = selectConnection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, selectStatement, selectParam))
                    {
                        using (SqlDataReader dataReader = ExecuteReader(selectCommand))
                        {
                            var reader = new SqlDataObjectReader(dataReader);
                            while (dataReader.Read())
                            {
                                var @object = new TDataObject();
                                @object.Fill(reader);
                                dependencies.Add(@object);
                            }
                        }

                        CommitTransaction(selectCommand);
                    }
                }
                else
                {
                    // For the IN case the rows to delete are read through GetWhereIN, which builds
                    // its own list and parameters.
                    dependencies = GetWhereIN(columnName, columnValues);
                }
                // Identities are cast to TId for the cascade, so each row's Identity must hold a
                // TId value.
                DeleteDependencies(dependencies.Select(del => (TId)del.Identity).ToList());

                string selectWhereStatement =
                    new StringBuilder(columnName)
                    .Append(not ? " NOT " : string.Empty)
                    .Append(" IN (").Append(strIds).Append(")").ToString();

                using (var connection = Context.GetConnection())
                using (SqlCommand command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, s_sqlStatements.DeleteWhereIn + selectWhereStatement, param))
                {
                    int resultRows = ExecuteNonQuery(command);

                    CommitTransaction(command);
                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Delete Where In on table {0} (column {1}, In {2} items, deleted {3} items): {4} ms.", s_sqlStatements.TableName, columnName, columnValues.Count(), resultRows, StopChrono(stopwatch))); // performance logging 
                    }

                    // The returned identities come from the rows read before the delete, not from
                    // the rows the delete actually affected.
                    return dependencies.Select(del => del.Identity).ToList();
                }
            });

        }

        /// <summary>
        /// IN form of DeleteWhereIn, with not set to false.
        /// </summary>
        public IList<object> DeleteWhereIn<T>(string columnName, IEnumerable<T> columnValues)
        {
            return DeleteWhereIn(columnName, columnValues, false);
        }

        /// <summary>
        /// Returns the row with this id, or default(TDataObject) when none exists; more than one
        /// matching row throws.
        /// </summary>
        public TDataObject Get(TId id)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                IList<SqlParameter> param = new List<SqlParameter>
                {
                    new SqlParameter("@id", id)
                };

                using (var connection = Context.GetConnection())
                using (SqlCommand command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, s_sqlStatements.SelectWhereId, param))
                {
                    TDataObject selectedObject;
                    using (SqlDataReader reader = ExecuteReader(command))
                    {
                        if (!reader.HasRows)
                        {
                            selectedObject = default(TDataObject);
                        }
                        else
                        {
                            selectedObject = new TDataObject();

                            reader.Read();

                            selectedObject.Fill(new SqlDataObjectReader(reader));

                            // A second successful Read means the id is not unique, which is
                            // treated as an error after the first row has been filled.
                            if (reader.Read())
                            {
                                throw new Exception("More than 1 NetworkRoute with the same Guid.");
                            }
                        }
                    }

                    // Commit runs after the reader is disposed, since the reader's using block
                    // closes it first.
                    this.CommitTransaction(command);

                    return selectedObject;
                }
            });
        }

        /// <summary>
        /// Reads every row of the table; the isolation level can be lowered by the caller, for
        /// example to ReadUncommitted, and defaults to ReadCommitted.
        /// </summary>
        public IList<TDataObject> GetAll(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                using (var connection = Context.GetConnection())
                using (var command = connection.CreateSqlTextCommandNoParam(isolationLevel, s_sqlStatements.SelectAll))
                {
                    var objectList = new List<TDataObject>();

                    using (SqlDataReader dataReader = ExecuteReader(command))
                    {
                        var reader = new SqlDataObjectReader(dataReader);
                        while (dataReader.Read())
                        {
                            var @object = new TDataObject();

                            @object.Fill(reader);

                            objectList.Add(@object);
                        }
                    }

                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("GetAll on table {0} ({1} rows): {2} ms.", s_sqlStatements.TableName, objectList.Count, StopChrono(stopwatch))); // performance logging                      
                    }

                    return objectList;
                }
            });
        }

        public int GetCountSpecific(string statement, params object[] parameters)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                IList<SqlParameter> param = new List<SqlParameter>();

                for (int i = 1; i < parameters.Length + 1; i++)
                {
                    param.Add(new SqlParameter("@param" + i, parameters[i - 1]));
                }

                using (var connection = Context.GetConnection())
                {
                    int count;
                    using (SqlCommand command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, statement, param))
                    {
                        // The scalar is unboxed straight to int, so the statement must return an
                        // int value.
                        count = (int)command.ExecuteScalar();
                        CommitTransaction(command);
                    }

                    return count;
                }
            });
        }

        /// <summary>
        /// Returns the rows whose identity is in ids; an empty sequence returns an empty list
        /// without a database call.
        /// </summary>
        public IList<TDataObject> GetIn(IEnumerable<TId> ids)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopWatch = StartChrono();

                IList<SqlParameter> param = new List<SqlParameter>();
                var strIds = BuildInList(ids, param);

                if (string.IsNullOrEmpty(strIds))
                {
                    return Enumerable.Empty<TDataObject>().ToList();
                }

                // The SelectWhereIdIn prefix is completed with the parenthesized list, e.g.
                // "(1,2,3)".
                var command = s_sqlStatements.SelectWhereIdIn + string.Format("({0})", strIds);
                using (var connection = Context.GetConnection())
                using (var sqlCommand = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, command, param))
                {
                    var objectList = new List<TDataObject>();

                    using (SqlDataReader dataReader = ExecuteReader(sqlCommand))
                    {
                        var reader = new SqlDataObjectReader(dataReader);
                        while (dataReader.Read())
                        {
                            var @object = new TDataObject();

                            @object.Fill(reader);

                            objectList.Add(@object);
                        }
                    }

                    CommitTransaction(sqlCommand);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Get In on table {0}: ({1} rows) {2} ms.", s_sqlStatements.TableName, objectList.Count, StopChrono(stopWatch))); // performance logging 
                    }

                    return objectList;
                }
            });
        }

        /// <summary>
        /// Updates all objects with one prepared command in one transaction, committing only after
        /// every row has been sent; an empty collection returns without touching the database.
        /// </summary>
        public void Update(ICollection<TDataObject> objectCollection)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                if (objectCollection.Count == 0)
                {
                    return;
                }

                var stopwatch = StartChrono(); // performance logging 

                // Parameter names and SQL types are fixed from the first object, so every object
                // must yield values of the same count and types in the same order.
                IList<SqlParameter> param = new List<SqlParameter>();

                var updatedObject = objectCollection.First();

                int i = 1;
                foreach (var sqlParamValue in updatedObject.GetValuesWithoutId())
                {
                    var sqlParam = new SqlParameter("@param" + i, GetDbType(sqlParamValue));

                    param.Add(sqlParam);

                    i++;
                }

                // @id is added last, after @param1..@paramN, so it sits at index N in the
                // parameter collection.
                param.Add(new SqlParameter("@id", GetDbType(updatedObject.Identity))); // set id param

                using (var connection = Context.GetConnection())
                using (SqlCommand updateCommand = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, s_sqlStatements.UpdateFormat, param))
                {
                    foreach (var @object in objectCollection)
                    {
                        // Indexes are zero-based while names start at @param1. Example: three
                        // non-id values fill Parameters[0..2] (@param1..@param3), and the loop
                        // leaves i = 3 for @id.
                        i = 0;
                        foreach (var value in @object.GetValuesWithoutId())
                        {
                            // Null and DateTime.MinValue are sent as DBNull, matching the insert
                            // rule.
                            updateCommand.Parameters[i].Value = value == null || (value is DateTime && (DateTime)value == DateTime.MinValue) ? DBNull.Value : value;
                            i++;
                        }

                        updateCommand.Parameters[i].Value = @object.Identity; // set id value 

                        ExecuteNonQuery(updateCommand);
                    }

                    CommitTransaction(updateCommand);
                    OnObjectUpdated();

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Update on table {0} ({1} rows): {2} ms.", s_sqlStatements.TableName, objectCollection.Count, StopChrono(stopwatch))); // performance logging 
                    }
                }
            });
        }

        /// <summary>
        /// Updates one object in its own transaction; the id parameter takes its type from the
        /// value itself rather than from GetDbType.
        /// </summary>
        public void Update(TDataObject val)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                // Non-id values become @param1..@paramN in order, with null and DateTime.MinValue
                // sent as DBNull.
                var param = val.GetValuesWithoutId().Select((value, index) => new SqlParameter("@param" + (index + 1), GetDbType(value))
                {
                    Value = value == null || (value is DateTime && (DateTime)value == DateTime.MinValue) ? DBNull.Value : value
                }).ToList();

                param.Add(new SqlParameter("@id", val.Identity));

                using (var connection = Context.GetConnection())
                using (SqlCommand updateCommand = connection.CreateSqlTextCommand(s_sqlStatements.UpdateFormat, param))
                {
                    ExecuteNonQuery(updateCommand);
                    CommitTransaction(updateCommand);
                    OnObjectUpdated();

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Update on table {0} (1 row): {1} ms.", s_sqlStatements.TableName, StopChrono(stopwatch)).SetDetailedMessage(updateCommand.CommandText)); // performance logging 
                    }
                }
            });
        }

        /// <summary>
        /// Sets the given columns for every row of the table in one transaction; parameters are
        /// numbered in the order updates.Values enumerates.
        /// </summary>
        public void UpdateAll(Dictionary<string, object> updates)
        {
            SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                // Unlike the insert and update paths, values are passed as they are, without
                // turning null or DateTime.MinValue into DBNull.
                var param = updates.Values.Select((value, index) => new SqlParameter("@param" + (index + 1), value)).ToArray();

                var statement = s_sqlStatements.BuildUpdateAllStatement(updates);
                using (var connection = Context.GetConnection())
                using (var updateCommand = connection.CreateSqlTextCommand(statement, param))
                {
                    ExecuteNonQuery(updateCommand);
                    CommitTransaction(updateCommand);
                    OnObjectUpdated();

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("Update on table {0} {1} ms.", s_sqlStatements.TableName, StopChrono(stopwatch)).SetDetailedMessage(updateCommand.CommandText)); // performance logging 
                    }
                }
            });
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Same row reading as the public GetAll but runs a caller-supplied statement at
        /// ReadCommitted.
        /// </summary>
        protected IList<TDataObject> GetAll(string statement)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                using (var connection = Context.GetConnection())
                using (var command = connection.CreateSqlTextCommandNoParam(IsolationLevel.ReadCommitted, statement))
                {
                    var objectList = new List<TDataObject>();

                    using (SqlDataReader dataReader = ExecuteReader(command))
                    {
                        var reader = new SqlDataObjectReader(dataReader);
                        while (dataReader.Read())
                        {
                            var @object = new TDataObject();

                            @object.Fill(reader);

                            objectList.Add(@object);
                        }
                    }

                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("GetAll on table {0}: ({1} rows) {2} ms.", s_sqlStatements.TableName, objectList.Count, StopChrono(stopwatch))); // performance logging                      
                    }

                    return objectList;
                }
            });
        }

        /// <summary>
        /// Parameterless count used by Count; the scalar result must be an int.
        /// </summary>
        protected int GetCountSpecific(string statement)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                using (var connection = Context.GetConnection())
                {
                    int count;
                    using (SqlCommand command = connection.CreateSqlTextCommandNoParam(IsolationLevel.ReadCommitted, statement))
                    {
                        count = (int)command.ExecuteScalar();
                        CommitTransaction(command);
                    }

                    return count;
                }
            });
        }

        protected IList<TDataObject> GetMultipleWhere(string column, object value)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging                 

                string statement = string.Format(s_sqlStatements.SelectWhere, column + "=@param1");
                IList<SqlParameter> param = new List<SqlParameter>
                {
                    new SqlParameter("@param1", value)
                };

                using (var connection = Context.GetConnection())
                using (SqlCommand command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, statement, param))
                {
                    IList<TDataObject> dataObjects = new List<TDataObject>();
                    using (SqlDataReader reader = ExecuteReader(command))
                    {
                        var dataReader = new SqlDataObjectReader(reader);
                        while (reader.Read())
                        {
                            var obj = new TDataObject();
                            obj.Fill(dataReader);
                            dataObjects.Add(obj);
                        }
                    }

                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("GetMultipleWhere on table {0}: ({1} rows) {2} ms.", s_sqlStatements.TableName, dataObjects.Count, StopChrono(stopwatch))); // performance logging                      
                    }

                    return dataObjects;
                }
            });
        }

        /// <summary>
        /// Equality conditions joined with And.
        /// </summary>
        protected IList<TDataObject> GetWhere(Dictionary<string, object> conditions)
        {
            return GetWhere(conditions, SqlJoinCondition.And, SqlEqualityOperator.Equals);
        }

        /// <summary>
        /// Builds a SELECT whose conditions are joined by the enum name of condition, each
        /// comparing a column with the matching numbered parameter.
        /// </summary>
        protected IList<TDataObject> GetWhere(Dictionary<string, object> conditions, SqlJoinCondition condition, SqlEqualityOperator equalityOperator = SqlEqualityOperator.Equals)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging

                string strEqualityOperator;

                switch (equalityOperator)
                {
                    case SqlEqualityOperator.Like:
                        strEqualityOperator = "LIKE";
                        break;
                    case SqlEqualityOperator.Equals:
                        strEqualityOperator = "=";
                        break;
                    case SqlEqualityOperator.LessThan:
                        strEqualityOperator = "<";
                        break;
                    // An unrecognized operator is logged as an error and left empty, so the
                    // resulting condition text has no operator between column and parameter.
                    default:
                        Context.Logger.TraceError(new TraceEntry("Invalid equality operator specified: {0}", equalityOperator));
                        strEqualityOperator = "";
                        break;
                }

                // Keys and values are paired by index. Example: {Name: "a", Age: 3} with And and
                // Equals gives "Name = @param1 And Age = @param2".
                var conditionsStatements = conditions.Keys.Select((key, index) => string.Format("{0} {1} {2}", key, strEqualityOperator, "@param" + (index + 1)));

                // string.Format uses the enum value's name, so SqlJoinCondition.And yields " And
                // ".
                string joinedWhereStatement = string.Format(" {0} ", condition);
                string statement = string.Format(s_sqlStatements.SelectWhere, string.Join(joinedWhereStatement, conditionsStatements));

                var conditionsSqlParam = conditions.Values.Select((value, index) => new SqlParameter("@param" + (index + 1), value)).ToArray();
                using (var connection = Context.GetConnection())
                using (SqlCommand command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, statement, conditionsSqlParam))
                {
                    IList<TDataObject> dataObjects = new List<TDataObject>();
                    using (SqlDataReader reader = ExecuteReader(command))
                    {
                        var dataReader = new SqlDataObjectReader(reader);
                        while (reader.Read())
                        {
                            TDataObject obj = new TDataObject();
                            obj.Fill(dataReader);
                            dataObjects.Add(obj);
                        }
                    }
                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("GetWhere on table {0}, ({1} row(s)): {2} ms.", s_sqlStatements.TableName, dataObjects.Count, StopChrono(stopwatch)).SetDetailedMessage(
                            command.CommandText)); // performance logging                      
                    }

                    return dataObjects;
                }
            });
        }

        /// <summary>
        /// Reads all rows with SelectAll but keeps only the Guid id extracted from each row by
        /// LantedorServer.GetId.
        /// </summary>
        protected IList<Guid> GetIds()
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                var stopwatch = StartChrono(); // performance logging 

                using (var connection = Context.GetConnection())
                using (var command = connection.CreateSqlTextCommandNoParam(IsolationLevel.ReadCommitted, s_sqlStatements.SelectAll))
                {
                    IList<Guid> ids = new List<Guid>();

                    using (var dataReader = ExecuteReader(command))
                    {
                        var reader = new SqlDataObjectReader(dataReader);
                        while (dataReader.Read())
                        {
                            ids.Add(LantedorServer.GetId(reader));
                        }
                    }

                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("GetIds on table {0}: ({1} rows) {2} ms.", s_sqlStatements.TableName, ids.Count, StopChrono(stopwatch))); // performance logging                      
                    }

                    return ids;
                }
            });
        }

        /// <summary>
        /// Two equality conditions joined by the given condition.
        /// </summary>
        protected IList<TDataObject> GetWhere(string column1, object value1, string column2, object value2, SqlJoinCondition condition)
        {
            return GetWhere(new Dictionary<string, object> { { column1, value1 }, { column2, value2 } }, condition, SqlEqualityOperator.Equals);

        }

        /// <summary>
        /// Returns the first row matching column = value, or default(TDataObject) when there is
        /// none; every matching row is still read.
        /// </summary>
        protected TDataObject GetWhere(string column, object value)
        {
            var result = GetMultipleWhere(column, value);
            return result.Count == 0 ? default(TDataObject) : result[0];


        }

        /// <summary>
        /// Returns rows whose columnName value is in values; an empty list returns an empty result
        /// without a database call, and the timer starts only after that check.
        /// </summary>
        protected IList<TDataObject> GetWhereIN<T>(string columnName, IEnumerable<T> values)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                IList<SqlParameter> param = new List<SqlParameter>();
                string strIds = BuildInList(values, param);


                if (string.IsNullOrEmpty(strIds))
                {
                    return Enumerable.Empty<TDataObject>().ToList();
                }


                var stopwatch = StartChrono(); // performance logging 

                StringBuilder sb= new StringBuilder(s_sqlStatements.SelectWhereIn).Append(columnName).Append(" IN (").Append(strIds).Append(")");
                using (var connection = Context.GetConnection())
                using (var command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, sb.ToString(), param))
                {
                    IList<TDataObject> whereInList = new List<TDataObject>();

                    using (SqlDataReader dataReader = ExecuteReader(command))
                    {
                        var reader = new SqlDataObjectReader(dataReader);
                        while (dataReader.Read())
                        {
                            var @object = new TDataObject();

                            @object.Fill(reader);

                            whereInList.Add(@object);
                        }
                    }

                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("GetWhereIN on table {0} ({1} items IN, {2} rows): {3} ms.", s_sqlStatements.TableName,
                            values.Count(), whereInList.Count, StopChrono(stopwatch))); // performance logging                      
                    }

                    return whereInList;
                }
            });

        }

        /// <summary>
        /// Runs one statement that updates the rows whose columnName is in values and returns the
        /// columns listed in columnsToGet for the updated rows, read as TDataObject.
        /// </summary>
        protected IList<TDataObject> UpdateAndGetUpdatedWhereIN<T>(string columnName, IEnumerable<T> values, Dictionary<string, object> updates, IList<string> columnsToGet)
        {
            return SqlCommandSafeCaller.ExecuteSafe(() =>
            {
                // Update values become @param1..@paramN first; BuildInList then appends its @in
                // parameters to the same list, so both name sets share one command.
                var param = updates.Values.Select((valueToInsert, paramIndex) => new SqlParameter
                {
                    Value = valueToInsert == null || (valueToInsert is DateTime && (DateTime)valueToInsert == DateTime.MinValue) ? DBNull.Value : valueToInsert,
                    ParameterName = "@param" + (paramIndex + 1),
                    SqlDbType = GetDbType(valueToInsert)
                }).ToList();

                string strIds = BuildInList(values, param);

                // An empty value list returns an empty result, and nothing is updated.
                if (string.IsNullOrEmpty(strIds))
                {
                    return Enumerable.Empty<TDataObject>().ToList();
                }

                var stopwatch = StartChrono(); // performance logging 

                var statement = new StringBuilder(s_sqlStatements.BuildUpdateAllStatementAndGetUpdatedWhere(updates, columnsToGet)).Append(columnName).Append(" IN (").Append(strIds).Append(")");

                using (var connection = Context.GetConnection())
                using (var command = connection.CreateSqlTextCommand(IsolationLevel.ReadCommitted, statement.ToString(), param))
                {
                    IList<TDataObject> updatedList = new List<TDataObject>();

                    using (var dataReader = ExecuteReader(command))
                    {
                        var reader = new SqlDataObjectReader(dataReader);
                        while (dataReader.Read())
                        {
                            var @object = new TDataObject();

                            @object.Fill(reader);

                            updatedList.Add(@object);
                        }
                    }

                    CommitTransaction(command);

                    if (Context.Logger.IsPerformanceEnabled)
                    {
                        Context.Logger.TracePerformance(new TraceEntry("UpdateAndGetWhereIN on table {0} ({1} items IN, {2} rows): {3} ms.", s_sqlStatements.TableName,
                            values.Count(), updatedList.Count, StopChrono(stopwatch))); // performance logging                      
                    }

                    return updatedList;
                }
            });
        }

        /// <summary>
        /// Runs a non-query with the retry extension and returns its affected-row count; on failure
        /// it rolls back the command's transaction and rethrows, so callers never reach their
        /// commit.
        /// </summary>
        protected int ExecuteNonQuery(SqlCommand command)
        {
            try
            {
                var result = command.ExecuteNonQueryWithRetry();

                // Debug tracing happens after a successful run and includes each parameter's name
                // and value.
                if (Context.Logger.IsDebugEnabled)
                {
                    Context.Logger.TraceDebug(new TraceEntry { Message = "Executing sql transaction: {0}", MessageArguments = new[] { command.CommandText }, DetailedMessage = ToString(command) });
                }

                return result;
            }
            catch (SqlException exception)
            {
                RollbackTransaction(command, exception);
                throw;
            }
            catch (SqlCommandException exception)
            {
                RollbackTransaction(command, exception);
                throw;
            }
        }

        /// <summary>
        /// Reader counterpart of ExecuteNonQuery with the same rollback-and-rethrow rule; the
        /// caller owns and must dispose the returned reader before committing.
        /// </summary>
        protected SqlDataReader ExecuteReader(SqlCommand command)
        {
            try
            {
                var result = command.ExecuteReaderWithRetry(CommandBehavior.Default);
                if (Context.Logger.IsDebugEnabled)
                {
                    Context.Logger.TraceDebug(new TraceEntry { Message = "Executing sql transaction: {0}", MessageArguments = new[] { command.CommandText }, DetailedMessage = ToString(command) });
                }

                return result;
            }
            catch (SqlException exception)
            {
                RollbackTransaction(command, exception);
                throw;
            }
            catch (SqlCommandException exception)
            {
                RollbackTransaction(command, exception);
                throw;
            }
        }

        /// <summary>
        /// Builds the text for an IN list and adds parameters for values that are not inlined; an
        /// empty sequence returns an empty string, which every caller treats as nothing to do.
        /// </summary>
        private static string BuildInList<T>(IEnumerable<T> values, ICollection<SqlParameter> parameters)
        {
            var items = new List<string>();
            foreach (var value in values)
            {
                object boxed = value;
                // Guid and IP address values are written inline between single quotes, using their
                // string form.
                if (boxed is Guid || boxed is System.Net.IPAddress)   //Guid and IP adresses are special
                {
                    items.Add("'" + boxed + "'");
                }
                else if (boxed is int || boxed is long || boxed is short || boxed is byte)
                {
                    // Integer types are written inline as digits.
                    items.Add(boxed.ToString());
                }
                else
                {
                    // Other values become parameters named by their position in the whole list.
                    // Example: (3, "x", g) yields "3,@in2,'g'" with one parameter @in2="x"; null
                    // becomes DBNull.
                    var name = "@in" + (items.Count + 1);
                    parameters.Add(new SqlParameter(name, boxed ?? DBNull.Value));
                    items.Add(name);
                }
            }

            return string.Join(",", items);
        }

        /// <summary>
        /// Maps a CLR value to the SQL type for a parameter; null maps to UniqueIdentifier, and any
        /// type not listed, such as short or double, falls back to NVarChar.
        /// </summary>
        private static SqlDbType GetDbType(object value)
        {
            if (value == null)
            {
                return SqlDbType.UniqueIdentifier;
            }

            if (value is bool)
            {
                return SqlDbType.Bit;
            }

            if (value is int)
            {
                return SqlDbType.Int;
            }

            if (value is long)
            {
                return SqlDbType.BigInt;
            }

            if (value is byte)
            {
                return SqlDbType.TinyInt;
            }

            if (value is Guid)
            {
                return SqlDbType.UniqueIdentifier;
            }

            if (value is string)
            {
                return SqlDbType.NVarChar;
            }

            if (value is DateTime)
            {
                return SqlDbType.DateTime;
            }

            if (value is decimal)
            {
                return SqlDbType.Decimal;
            }

            return SqlDbType.NVarChar;
        }

        /// <summary>
        /// Formats command text and each parameter as "name = value" lines for tracing; any
        /// exception while reading them returns a fixed message, so logging never throws from here.
        /// </summary>
        private static string ToString(SqlCommand insertCommand)
        {
            try
            {
                var stringBuilder = new StringBuilder();

                stringBuilder.AppendFormat("SQL command text: {0}\r\n", insertCommand.CommandText);
                stringBuilder.AppendFormat("SQL command parameters\r\n");
                foreach (SqlParameter parameter in insertCommand.Parameters)
                {
                    stringBuilder.AppendFormat("\t{0} = {1}\r\n", parameter.ParameterName, parameter.Value);
                }

                return stringBuilder.ToString();
            }
            catch (Exception)
            {
                return "Error: Cannot extract sql query";
            }
        }

        /// <summary>
        /// Commits the transaction attached to the command, so the command must have been created
        /// with one; a SqlException during commit triggers a rollback and is rethrown.
        /// </summary>
        protected void CommitTransaction(SqlCommand command)
        {
            try
            {
                command.Transaction.Commit();

                if (Context.Logger.IsDebugEnabled)
                {
                    Context.Logger.TraceDebug("Committing sql transaction");
                }
            }
            catch (SqlException exception)
            {
                RollbackTransaction(command, exception);
                throw;
            }
        }

        /// <summary>
        /// Calls DeleteAll on every referencing table, each of which first clears its own
        /// referencing tables.
        /// </summary>
        private void DeleteAllDependencies()
        {
            foreach (var group in m_foreignKeyGroupings)
            {
                foreach (var foreignKeyInfo in group)
                {
                    foreignKeyInfo.ReferencingTable.DeleteAll();
                }
            }
        }

        /// <summary>
        /// Deletes rows in each referencing table whose foreign-key column holds one of ids; an
        /// empty collection does nothing.
        /// </summary>
        private void DeleteDependencies(ICollection<TId> ids)
        {
            if (ids.Count < 1)
            {
                return;
            }

            foreach (var group in m_foreignKeyGroupings)
            {
                foreach (var foreignKeyInfo in group)
                {
                    // DeleteWhereIn on the referencing table cascades further to the tables that
                    // reference it.
                    foreignKeyInfo.ReferencingTable.DeleteWhereIn(foreignKeyInfo.ColumnName, ids);
                }
            }
        }

        /// <summary>
        /// Logs the failure as a warning with the command details, then rolls back the command's
        /// transaction.
        /// </summary>
        private void RollbackTransaction(SqlCommand insertCommand, Exception ex)
        {
            var traceEntry = new TraceEntry()
            {
                Exception = ex,
                Message = "Exception occurred while executing SQL transaction...",
                DetailedMessage = ToString(insertCommand)
            };
            Context.Logger.TraceWarning(traceEntry);

            try
            {
                insertCommand.Transaction.Rollback();
            }
            catch (Exception rollbackException)
            {
                Context.Logger.Assert(false, string.Format("A rollback operation failed.  Please investigate why with the bobcats team.\r\nException causing the rollback: {0}\r\nException in the rollback{1}", ex, rollbackException));
            }
        }
        #endregion
        #region Performance measurement

        /// <summary>
        /// Returns a started stopwatch for the performance traces; StopChrono ends it.
        /// </summary>
        protected Stopwatch StartChrono()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            return stopwatch;
        }

        /// <summary>
        /// Stops the stopwatch and returns the elapsed whole milliseconds.
        /// </summary>
        protected long StopChrono(Stopwatch stopwatch)
        {
            stopwatch.Stop();
            return stopwatch.ElapsedMilliseconds;
        }
        #endregion    
    }
}
