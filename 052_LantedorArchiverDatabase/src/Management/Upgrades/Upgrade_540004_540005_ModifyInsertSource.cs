using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// This upgrade is to modify InsertSource.
    /// </summary>
    public class Upgrade_540004_540005_ModifyInsertSource : UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor

        /// <summary>
        /// Creates a new instance of the Upgrade_540004_540005_ModifyInsertSource class.
        /// </summary>
        public Upgrade_540004_540005_ModifyInsertSource()
            : base(540004, 540005)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540004_to_540005;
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
                // Trimming removes the separator left by a trailing GO, so the split gives no
                // empty final batch.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new[] { '~', '\r', '\n' });
                // Each element is one GO-separated batch; GO is dropped because the server does
                // not accept it as a statement.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress is counted in batches, for example 4 batches report 1/4 up to 4/4.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in order on one command; an exception stops the upgrade at the failing
            // batch.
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
