namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>A request to create (or overwrite) a role database.</summary>
    public class DatabaseCreateInfo
    {
        public string Instance { get; set; }
        public string Database { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool Overwrite { get; set; }
    }
}
