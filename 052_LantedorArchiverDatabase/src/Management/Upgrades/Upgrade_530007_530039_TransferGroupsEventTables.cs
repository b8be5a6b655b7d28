using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    // It doesn't make sense, but the "TableNumber" occurrences should be replaced with (upgrade version - 530008)
    // Example: Upgrade 530009 will use this script, and replace the TableNumber with 1
    internal class Upgrade_530007_530039_TransferGroupsEventTables : UpgradeItem
    {
        string m_scriptUpgradeItem;
        int m_tableNumber;
        int m_upgradeVersionFirstTable = 530008;

        /// <summary>
        /// One instance per version step; example: upgradeVersion 530009 runs from 530008 and uses
        /// table number 1.
        /// </summary>
        public Upgrade_530007_530039_TransferGroupsEventTables(int upgradeVersion)
            : base(upgradeVersion - 1, upgradeVersion)
        {
            m_scriptUpgradeItem = Resources.Upgrade_530007_to_530039;
            // 530039 gives 31, the last table, which is also the step that drops SourceChanges.
            m_tableNumber = upgradeVersion - m_upgradeVersionFirstTable;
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
                // Only the last step appends the SourceChanges drop, ending in GO so it becomes
                // its own batch.
                if (m_tableNumber == 31)
                {
                    m_scriptUpgradeItem +=
                        "\r\nif exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[SourceChanges]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) \r\n" +
                        "drop table [dbo].[SourceChanges] \r\n" +
                        "GO\r\n";
                }

                // The substitution runs before splitting, so every batch carries the real table
                // number, including the appended one.
                m_scriptUpgradeItem = m_scriptUpgradeItem.Replace("TableNumber", m_tableNumber.ToString());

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

            // The appended drop adds one batch to the count on the final step.
            uint i = 0, count = (uint)scriptParts.Length;

            var sqlCommand = BuildCommand();

            foreach (string part in scriptParts)
            {
                sqlCommand.CommandText = part;
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }
        }
    }
}
