using System;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
   /// <summary>
   /// Upgrades an auxiliary database from 510000 to 530004, then stamps every Source row with this
   /// archiver's id.
   /// </summary>
   public class UpgradeAux_510000_530004_NStream : UpgradeItem
    {
        string m_scriptUpgradeItem;
        private Guid m_guidArchiver;

        public UpgradeAux_510000_530004_NStream(Guid guidArchiver)
           : base(510000, 530004)
     {
            m_scriptUpgradeItem = Resources.UpgradeAux_510000_to_530004;
            m_guidArchiver = guidArchiver;
      }

        protected override void Execute()
        {
            // The id is checked before any SQL runs, so an empty Guid leaves the database
            // untouched.
            if (m_guidArchiver == Guid.Empty)
                throw new UpgradeException("Archiver Guid not set.");
            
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

            // One extra step is counted for the final Origin update; example: 5 batches report 1/6
            // through 5/6, then 6/6.
            uint i = 0, count = (uint)(scriptParts.Length + 1);
            var sqlCommand = BuildCommand();
            
            foreach (string part in scriptParts)
            {
                sqlCommand.CommandText = part;
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.ExecuteNonQuery();
                i++;

                OnProgess(i, count);
            }

            // The Guid, formatted as "D", has only hex digits and hyphens, so the quoted literal
            // stays well-formed.
            sqlCommand.CommandText = "UPDATE [dbo].[Source] SET Origin = N'" + m_guidArchiver.ToString("D") + "'";
            sqlCommand.ExecuteNonQuery();
            OnProgess(count, count);
        }




    }
}
