// Written from its callers in 054.
namespace Lantedor.Workspace.Commands.InputManagers
{
    public interface IKeyInputGestureCollection
    {
    }
}
