using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// This upgrade is to add the owner guid to the database connection test stored procedure
    /// </summary>
    public class Upgrade_540002_540003_AddOwnerToConnectionTestStoredProc: UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor
        /// <summary>
        /// Creates a new instance of the Upgrade_540002_540003_AddOwnerToConnectionTestStoredProc class.
        /// </summary>
        public Upgrade_540002_540003_AddOwnerToConnectionTestStoredProc()
            : base(540002, 540003)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540002_to_540003;
        }
        #endregion

        #region UpgradeItem Members
        /// <summary>
        /// Upgrade the database.
        /// </summary>
        protected override void Execute()
        {
            UpgradeArchiverDB();
        }
        #endregion

        private void UpgradeArchiverDB()
        {
            string[] scriptToUpgradeItems;
            try
            {
                //we add a \r\n at the end so trim won't pass through all the string
                m_scriptUpgradeItem += "\r\n";
                //The strings are appended with '' around the arguments, we need to ignore these characters.  
                //We add some characters that we are 99,9% sure it won't be in the script.
                m_scriptUpgradeItem = m_scriptUpgradeItem.Replace("GO\r\n", "~\r\n");
                // Trimming drops the separator left by a trailing GO so no empty batch is executed
                // at the end.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new[] { '~', '\r', '\n' });
                // Each element is one GO-delimited batch; GO is stripped because it is a
                // client-side separator, not T-SQL.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress counts batches, for example five batches report 1/5 through 5/5.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in order on one command; an exception leaves the later batches
            // unexecuted.
            foreach (var inscriptToUpgradeItem in scriptToUpgradeItems)
            {
                cmd.CommandText = inscriptToUpgradeItem;
                cmd.CommandType = CommandType.Text;
                // ReSharper disable once UnusedVariable
                var nb = cmd.ExecuteNonQuery();
                progress++;
                OnProgess(progress, totalProgress);
            }
        }
    }
}
