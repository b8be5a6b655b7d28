using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Lantedor.Data;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.StreamManagement.Role.DataLayer
{
  /// <summary>
  /// Context containing the database access information.
  /// </summary>
  public sealed class DataAccessContext : IDisposable
  {
    /// <summary>
    /// Connection pool size
    /// </summary>
    private const int ConnectionPoolSize = 100;

    /// <summary>
    /// This list holds every connection FillPool created, free or in use, and ClearPool disposes
    /// them. The queue holds only the free ones.
    /// </summary>
    private readonly List<SqlConnection> m_allConnections = new List<SqlConnection>();
    private readonly Queue<SqlConnection> m_connectionPool = new Queue<SqlConnection>();
    private readonly string m_connectionString;
    private bool m_isDisposed;
    private bool m_azureDatabase;

    /// <summary>
    /// Database name.
    /// </summary>
    public string Database { get; private set; }

    /// <summary>
    /// Gets or sets the logger.
    /// </summary>
    /// <value>The logger.</value>
    public ILogger Logger
    {
      get; set;
    }

    /// <summary>
    /// Context name
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Server name.
    /// </summary>
    public string Server { get; private set; }

    /// <summary>
    /// SqlServer user.
    /// </summary>
    public string User { get; private set; }

    /// <summary>
    /// SqlServer user password.
    /// </summary>
    public string Password { get; private set; }

    /// <summary>
    /// Creates a context containing all the database access information.
    /// </summary>
    /// <param name="name">Context name</param>
    /// <param name="server">Server name</param>
    /// <param name="database">Database name</param>
    /// <param name="user">SqlServer user</param>
    /// <param name="password">SqlServer user password</param>
    public DataAccessContext(string name, string server, string database, string user, string password)
      : this(name, server, database, user, password, false)
    {
    }

    /// <summary>
    /// Creates a context containing all the database access information.
    /// </summary>
    /// <param name="name">Context name</param>
    /// <param name="server">Server name.</param>
    /// <param name="database">Database name.</param>
    /// <param name="user">SqlServer user.</param>
    /// <param name="password">SqlServer user password.</param>
    /// <param name="openConnection">if true, will connect to database immediately.</param>
    public DataAccessContext(string name, string server, string database, string user, string password, bool openConnection)
    {
      Name = name;
      Server = server;
      Database = database;
      User = user;
      Password = password;

      Logger = GlobalLogManager.CreateInstanceLogger(this);

      SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
      sqlConnectionStringBuilder.ApplicationName = "MediaRouter";
      sqlConnectionStringBuilder.DataSource = Server;
      sqlConnectionStringBuilder.InitialCatalog = Database;
      // A null or empty user selects Windows integrated security, and the password is then
      // ignored.
      if (string.IsNullOrEmpty(User))
      {
        sqlConnectionStringBuilder.IntegratedSecurity = true;
      }
      else
      {
        sqlConnectionStringBuilder.UserID = User;
        sqlConnectionStringBuilder.Password = Password;
      }
      // This enables the asynchronous Begin/End command methods on these connections.
      sqlConnectionStringBuilder.AsynchronousProcessing = true;

      m_azureDatabase = TSqlDatabaseHelper.IsAzure(Server);
      // ADO.NET pooling is on only for Azure. Elsewhere this class keeps its own set of
      // always-open connections, so driver pooling is off.
      sqlConnectionStringBuilder.Pooling = m_azureDatabase;

      m_connectionString = sqlConnectionStringBuilder.ToString();
      // Outside Azure, this opens all 100 connections before the constructor returns.
      FillPool();
    }

    #region IDisposable

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~DataAccessContext()
    {
      Dispose(false);
    }

    /// <summary>
    /// True when resources are beings explictly released. False otherwise.
    /// </summary>
    /// <param name="isDisposing">if set to <c>true</c>, resources are beings explictly released.</param>
    private void Dispose(bool isDisposing)
    {
      // The flag is set only on explicit disposal, so the finalizer path releases nothing.
      if (!m_isDisposed)
      {
        if (isDisposing)
        {
          // The connections are cleared before the logger is disposed, because ClearPool may log
          // warnings.
          ClearPool();
          ((IDisposable)Logger).Dispose();

          m_isDisposed = true;
        }
      }
    }

    #endregion

    /// <summary>
    /// Handles the OnStateChange event of the Connection control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="stateChangeEventArgs">The <see cref="System.Data.StateChangeEventArgs"/> instance containing the event data.</param>
    private void OnStateChange(object sender, StateChangeEventArgs stateChangeEventArgs)
    {
      ConnectionState s = stateChangeEventArgs.CurrentState;
      // If any one connection closes or breaks, the whole pool is thrown away and rebuilt,
      // including connections that are currently handed out.
      if (s == ConnectionState.Closed || s == ConnectionState.Broken)
      {
        Logger.TraceWarning("Connection lost with database {0}. Resetting connection pool.", Database);

        // The lock is reentrant, so ClearPool's own lock on the same queue does not block here.
        lock (m_connectionPool)
        {
          ClearPool();
          // A database that cannot be reached makes FillPool throw; the error is logged here
          // rather than raised into the code that closed the connection, and GetConnection
          // opens fresh connections while the pool is short.
          try
          {
            FillPool();
          }
          catch (Exception e)
          {
            Logger.TraceWarning(e, "Error while refilling the connection pool. Details: {0}", e.Message);
          }
        }
      }
    }

    /// <summary>
    /// Gets a free connection to the database.
    /// </summary>
    /// <returns>A free connection to the database.</returns>
    public PooledSqlConnection GetConnection()
    {
      SqlConnection connection = null;
      DataAccessContext resource = this;

      lock (m_connectionPool)
      {
        if (m_connectionPool.Count != 0)
        {
          connection = m_connectionPool.Dequeue();
        }
        else
        {
          // When the queue is empty, a fresh connection is opened that is not counted in
          // m_allConnections, and it is passed on with a null context.
          resource = null;
        }
      }

      // The connection is opened outside the lock, so a slow open does not block other callers.
      if (resource == null)
      {
        connection = new SqlConnection(m_connectionString);
        connection.OpenWithRetry();
      }
      else if (m_azureDatabase)
      {
        // Azure connections wait closed in the queue and are opened on checkout, while the driver
        // pool supplies the physical link.
        if (connection != null && connection.State != ConnectionState.Open)
        {
          connection.OpenWithRetry();
        }
      }

      return new PooledSqlConnection(resource, connection);
    }

    /// <summary>
    /// Releases a connection.
    /// </summary>
    /// <param name="connection">The connection to be released.</param>
    public void ReleaseConnection(SqlConnection connection)
    {
      lock (m_connectionPool)
      {
        // A closed or broken connection is dropped, not re-queued. Outside Azure, its StateChange
        // event has already rebuilt the pool.
        if (connection.State == ConnectionState.Closed || connection.State == ConnectionState.Broken)
        {
          Logger.TraceWarning("Releasing a connection that is already closed.");
          return;
        }
        m_connectionPool.Enqueue(connection);

        if (m_azureDatabase)
        {
          // Closing returns the physical link to the ADO.NET pool, while the SqlConnection object
          // stays queued for reuse.
          connection.Close();
        }
      }
    }

    /// <summary>
    /// Status method for debugging.
    /// </summary>
    [DebugMethod(DisplayName = "DbConnectionStatus",
       Description = "Displays the state of the SQL connections.")]
    internal void Status()
    {
      StringBuilder builder = DebugMethodContext.Output;
      builder.AppendLine(" Database connection status ---------------------------");
      builder.AppendLine();
      try
      {
        // These counts are read without the lock, so they can be briefly inconsistent. For
        // example, 100 total with 97 queued reports 3 in use.
        int totalConnections = m_allConnections.Count;
        int freeConnections = m_connectionPool.Count;

        builder.AppendFormat("  Total number of connections: {0}\r\n", totalConnections);
        builder.AppendFormat(" Number of connections in use: {0}\r\n", totalConnections - freeConnections);
      }
      catch (Exception exception)
      {
        builder.AppendFormat(" *** ERROR : {0}\r\n", exception);
      }
      finally
      {
        builder.AppendLine();
      }

      builder.AppendLine("-------------------------------------------------------");
    }

    private void ClearPool()
    {
      lock (m_connectionPool)
      {
        foreach (SqlConnection connection in m_allConnections)
        {
          try
          {
            // The handler is removed before Close; otherwise Close would raise StateChange and
            // OnStateChange would clear and refill the pool from inside this loop. Azure
            // connections never subscribed.
            if (!m_azureDatabase)
            {
              connection.StateChange -= OnStateChange;
            }

            if (connection.State != ConnectionState.Closed)
            {
              connection.Close();
            }

            connection.Dispose();
          }
          catch (Exception e)
          {
            Logger.TraceWarning(e, "Error while closing connection. Details: {0}", e.Message);
          }
        }

        // Both lists are emptied together, so a connection that is still handed out is no longer
        // tracked and will later be released already closed.
        m_allConnections.Clear();
        m_connectionPool.Clear();
      }
    }

    /// <summary>
    /// Callers hold the lock on m_connectionPool, except the constructor, where no other thread can
    /// reach the pool yet.
    /// </summary>
    private void FillPool()
    {
      for (int i = 0; i < ConnectionPoolSize; ++i)
      {
        SqlConnection connection = new SqlConnection(m_connectionString);

        // Azure connections are queued unopened and get no StateChange handler, because
        // ReleaseConnection closes them on purpose and that would trigger a pool reset.
        if (!m_azureDatabase)
        {
          connection.StateChange += OnStateChange;
          connection.OpenWithRetry();
        }

        m_connectionPool.Enqueue(connection);
        m_allConnections.Add(connection);
      }
    }

  }

}
