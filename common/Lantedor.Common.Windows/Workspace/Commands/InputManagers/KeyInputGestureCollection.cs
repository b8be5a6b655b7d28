// Written from its callers in 054 (the CCTV keyboard keeps the keyboard gestures of each command).
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Lantedor.Workspace.Commands.InputManagers
{
    public class KeyInputGestureCollection : Collection<InputGesture>, IKeyInputGestureCollection
    {
    }
}
