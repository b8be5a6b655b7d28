/*
 * Serves as the base for joystick-driven PTZ command groups. It reports them as not local-only and
 * accepts only the joystick gesture type. It accepts an input event only when that event is a
 * JoystickEventArgs matched by one of the registered gestures.
 */
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    public abstract class WorkspaceJoystickCommandGroup : WorkspaceCommandGroup
    {
        public override bool IsLocalOnly
        {
            get { return false; }
        }

        protected WorkspaceJoystickCommandGroup(IWorkspace workspace) : base(workspace)
        {
        }

        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // A bit test on the flags: a gesture type that combines the joystick flag with other
            // flags still qualifies.
            return (gestureType & CommandGesturesType.Joystick) == CommandGesturesType.Joystick;
        }

        public override bool IsInputSupported(InputEventArgs args)
        {
            var joystickEventArgs = args as JoystickEventArgs;
            if (joystickEventArgs != null)
            {
                if (m_inputGestureCollection != null)
                {
                    foreach (var gesture in m_inputGestureCollection)
                    {
                        // Passes no target element, and the first matching gesture accepts the
                        // event. A null or empty collection, or any non-joystick event, yields
                        // false.
                        if (gesture.Matches(null, joystickEventArgs))
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
