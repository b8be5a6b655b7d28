using System;
using System.Data;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// This upgrade is to add the FusionStream related tables Source and FusionStream.
    /// </summary>
    public class Upgrade_560001_560002_AddFusionStreamRelatedTables : UpgradeItem
    {
        private string m_scriptUpgradeItem;

        #region Constructor

        /// <summary>
        /// Creates a new instance of the Upgrade_560001_560002_AddFusionStreamRelatedTables class.
        /// </summary>
        public Upgrade_560001_560002_AddFusionStreamRelatedTables()
            : base(560001, 560002)
        {
            m_scriptUpgradeItem = Resources.Upgrade_560001_to_560002;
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
                // Trimming removes the separator of a trailing GO so no empty batch is sent last.
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd(new[] { '~', '\r', '\n' });
                // Each element is one batch between GO lines; GO is dropped since it is not a
                // T-SQL statement.
                scriptToUpgradeItems = m_scriptUpgradeItem.Split(new[] { '~' });
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            uint progress = 0;
            // Progress is one step per batch, for example four batches report 1/4 to 4/4.
            uint totalProgress = (uint)scriptToUpgradeItems.Length;
            var cmd = BuildCommand();

            // Batches run in script order; a failing batch throws and stops the upgrade at that
            // point.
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
