namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>Which database to create, where, as whom, and whether an existing one is replaced.</summary>
    public class DatabaseCreateInfo
    {
        public string Instance { get; set; }

        public string Database { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public bool Overwrite { get; set; }
    }
}
