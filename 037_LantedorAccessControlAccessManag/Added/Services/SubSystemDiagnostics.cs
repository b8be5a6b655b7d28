using Lantedor.AccessControl.AccessManager.RoleEntity;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Hands a subsystem's health report to the role service, which makes it part of the role's health.</summary>
    public class SubSystemDiagnostics : ISubSystemDiagnostics
    {
        private readonly AccessManagerRoleService m_service;

        public SubSystemDiagnostics(AccessManagerRoleService service)
        {
            m_service = service;
        }

        public void Report(SubSystemHealthReport report)
        {
            m_service.Post(new RoleCommand.ProcessSubSystemHealthReport(report));
        }
    }
}
