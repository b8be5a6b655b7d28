using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// Runs the 530002 to 530003 script one GO batch at a time, one progress step per batch.
    /// </summary>
    internal class Upgrade_530002_530003_BackupCache : UpgradeItem
    {
        string m_scriptUpgradeItem;

        public Upgrade_530002_530003_BackupCache()
            : base(530002, 530003)
        {
            m_scriptUpgradeItem = Resources.Upgrade_530002_to_530003;
        }

        protected override void Execute()
        {
            UpgradeArchiverDB();
        }

        private void UpgradeArchiverDB()
        {
            string[] scriptParts;

            //split string by command, the delimiter will be E.O.C (End of command => GO)
            //Looking for GO command 
            try
            {
                // making sure we dont lose last statement-command at end of string
                m_scriptUpgradeItem = m_scriptUpgradeItem += "\r\n";

                // replace command's delimiter to to something that #won't change# the accurate part of the script (in this case, string constraint )
                m_scriptUpgradeItem = m_scriptUpgradeItem.Replace("GO\r\n", "~\r\n");

                // removing trailing space at end of string to ensure the string array doesn't include an empty string at the end
                m_scriptUpgradeItem = m_scriptUpgradeItem.TrimEnd('~', '\r', '\n');

                // split script into command
                scriptParts = m_scriptUpgradeItem.Split('~');
            }
            catch (System.Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }

            // The batch count is the progress total; example: 3 batches report 1/3, 2/3, 3/3.
            uint i = 0, count = (uint)scriptParts.Length;

            var sqlCommand = BuildCommand();

            foreach (string part in scriptParts)
            {
                sqlCommand.CommandText = part;
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // All batches share one command; a failing batch stops the upgrade, and the ones
                // before it stay applied.
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }
        }
    }
}
