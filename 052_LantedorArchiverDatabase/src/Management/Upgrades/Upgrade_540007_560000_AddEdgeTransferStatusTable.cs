using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <inheritdoc />
    /// <summary>
    /// This upgrade is to add the EdgeTransferStatus table.
    /// </summary>
    public class Upgrade_540007_560000_AddEdgeTransferStatusTable : UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor

        /// <summary>
        /// Creates a new instance of the Upgrade_540007_560000_AddEdgeTransferStatusTable class.
        /// </summary>
        public Upgrade_540007_560000_AddEdgeTransferStatusTable()
            : base(540007, 560000)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540007_to_560000;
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
                // Trimming removes the separator from a trailing GO so the split ends with a real
                // batch, not an empty one.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new[] { '~', '\r', '\n' });
                // Each element is one batch between GO lines; GO itself is never sent to the
                // server.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress is counted per batch, so three batches report 1/3, 2/3, 3/3.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in script order; a failing batch throws and the upgrade stops there.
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
