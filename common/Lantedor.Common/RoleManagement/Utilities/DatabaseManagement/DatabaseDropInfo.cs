namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>A request to drop a role database.</summary>
    public class DatabaseDropInfo
    {
        public string Instance { get; set; }
        public string Database { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
