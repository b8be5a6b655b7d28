using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// Modify OOSP_GetBeforeAndAfter to support resolutions
    /// </summary>
    public class Upgrade_540006_540007_ModifyBeforeAndAfterStoredProc : UpgradeItem
    {
        string m_scriptUpgradeItem;

        /// <summary>
        /// The script is loaded from resources once, at construction.
        /// </summary>
        public Upgrade_540006_540007_ModifyBeforeAndAfterStoredProc()
            : base(540006, 540007)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540006_to_540007;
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

            // Example: 2 batches report 1/2 then 2/2.
            uint i = 0, count = (uint)scriptParts.Length;

            var sqlCommand = BuildCommand();

            foreach (string part in scriptParts)
            {
                sqlCommand.CommandText = part;
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // Batches run strictly in order on a single command object.
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }
        }
    }
}
