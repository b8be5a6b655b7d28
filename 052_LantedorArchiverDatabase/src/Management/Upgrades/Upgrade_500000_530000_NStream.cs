using System;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
   /// <summary>
   /// Upgrades 500000 to 530000 and then sets Source.Origin on every row to this archiver's id.
   /// </summary>
   public class Upgrade_500000_530000_NStream : UpgradeItem
    {
        string m_scriptUpgradeItem;
        private Guid m_guidArchiver;

        public Upgrade_500000_530000_NStream(Guid guidArchiver)
           : base(500000, 530000)
     {
            m_scriptUpgradeItem = Resources.Upgrade_500000_to_530000;
            m_guidArchiver = guidArchiver;
      }

        protected override void Execute()
        {
            // An empty id is rejected before anything runs so no row gets an empty Origin.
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

            // The count is one more than the batches to cover the Origin update that follows the
            // loop.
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

            sqlCommand.CommandText = "UPDATE [dbo].[Source] SET Origin = N'" + m_guidArchiver.ToString("D")+ "'";
            sqlCommand.ExecuteNonQuery();
            // The final 6/6-style report comes only after the Origin update has succeeded.
            OnProgess(count, count);
        }




    }
}
