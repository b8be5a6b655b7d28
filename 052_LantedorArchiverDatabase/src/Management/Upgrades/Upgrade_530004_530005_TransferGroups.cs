using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// Runs the 530004 to 530005 script one GO batch at a time, reporting after each.
    /// </summary>
    internal class Upgrade_530004_530005_TransferGroups : UpgradeItem
    {
        string m_scriptUpgradeItem;

        public Upgrade_530004_530005_TransferGroups()
            : base(530004, 530005)
        {
            m_scriptUpgradeItem = Resources.Upgrade_530004_to_530005;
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
                // An exception stops the upgrade; batches already run are not rolled back here.
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }
        }




    }
}
