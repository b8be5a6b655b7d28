using System;

namespace Lantedor.Data
{
    /// <summary>How full a database is, in percent of its allowed size.</summary>
    public class DatabaseUsageEventArgs : EventArgs
    {
        public DatabaseUsageEventArgs(string dataServer, string databaseName, double databaseUsage)
        {
            DataServer = dataServer;
            DatabaseName = databaseName;
            DatabaseUsage = databaseUsage;
        }

        public string DataServer { get; private set; }
        public string DatabaseName { get; private set; }
        public double DatabaseUsage { get; private set; }
    }
}
