using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// Runs the 540000 to 540001 script split on GO lines.
    /// </summary>
    internal class Upgrade_540000_540001_ModifyInsertTransferResult : UpgradeItem
    {
        string m_scriptUpgradeItem;

        public Upgrade_540000_540001_ModifyInsertTransferResult()
            : base(540000, 540001)
        {
            m_scriptUpgradeItem = Resources.Upgrade_540000_to_540001;
        }

        protected override void Execute()
        {
            UpgradeArchiverDB();
        }

        /// <summary>
        /// Divide the script in functions and execute it
        /// </summary>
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

            // Each executed batch is one progress step out of the batch count.
            uint i = 0, count = (uint)scriptParts.Length;

            var sqlCommand = BuildCommand();

            foreach (string part in scriptParts)
            {
                sqlCommand.CommandText = part;
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // A failed batch stops here and leaves the earlier batches applied.
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }
        }
    }
}
