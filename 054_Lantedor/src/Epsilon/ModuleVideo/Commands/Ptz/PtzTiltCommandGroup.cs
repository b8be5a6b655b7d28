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
    /// Represents a workspace group command for Ptz tilt.
    /// </summary>
    public sealed class PtzTiltCommandGroup : WorkspaceJoystickCommandGroup
    {
        /// <summary>
        /// Gets the icon that is associated with this command group.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.PtzTiltDown);

        /// <summary>
        /// Gets the ID of the command.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzTiltGroup;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => TLanguage.GetString(5308);

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzTiltCommandGroup"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzTiltCommandGroup(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Evaluates with the specified arguments.
        /// </summary>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // The group accepts execution unconditionally; whether a camera can tilt is not
            // checked here, and Handled stops further evaluation of this command.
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

            // Same three input shapes as the pan group: direct joystick, wrapped execute args
            // holding joystick or remote input, or a remote command with the speed as Parameter. A
            // null command manager leaves speed null.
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
                    // For a wrapped remote command the speed is the inner Parameter; a non-int
                    // value throws on this cast.
                    speed = (int)parameterEventArgs.Parameter;
                }
            }
            else if (args.InputEvent is RemoteCommandEventArgs && commandManager != null)
            {
                // The remote command's Parameter must be a boxed int holding the signed speed,
                // otherwise this cast throws.
                speed = (int)args.Parameter;
            }

            // Unrecognised input or a missing command manager leaves speed null and nothing is
            // dispatched.
            if (speed != null)
            {
                // Zero means the stick is centred, so tilt is stopped explicitly rather than moved
                // at zero speed.
                if (speed == 0)
                {
                    commandManager.DispatchCommand(WorkspaceCommands.PtzTiltStop, null);
                }
                else
                {
                    if (speed > 0)
                    {
                        // Positive speed tilts down, so the axis sign is the reverse of the up
                        // direction; for example 25 becomes TiltDown with 25.
                        commandManager.DispatchCommand(WorkspaceCommands.PtzTiltDown, speed);
                    }
                    else
                    {
                        // Negative speed tilts up with its magnitude, for example -25 becomes
                        // TiltUp with 25, so the target always receives a positive speed.
                        commandManager.DispatchCommand(WorkspaceCommands.PtzTiltUp, Math.Abs(speed.Value));
                    }
                }
            }
        }
    }
}
