using System;
using System.Data.SqlClient;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    /// <summary>
    /// Runs the identity script batch by batch; progress comes from server info messages, not from
    /// batch count.
    /// </summary>
    internal class Upgrade_530000_530001_Identity : UpgradeItem
    {
        private uint m_progressPoint;
        /// <summary>
        /// Each info message adds one step toward 130, so the total must match the messages the
        /// script emits.
        /// </summary>
        private uint m_maxProgressPoint = 130;        // Number of Alter table in sql string

        public Upgrade_530000_530001_Identity()
           : base(530000, 530001)
        {

        }

        /// <summary>
        /// The appended newline lets a trailing GO match "GO\r\n"; a "~" elsewhere in the script
        /// would also split a batch.
        /// </summary>
        protected string[] SplitSqlCommands(string wholeScript)
        {
            try
            {
                // making sure we dont lose last statement-command at end of string
                wholeScript += "\r\n";

                // replace command's delimiter to to something that #won't change# the accurate part of the script (in this case, string constraint )
                wholeScript = wholeScript.Replace("GO\r\n", "~\r\n");

                // removing trailing space at end of string to ensure the string array doesn't include an empty string at the end
                wholeScript = wholeScript.TrimEnd('~', '\r', '\n');

                // split script into command
                return wholeScript.Split('~');
            }
            catch (Exception ex)
            {
                throw new UpgradeException("Script file could not be loaded.", ex);
            }
        }

        protected override void Execute()
        {
            var sqlCommandString = Resources.Upgrade_530000_to_530001;

            foreach (var command in SplitSqlCommands(sqlCommandString))
            {
                // A new command per batch, with the handler attached and then removed in finally,
                // so a handler never stays attached to the connection.
                using (var sqlCommand = BuildCommand())
                {
                    try
                    {
                        sqlCommand.Connection.InfoMessage += Connection_InfoMessage;
                        sqlCommand.CommandText = command;
                        // Prepare takes too much time on very large tables
                        using (sqlCommand.ExecuteReader())
                        {
                        }
                    }
                    finally
                    {
                        sqlCommand.Connection.InfoMessage -= Connection_InfoMessage;
                    }
                }
            }
        }

        private void Connection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            OnProgess(++m_progressPoint, m_maxProgressPoint);
        }
    }
}
