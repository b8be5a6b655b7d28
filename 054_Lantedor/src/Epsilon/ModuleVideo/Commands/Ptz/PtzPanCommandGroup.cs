using System;
using System.Windows.Media;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Workspace.Commands;
using Lantedor.Windows.Data.Input;
using Lantedor.Windows.Data.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
    /// <summary>
    /// Represents a workspace group command for Ptz pan.
    /// </summary>
    public sealed class PtzPanCommandGroup : WorkspaceJoystickCommandGroup
    {
        /// <summary>
        /// Gets the icon that is associated with this command group.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.PtzPanRight);

        /// <summary>
        /// Gets the ID of the command.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzPanGroup;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => TLanguage.GetString(5307);

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzPanCommandGroup"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzPanCommandGroup(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Evaluates with the specified arguments.
        /// </summary>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // The group accepts execution unconditionally; whether a camera can pan is not checked
            // here, and Handled stops further evaluation of this command.
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// executes the specified arguments.
        /// </summary>
        /// <param name="args">The <see cref="ExecuteCommandEventArgs"/> instance containing the event data.</param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            ICommandManager commandManager = Workspace.CommandManager;
            int? speed = null;

            // Three input shapes carry a speed: a joystick event directly, a wrapped execute args
            // whose own input is joystick or remote, or a remote command whose parameter is the
            // speed. Every branch also needs a command manager, so a null manager leaves speed
            // null and nothing is dispatched.
            if (args.InputEvent is JoystickEventArgs && commandManager != null)
            {
                var joystickEventArgs = (JoystickEventArgs)args.InputEvent;
                speed = joystickEventArgs.Speed;
            }
            else if (args.Parameter is ExecuteCommandEventArgs && commandManager != null)
            {
                var parameterEventArgs = (ExecuteCommandEventArgs)args.Parameter;

                if (parameterEventArgs.InputEvent is JoystickEventArgs)
                {
                    var joystickEventArgs = (JoystickEventArgs)parameterEventArgs.InputEvent;
                    speed = joystickEventArgs.Speed;
                }
                else if (parameterEventArgs.InputEvent is RemoteCommandEventArgs)
                {
                    // For a wrapped remote command the speed sits in the inner Parameter; a
                    // non-int there throws on this cast.
                    speed = (int)parameterEventArgs.Parameter;
                }
            }
            else if (args.InputEvent is RemoteCommandEventArgs && commandManager != null)
            {
                // A remote command carries the signed speed as a boxed int in Parameter; any other
                // type throws here.
                speed = (int)args.Parameter;
            }

            // Null means the input was not recognised or there was no command manager, so no
            // command is sent at all.
            if (speed != null)
            {
                // Zero is the joystick returning to centre, so an explicit stop is sent instead of
                // a zero-speed move.
                if (speed == 0)
                {
                    commandManager.DispatchCommand(WorkspaceCommands.PtzPanStop, null);
                }
                else
                {
                    if (speed > 0)
                    {
                        // Positive speed pans right with the speed passed through unchanged, for
                        // example 40 becomes PanRight with 40.
                        commandManager.DispatchCommand(WorkspaceCommands.PtzPanRight, speed);
                    }
                    else
                    {
                        // Negative speed pans left with the magnitude only, for example -40
                        // becomes PanLeft with 40, so the target command always receives a
                        // positive speed.
                        commandManager.DispatchCommand(WorkspaceCommands.PtzPanLeft, Math.Abs(speed.Value));
                    }
                }
            }
        }
    }
}
