using System;
using Lantedor.Data;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
  /// <summary>
  /// Data Access object for the Media Router
  /// </summary>
  public sealed class DataAccess : IDataAccess
  {
    private readonly DataAccessContext m_context;
    private bool m_isDisposed;

    #region General info tables

    /// <summary>
    /// Gets the lantedor server data access.
    /// </summary>
    public LantedorServerDataAccess LantedorServer
    {
      get;
      private set;
    }

    #endregion

    #region Detailed info tables

    /// <summary>
    /// Gets the IP range data access.
    /// </summary>
    public IpRangeDataAccess IpRange
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the network route data access.
    /// </summary>
    public NetworkRouteDataAccess NetworkRoute
    {
      get; private set;
    }

    /// <summary>
    /// Gets the stream filter data access.
    /// </summary>
    public StreamFilterDataAccess StreamFilter
    {
      get; private set;
    }

    /// <summary>
    /// Gets the stream filter agent data access.
    /// </summary>
    public StreamFilterAgentDataAccess StreamFilterAgent
    {
      get; private set;
    }

    /// <summary>
    /// Gets the stream locator data access.
    /// </summary>
    public StreamLocatorDataAccess StreamLocator
    {
      get; private set;
    }

    /// <summary>
    /// Gets the stream owner data access.
    /// </summary>
    public StreamOwnerDataAccess StreamOwner
    {
      get; private set;
    }

    /// <summary>
    /// Gets the stream source data access
    /// </summary>
    public StreamSourceDataAccess StreamSource
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the subnet data access.
    /// </summary>
    /// <value>The subnet data access.</value>
    public SubnetDataAccess Subnet
    {
      get;
      private set;
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAccess"/> class.
    /// </summary>
    /// <param name="server">DB server.</param>
    /// <param name="database">DB name.</param>
    /// <param name="user">user to connect to the DB.</param>
    /// <param name="password">user password to connect to the DB.</param>
    public DataAccess(string server, string database, string user, string password)
      : this(server, database, user, password, false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAccess"/> class.
    /// </summary>
    /// <param name="server">DB server.</param>
    /// <param name="database">DB name.</param>
    /// <param name="user">user to connect to the DB.</param>
    /// <param name="password">user password to connect to the DB.</param>
    /// <param name="openConnection">if set to <c>true</c> [open connection].</param>
    public DataAccess(string server, string database, string user, string password, bool openConnection)
      : this(new DataAccessContext("DataAccess", server, database, user, password, openConnection))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAccess"/> class.
    /// </summary>
    /// <param name="context">Context that contains the database information.</param>
    public DataAccess(DataAccessContext context)
    {
      // Every accessor shares this one context, so they all draw connections from the same pool.
      m_context = context;

      // These accessors must exist before LantedorServer and Subnet are built, because those two
      // receive them as foreign-key tables.
      StreamFilterAgent = new StreamFilterAgentDataAccess(m_context, this);
      NetworkRoute = new NetworkRouteDataAccess(m_context, this);
      StreamOwner = new StreamOwnerDataAccess(m_context, this);
      IpRange = new IpRangeDataAccess(m_context, this);
      StreamFilter = new StreamFilterDataAccess(m_context, this);
      StreamSource = new StreamSourceDataAccess(m_context, this);
      StreamLocator = new StreamLocatorDataAccess();
      // StreamOwner and StreamFilterAgent are registered as foreign-key tables of LantedorServer
      // under the name "LantedorServer".
      LantedorServer = new LantedorServerDataAccess(context, this,
                                                  new ForeignKeyTableInfo<IDataAccessObject>(StreamOwner, "LantedorServer"),
                                                  new ForeignKeyTableInfo<IDataAccessObject>(StreamFilterAgent, "LantedorServer"));
      // NetworkRoute is listed twice because it refers to Subnet under two names, SubnetFrom and
      // SubnetTo. LantedorServer must already be built here.
      Subnet = new SubnetDataAccess(m_context, this,
                                    new ForeignKeyTableInfo<IDataAccessObject>(LantedorServer, "Subnet"),
                                    new ForeignKeyTableInfo<IDataAccessObject>(IpRange, "Subnet"),
                                    new ForeignKeyTableInfo<IDataAccessObject>(NetworkRoute, "SubnetFrom"),
                                    new ForeignKeyTableInfo<IDataAccessObject>(NetworkRoute, "SubnetTo"));

      // This runs last because it is handed this whole object, so every accessor property must
      // already be assigned.
      DBIntegrityValidator.RunIntegrityValidation(this);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAccess"/> class.
    /// </summary>
    public DataAccess()
      : this(@"(local)\SQLExpress", "StreamLocatorSQL", string.Empty, string.Empty, false)
    {
    }

    #region IDisposable

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~DataAccess()
    {
      // The finalizer passes false, so it only sets the flag. The accessors and the context are
      // managed objects that may already have been finalized.
      Dispose(false);
    }

    /// <summary>
    /// Disposes the specified is disposing.
    /// </summary>
    /// <param name="isDisposing">if set to <c>true</c> the object is being disposed explictly.</param>
    private void Dispose(bool isDisposing)
    {
      if (!m_isDisposed)
      {
        if (isDisposing)
        {
          // The accessors are disposed before the context they share.
          StreamFilterAgent.Dispose();
          NetworkRoute.Dispose();
          StreamOwner.Dispose();
          IpRange.Dispose();
          StreamFilter.Dispose();
          StreamSource.Dispose();
          LantedorServer.Dispose();
          Subnet.Dispose();

          // The context goes last because it owns the connections that the accessors use.
          m_context.Dispose();
        }
        m_isDisposed = true;
      }
    }
    #endregion
  }

}
