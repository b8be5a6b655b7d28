using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// This upgrade is to add the Ranking views.
    /// </summary>
    public class Upgrade_540003_540004_AddRankingViews:UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor
        /// <summary>
        /// Creates a new instance of the Upgrade_540003_540004_AddRankingViews class.
        /// </summary>
        public Upgrade_540003_540004_AddRankingViews()
            : base(540003, 540004)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540003_to_540004;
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
                // Trimming drops the separator left by a trailing GO, which would otherwise yield
                // an empty last batch.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new[] { '~', '\r', '\n' });
                // Each element is one batch between GO lines; GO is removed since the server
                // rejects it inside a command.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress is one step per batch, so two batches report 1/2 then 2/2.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in script order; the first failing batch throws and stops the rest.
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
