using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// This upgrade is to modify the Ranking views to include the new AudioDevice table.
    /// </summary>
    public class Upgrade_540005_540006_ModifyRankingViews:UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor
        /// <summary>
        /// Creates a new instance of the Upgrade_540005_540006_ModifyRankingViews class.
        /// </summary>
        public Upgrade_540005_540006_ModifyRankingViews()
            : base(540005, 540006)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540005_to_540006;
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
            string[] scriptToUpgradeItems = null;
            try
            {
                //we add a \r\n at the end so trim won't pass through all the string
                m_scriptUpgradeItem += "\r\n";
                //The strings are appended with '' around the arguments, we need to ignore these characters.  
                //We add some characters that we are 99,9% sure it won't be in the script.
                m_scriptUpgradeItem = m_scriptUpgradeItem.Replace("GO\r\n", "~\r\n");
                // Trimming removes the separator left by a trailing GO, so the last element of the
                // split is not an empty batch sent to the server.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new char[] { '~', '\r', '\n' });
                // Each element is one batch that was separated by a GO line; GO itself is never
                // sent because SQL Server does not accept it inside a command.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new char[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress is counted in batches, so three GO-separated batches report 1/3, 2/3 and
            // 3/3.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in script order on the same command; a failing batch throws and the
            // later batches are never run.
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
