using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// Create a proc to manage test connection 
    /// </summary>
    internal class Upgrade_530006_530007_ConnectionTestProc : UpgradeItem
    {
        string m_scriptUpgradeItem;

        /// <summary>
        /// The script is read once when the object is built.
        /// </summary>
        public Upgrade_530006_530007_ConnectionTestProc()
            : base(530006, 530007)
        {
            m_scriptUpgradeItem = Resources.Upgrade_530006_to_530007;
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

            // Progress total equals the number of GO batches after the trailing separators are
            // trimmed.
            uint i = 0, count = (uint)scriptParts.Length;

            var sqlCommand = BuildCommand();

            foreach (string part in scriptParts)
            {
                sqlCommand.CommandText = part;
                sqlCommand.CommandType = System.Data.CommandType.Text;
                // Batches run in script order, so later batches can depend on objects created
                // earlier.
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }
        }
    }
}
