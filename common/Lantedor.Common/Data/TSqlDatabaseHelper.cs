using System;

namespace Lantedor.Data
{
    public static class TSqlDatabaseHelper
    {
        /// <summary>Whether the server named is an Azure SQL server (its name ends in database.windows.net).</summary>
        public static bool IsAzure(string server)
        {
            return !string.IsNullOrEmpty(server) && server.Trim().TrimEnd(',', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimEnd(',').EndsWith(".database.windows.net", StringComparison.OrdinalIgnoreCase);
        }
    }
}
