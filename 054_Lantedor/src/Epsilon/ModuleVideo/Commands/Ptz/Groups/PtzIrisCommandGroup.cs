/*
 * Turns a signed joystick or remote speed into PTZ iris commands. Execute reads the speed from a
 * joystick event, from an ExecuteCommandEventArgs forwarded as the parameter, or from a remote
 * command's parameter. It then dispatches stop, open or close through the workspace command
 * manager. The sign picks the direction, and the magnitude becomes the speed argument.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Resources;
using Lantedor.Windows.Data.Commands;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz.Groups
{
    /// <summary> Command Group class when PTZ camera iris control is done</summary>
    public sealed class PtzIrisCommandGroup : WorkspaceJoystickCommandGroup
    {
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Ptz_Iris); }
        }

        public override Guid Id
        {
            get { return WorkspaceCommands.PtzIrisGroup; }
        }

        public override string Name
        {
            get { return TLanguage.GetString(5306); }
        }

        public PtzIrisCommandGroup(IWorkspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Marks the command executable and handled unconditionally; no camera or privilege check
        /// is made here.
        /// </summary>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        public override void Execute(ExecuteCommandEventArgs args)
        {
            var commandManager = Workspace.CommandManager;

            // Stays null when the input is of no recognized kind or the command manager is
            // missing, and then nothing is dispatched.
            int? speed = null;

            if (args.InputEvent is JoystickEventArgs && commandManager != null)
            {
                var joystickEventArgs = (JoystickEventArgs)args.InputEvent;
                speed = joystickEventArgs.Speed;
            }
            else if (args.Parameter is ExecuteCommandEventArgs && commandManager != null)
            {
                // A command can arrive wrapped, with its original args as the parameter. The speed
                // then comes from the inner joystick event, or, for an inner remote command, from
                // the inner parameter.
                var commandArgs = (ExecuteCommandEventArgs)args.Parameter;
                if (commandArgs.InputEvent is JoystickEventArgs)
                {
                    var eventArgs = (JoystickEventArgs)commandArgs.InputEvent;
                    speed = eventArgs.Speed;
                }
                else if (commandArgs.InputEvent is RemoteCommandEventArgs)
                {
                    speed = (int)commandArgs.Parameter;
                }
            }
            else if (args.InputEvent is RemoteCommandEventArgs && commandManager != null)
            {
                speed = (int)args.Parameter;
            }

            if (speed != null)
            {
                // Example: a speed of 0 stops the iris, 25 dispatches open with 25, and -25
                // dispatches close with 25 after Math.Abs.
                if (speed == 0)
                {
                    commandManager.DispatchCommand(WorkspaceCommands.PtzStopIris, null);
                }
                else if (speed > 0)
                {
                    commandManager.DispatchCommand(WorkspaceCommands.PtzIrisOpen, speed);
                }
                else
                {
                    commandManager.DispatchCommand(WorkspaceCommands.PtzIrisClose, Math.Abs(speed.Value));
                }
            }
        }
    }
}
