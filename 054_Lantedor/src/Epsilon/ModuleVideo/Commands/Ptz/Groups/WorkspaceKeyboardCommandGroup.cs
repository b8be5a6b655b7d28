/*
 * Serves as the base for PTZ command groups that act while a key is held. Execute folds keyboard,
 * CCTV keyboard and remote command events into two abstract hooks: key-down, which subclasses use
 * to start a motion, and key-up, which they use to stop it. IsInputSupported accepts a keyboard
 * event when a registered gesture's key and modifiers match, and any other event through each
 * gesture's own Matches.
 */
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Windows.Data.Commands;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    public abstract class WorkspaceKeyboardCommandGroup : WorkspaceCommandGroup
    {
        #region Method

        /// <summary>
        /// Runs on a press: KeyEventArgs.IsDown, a CCTV KeyTransition of Down, or a remote
        /// IsTransitionDown.
        /// </summary>
        protected abstract void ExecuteKeyDownCommand();
        /// <summary>
        /// Runs for every other transition of those three event types, so anything that is not Down
        /// counts as a release.
        /// </summary>
        protected abstract void ExecuteKeyUpCommand();

        #endregion



        #region Properties

        public override bool IsLocalOnly
        {
            get { return false; }
        }

        #endregion



        protected WorkspaceKeyboardCommandGroup(IWorkspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Input events of any other type, including null, are ignored, and neither hook runs.
        /// </summary>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            if (args.InputEvent is KeyEventArgs)
            {
                if (((KeyEventArgs)args.InputEvent).IsDown)
                {
                    ExecuteKeyDownCommand();
                }
                else
                {
                    ExecuteKeyUpCommand();
                }
            }
            else if (args.InputEvent is CctvKeyboardEventArgs)
            {
                if (((CctvKeyboardEventArgs)args.InputEvent).KeyTransition == KeyTransition.Down)
                {
                    ExecuteKeyDownCommand();
                }
                else
                {
                    ExecuteKeyUpCommand();
                }
            }
            else if (args.InputEvent is RemoteCommandEventArgs)
            {
                if (((RemoteCommandEventArgs)args.InputEvent).IsTransitionDown)
                {
                    ExecuteKeyDownCommand();
                }
                else
                {
                    ExecuteKeyUpCommand();
                }
            }
        }

        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Accepts a gesture type that includes any one of the keyboard, remote or CCTV flags.
            // Unlike the joystick base class, a partial overlap is enough.
            return (gestureType & (CommandGesturesType.Keyboard | CommandGesturesType.Remote | CommandGesturesType.CCTV)) != 0;
        }

        public override bool IsInputSupported(InputEventArgs args)
        {
            var keyEventArgs = args as KeyEventArgs;
            if (keyEventArgs != null)
            {
                if (m_inputGestureCollection != null)
                {
                    foreach (var inputGesture in m_inputGestureCollection)
                    {
                        // Example: a Left gesture with no modifiers matches a Left press with no
                        // modifier held, but not Ctrl+Left, because Keyboard.Modifiers must equal
                        // the gesture's modifier exactly.
                        var key = inputGesture.ExtractKey();
                        // A gesture that yields Key.None is skipped, so it never matches a
                        // keyboard event.
                        if (key != Key.None && key == keyEventArgs.Key && inputGesture.ExtractModifierKey() == Keyboard.Modifiers)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (m_inputGestureCollection != null)
            {
                 foreach (var inputGesture in m_inputGestureCollection)
                 {
                     if (inputGesture.Matches(null, args))
                        return true;
                 }
            }

            return false;
        }
    }
}
