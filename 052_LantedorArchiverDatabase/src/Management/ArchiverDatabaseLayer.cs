namespace Lantedor.Archiver.Database.Management
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Data.SqlClient;
  using Lantedor.Archiver.Database.Management.Upgrades;
  using Lantedor.RoleManagement.Utilities.DatabaseManagement;
  using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;
  using Lantedor.ServiceModel.Publishing;
  using Lantedor.VideoSurveillance.Common;
  using Upgrades;

  /// <summary>
  /// ArchiverDatabaseLayer class
  /// </summary>
  public sealed class ArchiverDatabaseLayer : AgentDatabaseLayer
  {
    /// <summary>
    /// Migration version of archiver database stored procedures
    /// </summary>
    public const int MigrationVersion = 500000;

    /// <summary>
    /// Owner column name.
    /// </summary>
    public const string OwnerColumnName = "Owner";

    /// <summary>
    /// Version of the current storage database
    /// </summary>
    public const int Version = 560003;

    /// <summary>
    /// Version table name.
    /// </summary>
    public const string VersionTableName = "SecurityCenterVersion";

    /// <summary>
    /// Stores the state machine
    /// </summary>
    private ArchiverDatabaseStateMachine m_databaseStateMachine;

    /// <summary>
    /// Gets the Archiver role's guid.
    /// </summary>
    public static Guid ArchiverGuid { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this is an aux archiver or not.
    /// </summary>
    public static bool IsAuxArchiver { get; private set; }

    /// <summary>
    /// Get database size on disk with the specific information
    /// </summary>
    /// <returns>Specific information</returns>
    public override NameValueCollection GetSpecificDatabaseInformation()
    {
      var info = base.GetSpecificDatabaseInformation();
      if (this.CurrentState == DatabaseState.DatabaseReady)
      {
        // -1 and "?" are the values reported when their query fails, since each failure is
        // swallowed independently.
        var eventCount = -1;
        var srcCount = -1;
        var videoFileCount = -1;
        var deletionVideoFileCount = -1;
        var databaseSize = "?";

        try
        {
          // Each count runs in its own try block, so one failing query does not stop the others
          // from being reported.
          using (var cmd = new SqlCommand("SELECT COUNT(*) FROM [View_Event]", this.m_databaseStateMachine.SqlConnection))
          {
            eventCount = Convert.ToInt32(cmd.ExecuteScalar());
          }
        }
        catch (Exception)
        {
          ////Nothing you can do here
        }

        try
        {
          using (var cmd = new SqlCommand("SELECT COUNT(*) FROM [Source]", this.m_databaseStateMachine.SqlConnection))
          {
            srcCount = Convert.ToInt32(cmd.ExecuteScalar());
          }
        }
        catch (Exception)
        {
          ////Nothing you can do here
        }

        try
        {
          using (var cmd = new SqlCommand("SELECT COUNT(*) FROM [View_VideoFile]", this.m_databaseStateMachine.SqlConnection))
          {
            videoFileCount = Convert.ToInt32(cmd.ExecuteScalar());
          }
        }
        catch (Exception)
        {
          ////Nothing you can do here
        }

        try
        {
          // Counts video files with a LostDateTime, which the report shows alongside the total.
          using (var cmd = new SqlCommand("SELECT COUNT(*) FROM [View_VideoFile] WHERE (LostDateTime IS NOT NULL)", this.m_databaseStateMachine.SqlConnection))
          {
            deletionVideoFileCount = Convert.ToInt32(cmd.ExecuteScalar());
          }
        }
        catch (Exception)
        {
          ////Nothing you can do here
        }

        try
        {
          databaseSize = DatabaseHelper.GetDatabaseSize(m_databaseStateMachine.ServerName, m_databaseStateMachine.DatabaseName, m_databaseStateMachine.DatabaseUser, m_databaseStateMachine.DatabasePassword);
        }
        catch (Exception)
        {
          // ignored
        }

        info["STE_ARCHIVER_DB_INFO_EVENT_COUNT"] = eventCount.ToString();
        info["STE_ARCHIVER_DB_INFO_SOURCE_COUNT"] = srcCount.ToString();
        // With no lost files, only the plain total is reported; otherwise a keyed string carries
        // the total and the lost count. A failed lost count of -1 also takes this path.
        if (deletionVideoFileCount == 0)
        {
          info["STE_ARCHIVER_DB_INFO_VIDEOFILE_COUNT"] = videoFileCount.ToString();
        }
        else
        {
          info["STE_ARCHIVER_DB_INFO_VIDEOFILE_COUNT"] = "STE_ARCHIVER_DB_INFO_VIDEOFILELOST " + videoFileCount + " " + deletionVideoFileCount;
        }

        info["STE_ARCHIVER_DB_INFO_SIZEONDISK"] = databaseSize;
      }
      else
      {
        // When the database is not ready, no statistics are queried and only the state is
        // reported.
        info["Database state"] = this.CurrentState.ToString();
      }

      return info;
    }

    /// <summary>
    /// The method is used to initialize the AgentDatabaseMigrator.
    /// </summary>
    /// <param name="roleEntityGuid">The role's entity guid</param>
    /// <param name="databaseStateMachine">The state machine</param>
    /// <param name="serviceDomain">The service domain</param>
    public override void Initialize(Guid roleEntityGuid, IDatabaseStateMachine databaseStateMachine, ServiceDomain serviceDomain)
    {
      // The static flags are set before base.Initialize, so any upgrade enumeration it triggers
      // sees the right archiver kind and GUID.
      ArchiverDatabaseLayer.IsAuxArchiver = databaseStateMachine.DatabaseType == SqlServerDatabaseType.AuxArchiver;
      ArchiverDatabaseLayer.ArchiverGuid = roleEntityGuid;

      // The cast throws if another state machine type is passed; the statistics queries depend on
      // this field.
      this.m_databaseStateMachine = (ArchiverDatabaseStateMachine)databaseStateMachine;

      base.Initialize(roleEntityGuid, databaseStateMachine, serviceDomain);

      // The owner is set after base initialization and always uses the role GUID.
      databaseStateMachine.OwnerGuid = ArchiverGuid;
    }

    /// <summary>
    /// Points the layer at a new state machine of the archiver (051's SqlManager after the layer
    /// changed): its statistics are read from that database and its owner is the archiver.
    /// </summary>
    /// <param name="databaseStateMachine">The state machine</param>
    /// <param name="archiverGuid">The archiver role's guid</param>
    public void RegisterBackupStatusProvider(ArchiverDatabaseStateMachine databaseStateMachine, Guid archiverGuid)
    {
      this.m_databaseStateMachine = databaseStateMachine;
      if (archiverGuid != Guid.Empty)
      {
        ArchiverDatabaseLayer.ArchiverGuid = archiverGuid;
        databaseStateMachine.OwnerGuid = archiverGuid;
      }
    }

    /// <summary>
    /// Get the database upgrade items.
    /// </summary>
    /// <returns>Enumerator of the database items</returns>
    protected override IEnumerable<UpgradeItem> GetDatabaseUpgradeItems()
    {
      // Aux and regular archivers take different paths up to 530004 and then share every later
      // step; order matters because each step starts from the version the previous one produced.
      if (IsAuxArchiver)
      {
        yield return new UpgradeAux_510000_530004_NStream(ArchiverGuid);
      }
      else
      {
        yield return new Upgrade_500000_530000_NStream(ArchiverGuid);
        yield return new Upgrade_530000_530001_Identity();
        yield return new Upgrade_530001_530002_AddVideoFileIndexes();
        yield return new Upgrade_530002_530003_BackupCache();
        yield return new Upgrade_530003_530004_StoredProcs();
      }

      yield return new Upgrade_530004_530005_TransferGroups();
      yield return new Upgrade_530005_530006_OnvifGuidUpgrade();
      yield return new Upgrade_530006_530007_ConnectionTestProc();

      // One upgrade item per version from 530008 to 530039 inclusive, 32 steps in all, each
      // created with its target version.
      for (int upgradeVersion = 530008; upgradeVersion <= 530039; upgradeVersion++)
      {
        yield return new Upgrade_530007_530039_TransferGroupsEventTables(upgradeVersion);
      }

      yield return new Upgrade_530039_530040_BigIntsSizeStoredProcs();
      yield return new Upgrade_530040_540000_UpgradeVersionNumber();
      yield return new Upgrade_540000_540001_ModifyInsertTransferResult();
      yield return new Upgrade_540001_540002_AddEncryptedColumToVideoFile();
      yield return new Upgrade_540002_540003_AddOwnerToConnectionTestStoredProc();
      yield return new Upgrade_540003_540004_AddRankingViews();
      yield return new Upgrade_540004_540005_ModifyInsertSource();
      yield return new Upgrade_540005_540006_ModifyRankingViews();
      yield return new Upgrade_540006_540007_ModifyBeforeAndAfterStoredProc();
      yield return new Upgrade_540007_560000_AddEdgeTransferStatusTable();
      yield return new Upgrade_560000_560001_ModifyCheckForOverlapStoredProc();
      yield return new Upgrade_560001_560002_AddFusionStreamRelatedTables();
      // The last step must end at the Version constant, 560003; add new steps after it and raise
      // Version to match.
      yield return new Upgrade_560002_560003_AddElementarystreamAndCertificateTable();
    }
  }
}
