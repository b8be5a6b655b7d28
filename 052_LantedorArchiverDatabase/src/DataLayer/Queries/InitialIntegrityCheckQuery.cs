namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Validates the integrity of sources and collections
    /// </summary>
    internal class InitialIntegrityCheckQuery : SqlQuery
    {
        /// <summary>
        /// QueryType keeps its default value; only the integrity flag marks what this query does.
        /// </summary>
        public InitialIntegrityCheckQuery()
        {
            CheckDatabaseIntegrity = true;
        }
    }
}
