// Written from its caller in 039: the visitor management page's view names it by an alias (beside System.Single) and
// uses nothing of it, so it stands here with no members.
namespace Lantedor.Workspace.Monitors
{
    public sealed class Single
    {
    }
}
