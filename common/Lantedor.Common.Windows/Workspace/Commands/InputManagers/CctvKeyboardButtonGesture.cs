// Written from its callers in 054 (the CCTV keyboard keeps the commands' keyboard button gestures): a command's
// gesture on a button of a CCTV keyboard. The keyboard's buttons reach the workspace through the keyboard service,
// not as WPF input, so no WPF input event matches it.
using System.Windows.Input;

namespace Lantedor.Workspace.Commands.InputManagers
{
    public class CctvKeyboardButtonGesture : InputGesture
    {
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            return false;
        }
    }
}
