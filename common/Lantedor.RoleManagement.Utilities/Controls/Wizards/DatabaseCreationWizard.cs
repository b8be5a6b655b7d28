using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.RoleManagement.Utilities.Controls.Wizards
{
    /// <summary>The database creation page of a role of the given kind (its callers name both types).</summary>
    public class DatabaseCreationWizard : RoleDatabaseCreationWizard
    {
        public DatabaseCreationWizard(ExternalSystemType externalSystemType, string namePrefix)
            : base(externalSystemType, namePrefix)
        {
        }
    }
}
