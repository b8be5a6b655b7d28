using Lantedor.AccessControl.AccessManager.RoleEntity;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Where the role's subsystems report their health.</summary>
    public interface ISubSystemDiagnostics
    {
        void Report(SubSystemHealthReport report);
    }
}
