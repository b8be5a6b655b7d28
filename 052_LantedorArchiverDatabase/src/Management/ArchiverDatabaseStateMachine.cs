/*
 * Manages the lifecycle of an Archiver or Auxiliary Archiver database on top of the shared
 * DatabaseStateMachine, and removes the video files a database points to whenever that database is
 * dropped or overwritten. CreateDatabase and DropDatabase first call DeleteVideoFiles. It reads
 * every path from View_VideoFile over its own connection, raises DroppingCurrentDatabase if the
 * target is the database this machine is connected to, and passes the list to
 * DeleteFilesAndParentDirectories. State transitions run under StateLock: the old state is exited
 * before the new one is built and entered. Files that fail to delete get one more attempt 30
 * seconds later.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Lantedor.Archiver.Database.Management.States;
using Lantedor.Data;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Common;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Video.IO;

namespace Lantedor.Archiver.Database.Management
{
    /// <summary>
    /// ArchiverDatabaseStateMachine class overrides DatabaseStateMachine
    /// Access to this class is protected by a lock.
    /// </summary>
    public sealed class ArchiverDatabaseStateMachine : DatabaseStateMachine
    {
        public Guid ActualDatabaseOwner { get; set; }

        public Guid AgentId { get; set; }

        public bool OverwriteOwner { get; set; }

        public override string VersionTableName
        {
            get { return "SecurityCenterVersion"; }
        }

        /// <summary>
        /// Exposes the base connection so DeleteVideoFiles can compare its data source and database
        /// with the database being dropped.
        /// </summary>
        internal SqlConnection SqlConnection
        {
            get { return Connection; }
        }

        public event VoidDelegate DroppingCurrentDatabase;

        /// <summary>
        /// The flag chooses the database type handed to the base: Auxiliary when true, Archiver
        /// otherwise.
        /// </summary>
        public ArchiverDatabaseStateMachine(Guid agentId, ILogger logger, bool fIsAuxArch = false)
            : base(fIsAuxArch ? DatabaseTypes.Auxiliary : DatabaseTypes.Archiver, 560003, logger)
        {
            AgentId = agentId;
        }

        /// <summary>
        /// Creates the database version table.
        /// </summary>
        /// <param name="databaseServer">The database server.</param>
        /// <param name="instance">The instance.</param>
        public static void CreateDatabaseVersionTable(string databaseServer, string instance)
        {
            // A throwaway state machine with an empty agent id supplies the table name, type and
            // column names, so the version table matches what instances of this class read. The
            // logger and the machine are disposed once info is filled.
            var info = new DatabaseVersionTableCreationInfo();
            using (var logger = GlobalLogManager.GetClassLogger(typeof(ArchiverDatabaseStateMachine)))
            using (var stateMachine = new ArchiverDatabaseStateMachine(Guid.Empty, logger))
            {
                info.Version = 500000;
                info.VersionTableName = stateMachine.VersionTableName;
                info.Database = databaseServer;
                info.Instance = instance;
                info.Type = stateMachine.DatabaseType;
                info.DatabaseTypeColumnName = stateMachine.DatabaseTypeColumnName;
                info.VersionColumnName = stateMachine.VersionColumnName;

                DatabaseStateMachine.CreateDatabaseVersionTable(info);
            }
        }

        /// <summary>
        /// Create a New Archiver db, or Overwrite an existing one
        /// </summary>
        /// <param name="info"></param>
        public override void CreateDatabase(DatabaseCreateInfo info)
        {
            // Overwrite removes the files referenced by the existing database before the base
            // recreates it, because the paths can only be read while the old rows exist.
            if (info.Overwrite)
            {
                DeleteVideoFiles(info.Instance, info.Database, info.User, info.Password);
            }

            Logger.TraceInformation(string.Format("Archiver Create Database: {0}", info.Overwrite ? "Overwriting" : "Creating new DB"));

            base.CreateDatabase(info);
        }

        public override void DropDatabase(DatabaseDropInfo info)
        {
            // Files are deleted first because their paths are read from the database, which no
            // longer exists after base.DropDatabase.
            DeleteVideoFiles(info.Instance, info.Database, info.User, info.Password);

            base.DropDatabase(info);
        }

        public override void GoToStartupState()
        {
            // Under StateLock the current state is exited, the old connection is disposed and a
            // new, unopened connection is handed to the startup state.
            lock (StateLock)
            {
                if (State != null)
                {
                    State.Exit();
                }

                if (Connection != null)
                {
                    Connection.Dispose();
                }

                Connection = new SqlConnection();
                State = new ArchiverStartupState(ConnectionString, Connection, this);

                State.Enter();
            }
        }

        public void InvokeDroppingCurrentDatabase()
        {
            // Copying the delegate to a local stops a subscriber that unsubscribes between the
            // null check and the call from causing a null reference.
            var handler = DroppingCurrentDatabase;
            if (handler != null) handler();
        }

        public bool RefurbishDatabase()
        {
            // Runs the refurbish work through a short-lived RefurbishDatabaseState on the current
            // connection without changing State. The state is disposed after its result is
            // returned.
            using (var state = new RefurbishDatabaseState(ConnectionString, Connection, this))
            {
                return state.RefurbishDatabase();
            }
        }

        protected override void GoToCreating(DatabaseCreateInfo info)
        {
            // Unlike GoToStartupState, this keeps the existing connection and passes it to the
            // creating state together with the create info.
            lock (StateLock)
            {
                if (State != null)
                {
                    State.Exit();
                }

                State = new ArchiverDatabaseCreatingState(ConnectionString, Connection, this, info);
                State.Enter();
            }
        }

        /// <summary>
        /// Find the path of all the video file in db and delete them from disk.
        /// It is also deleting empty Divisions/Cameras folders
        /// </summary>
        /// <param name="dbInstance"></param>
        /// <param name="dbName"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        private void DeleteVideoFiles(string dbInstance, string dbName, string user, string password)
        {
            // When the database does not exist there is nothing to look up, so no files are
            // touched and no event is raised.
            if (!DatabaseHelper.DatabaseExists(dbInstance, dbName, user, password)) return;

            List<string> fileList = new List<string>();
            var csBuilder = new SqlConnectionStringBuilder
            {
                DataSource = dbInstance,
                InitialCatalog = dbName,
            };

            // An empty or null user selects Windows integrated security; otherwise the SQL login
            // and password are used.
            if (string.IsNullOrEmpty(user))
            {
                csBuilder.IntegratedSecurity = true;
            }
            else
            {
                csBuilder.UserID = user;
                csBuilder.Password = password;
            }

            string connectionString = string.Empty;
            // A failed query is only logged. The method continues with whatever paths were read
            // before the failure, possibly none.
            try
            {
                connectionString = csBuilder.ToString();

                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.OpenWithRetry();
                    using (var sqlCommand = new SqlCommand("SELECT Path FROM View_VideoFile", sqlConnection))
                    {
                        var sqlReader = sqlCommand.ExecuteReaderWithRetry();
                        while (sqlReader.Read())
                        {
                            fileList.Add(sqlReader.GetString(0));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceError(e, "Exception while querying existing VideoFiles from database {0}", dbInstance + "\\" + dbName);
            }

            // Subscribers are warned before files vanish only when the target matches this
            // machine's own connection, using an exact, case-sensitive comparison of data source
            // and database name.
            if (SqlConnection.DataSource.Equals(dbInstance) && SqlConnection.Database.Equals(dbName))
            {
                InvokeDroppingCurrentDatabase();
            }

            // Files that could not be deleted get one retry. The Elapsed handler disables the
            // timer first so it fires once, after 30000 ms, and any remaining failures are only
            // logged.
            var filesFailedToDelete = DeleteFilesAndParentDirectories(fileList);
            if (filesFailedToDelete.Any())
            {
                Logger.TraceError("Unable to delete some files while dropping the database. New attempt in 30 seconds.\r\n{0}",
                    filesFailedToDelete.Aggregate((a, b) => a + "\r\n" + b));

                var timerToRetryDeleteFiles = new System.Timers.Timer { Interval = 30000 };
                timerToRetryDeleteFiles.Elapsed += (t, args) =>
                {
                    timerToRetryDeleteFiles.Enabled = false;
                    var deleteFailed = DeleteFilesAndParentDirectories(filesFailedToDelete);
                    if (deleteFailed.Any())
                    {
                        Logger.TraceError("Last attempt to delete files while dropping the database failed (attempt made 30 seconds after database dropped).\r\n{0}",
                            deleteFailed.Aggregate((a, b) => a + "\r\n" + b));
                    }
                };

                timerToRetryDeleteFiles.Enabled = true;
            }
        }

        /// <summary>
        /// Returns the paths whose processing threw, in input order. An empty result means every
        /// file and directory step went through.
        /// </summary>
        private List<string> DeleteFilesAndParentDirectories(List<string> filesToDelete)
        {
            var filesFailedToDelete = new List<string>();

            foreach (string file in filesToDelete)
            {
                try
                {
                    if (ArchiveFile.Exists(file))
                    {
                        ArchiveFile.Delete(file);
                    }

                    //after delete video file, check and remove Camera/Folder
                    string parentDirectory = System.IO.Path.GetDirectoryName(file);
                    // Removes up to two empty directory levels above each file. For root\A\B\f, B
                    // is deleted once it holds no files or subfolders, then A is deleted under the
                    // same test; a non-empty B stops the climb.
                    if (!string.IsNullOrEmpty(parentDirectory) && System.IO.Directory.GetFiles(parentDirectory).Length == 0 && System.IO.Directory.GetDirectories(parentDirectory).Length == 0)
                    {
                        System.IO.Directory.Delete(parentDirectory);

                        // one more check to remove Division/Camera(Folder) folder
                        var cameraParentDirectory = System.IO.Path.GetDirectoryName(parentDirectory);
                        if (!string.IsNullOrEmpty(cameraParentDirectory) && System.IO.Directory.GetFiles(cameraParentDirectory).Length == 0 && System.IO.Directory.GetDirectories(cameraParentDirectory).Length == 0)
                        {
                            System.IO.Directory.Delete(cameraParentDirectory);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception, whether from the file or a directory step, records the file
                    // as failed. A retry may therefore find the file already gone and only redo
                    // the directory cleanup.
                    Logger.Debug?.Trace(e, "Exception deleting file while dropping the database. File: {0}", file);
                    filesFailedToDelete.Add(file);
                }
            }

            return filesFailedToDelete;
        }
    }
}
