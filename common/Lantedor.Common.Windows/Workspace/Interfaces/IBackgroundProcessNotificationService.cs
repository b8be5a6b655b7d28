// Written from its callers in 054.
namespace Lantedor.Workspace.Interfaces
{
    public interface IBackgroundProcessNotificationService
    {
    }
}
