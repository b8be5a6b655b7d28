namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>Where a role keeps its database: server instance, name and credentials.</summary>
    public interface IDatabaseConfiguration
    {
        string DatabaseInstance { get; }
        string DatabaseName { get; }
        string DatabaseUser { get; }
        string DatabasePassword { get; }
        string DatabaseFolder { get; }
        int DatabaseUsageAsPercentage { get; }
    }
}
