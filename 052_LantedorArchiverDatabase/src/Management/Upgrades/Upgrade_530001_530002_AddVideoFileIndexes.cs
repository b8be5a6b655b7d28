/*
 * Upgrades the Archiver database from 530001 to 530002 by running one embedded script whole,
 * without splitting it. Progress is reported from the server's info messages.
 */
using System.Data.SqlClient;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    internal class Upgrade_530001_530002_AddVideoFileIndexes : UpgradeItem
    {
        private uint m_progressPoint;
        /// <summary>
        /// Progress reaches 32 of 32 only if the server sends exactly one info message per index;
        /// more or fewer messages end above or below that.
        /// </summary>
        private uint m_maxProgressPoint = 32;        // Number of index added in sql string

        public Upgrade_530001_530002_AddVideoFileIndexes()
           : base(530001, 530002)
        {

        }

        protected override void Execute()
        {
            var sqlCommand = BuildCommand();
            try
            {
                // The handler is attached only for this command and detached in finally, so later
                // use of the connection does not keep counting.
                sqlCommand.Connection.InfoMessage += Connection_InfoMessage;
                sqlCommand.CommandText = Resources.Upgrade_530001_to_530002;
                // Prepare takes too much time on very large tables
                sqlCommand.ExecuteNonQuery();
            }
            finally
            {
                sqlCommand.Connection.InfoMessage -= Connection_InfoMessage;
            }
        }

        private void Connection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            OnProgess(++m_progressPoint, m_maxProgressPoint);
        }
    }
}
