// Test helper: an ADO.NET connection that answers each command with the next table queued on it
// and keeps the SQL it was sent, so 046's repositories run on input without SQL Server.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Tests.Parking
{
    /// <summary>
    /// Every command and transaction this connection creates points back to it, so all SQL run
    /// through it is recorded in Sql and every reader comes from Results. The state starts Open and
    /// changes only on Close or Open.
    /// </summary>
    class FakeDbConnection : DbConnection
    {
        /// <summary>
        /// Tables the test queues, consumed in the order reader queries run: the first
        /// ExecuteReader gets the first table enqueued. Once the queue is empty, readers get an
        /// empty table, so extra queries read no rows rather than failing.
        /// </summary>
        public readonly Queue<DataTable> Results = new Queue<DataTable>();
        /// <summary>
        /// Every CommandText sent through ExecuteNonQuery, ExecuteScalar or ExecuteReader, kept in
        /// call order, including queries that got no queued table.
        /// </summary>
        public readonly List<string> Sql = new List<string>();
        private ConnectionState m_state = ConnectionState.Open;

        public override string ConnectionString { get; set; }
        public override string Database => "Parking";
        public override string DataSource => "fake";
        public override string ServerVersion => "0";
        public override ConnectionState State => m_state;
        public override void ChangeDatabase(string databaseName) { }
        public override void Close() => m_state = ConnectionState.Closed;
        public override void Open() => m_state = ConnectionState.Open;
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new FakeTransaction(this);
        protected override DbCommand CreateDbCommand() => new FakeCommand(this);

        /// <summary>
        /// Builds an empty table from name and type pairs, for a test to fill and enqueue. For
        /// example, Table(("Id", typeof(Guid)), ("Plate", typeof(string))) gives a Guid column and
        /// a string column.
        /// </summary>
        public static DataTable Table(params (string Name, Type Type)[] columns)
        {
            var table = new DataTable();
            foreach (var c in columns) table.Columns.Add(c.Name, c.Type);
            return table;
        }
    }

    /// <summary>
    /// Commit and Rollback do nothing, so statements run inside a transaction stay recorded in Sql
    /// whichever one is called.
    /// </summary>
    class FakeTransaction : DbTransaction
    {
        private readonly FakeDbConnection m_connection;
        public FakeTransaction(FakeDbConnection connection) { m_connection = connection; }
        public override IsolationLevel IsolationLevel => IsolationLevel.ReadCommitted;
        protected override DbConnection DbConnection => m_connection;
        public override void Commit() { }
        public override void Rollback() { }
    }

    class FakeCommand : DbCommand
    {
        private readonly FakeDbConnection m_connection;
        /// <summary>
        /// Keeps the typed connection so SQL can be recorded, and also sets the base DbConnection
        /// so code reading command.Connection sees the same object.
        /// </summary>
        public FakeCommand(FakeDbConnection connection) { m_connection = connection; DbConnection = connection; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        /// <summary>
        /// Each command gets its own parameter collection; parameters are stored but the execute
        /// methods never read them.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection { get; } = new FakeParameters();
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new System.Data.SqlClient.SqlParameter();
        /// <summary>
        /// Records the text and reports one affected row, whatever the statement is.
        /// </summary>
        public override int ExecuteNonQuery() { m_connection.Sql.Add(CommandText); return 1; }
        /// <summary>
        /// Records the text and returns null, so callers see a scalar query with no value.
        /// </summary>
        public override object ExecuteScalar() { m_connection.Sql.Add(CommandText); return null; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            m_connection.Sql.Add(CommandText);
            return (m_connection.Results.Count > 0 ? m_connection.Results.Dequeue() : new DataTable()).CreateDataReader();
        }
    }

    /// <summary>
    /// List-backed collection. Name lookups use exact ParameterName equality, and the name-based
    /// overloads go through IndexOf, so an unknown name yields -1 and the list indexer then throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    class FakeParameters : DbParameterCollection
    {
        private readonly List<DbParameter> m_items = new List<DbParameter>();
        public override int Count => m_items.Count;
        public override object SyncRoot => m_items;
        /// <summary>
        /// Casts to DbParameter, so any other type throws InvalidCastException; returns the index
        /// of the item just added.
        /// </summary>
        public override int Add(object value) { m_items.Add((DbParameter)value); return m_items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => m_items.Clear();
        public override bool Contains(object value) => m_items.Contains((DbParameter)value);
        public override bool Contains(string value) => m_items.Exists(p => p.ParameterName == value);
        public override void CopyTo(Array array, int index) => ((System.Collections.ICollection)m_items).CopyTo(array, index);
        public override System.Collections.IEnumerator GetEnumerator() => m_items.GetEnumerator();
        public override int IndexOf(object value) => m_items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => m_items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => m_items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => m_items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => m_items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => m_items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => m_items[index];
        protected override DbParameter GetParameter(string parameterName) => m_items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => m_items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => m_items[IndexOf(parameterName)] = value;
    }
}
