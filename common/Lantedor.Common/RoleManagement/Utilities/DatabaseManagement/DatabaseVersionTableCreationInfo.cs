using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>What <see cref="DatabaseStateMachine.CreateDatabaseVersionTable"/> writes: where, which table and columns, which type and version.</summary>
    public class DatabaseVersionTableCreationInfo
    {
        public string Database { get; set; }
        public string Instance { get; set; }
        public string VersionTableName { get; set; }
        public string DatabaseTypeColumnName { get; set; }
        public string VersionColumnName { get; set; }
        public DatabaseTypes Type { get; set; }
        public int Version { get; set; }
    }
}
