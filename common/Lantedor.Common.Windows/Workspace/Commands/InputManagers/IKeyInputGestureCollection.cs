// Written from its callers in 054 (the CCTV keyboard keeps the keyboard gestures of each command).
namespace Lantedor.Workspace.Commands.InputManagers
{
    public interface IKeyInputGestureCollection
    {
        void Add(System.Windows.Input.InputGesture gesture);
    }
}
