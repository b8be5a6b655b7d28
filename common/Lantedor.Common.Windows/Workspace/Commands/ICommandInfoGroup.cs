// The client module framework: the group a workspace command is shown in (menus, toolbars).
namespace Lantedor.Workspace.Commands
{
    /// <summary>A group of workspace commands.</summary>
    public interface ICommandInfoGroup
    {
    }
}
