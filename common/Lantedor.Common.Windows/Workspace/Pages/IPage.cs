// Written from its implementer in 049 (ConfigurationPage).
namespace Lantedor.Workspace.Pages
{
    /// <summary>A page of the workspace: a task the user opens in a tab of a monitor.</summary>
    public interface IPage
    {
    }
}
