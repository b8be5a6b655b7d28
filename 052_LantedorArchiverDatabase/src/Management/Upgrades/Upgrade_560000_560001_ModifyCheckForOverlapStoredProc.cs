using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <inheritdoc />
    /// <summary>
    /// This upgrade is to modify the CheckForOverlap stored procedure to include new UpdateMode type
    /// </summary>
    public class Upgrade_560000_560001_ModifyCheckForOverlapStoredProc : UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor

        /// <summary>
        /// Creates a new instance of the Upgrade_560000_560001_ModifyCheckForOverlapStoredProc class.
        /// </summary>
        public Upgrade_560000_560001_ModifyCheckForOverlapStoredProc()
            : base(560000, 560001)
        {
            m_scriptUpgradeItem = Resources.Upgrade_560000_to_560001;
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
                // Trimming drops the separator left by a trailing GO, avoiding an empty final
                // batch.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new[] { '~', '\r', '\n' });
                // Each element is one GO-delimited batch; GO is removed because the server does
                // not accept it in a command.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress counts batches, so two batches report 1/2 then 2/2.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in order on one command; the first exception ends the loop and the later
            // batches do not run.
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
