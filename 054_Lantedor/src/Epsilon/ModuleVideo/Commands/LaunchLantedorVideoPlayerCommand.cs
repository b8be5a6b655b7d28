/*
 * Starts the separate video player executable from the application's base directory. The command
 * is always enabled and handled, is marked for offline execution, and makes no workspace checks.
 * Execute creates a Process, starts it and returns without waiting for the player to exit.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.VideoSurveillance.Resources;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Represents the command used to launch the Lantedor Video Player
    /// </summary>
    [Synergis.Common.Config.Enumerations.AllowOfflineExecutionAttribute]
    [Synergis.Windows.Data.Application.SupportedApplicationType(Synergis.Common.Enumerations.ApplicationType.SynergisOrchid)]
    [Synergis.Common.Config.Enumerations.FeatureAvailabilityAttribute(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class LaunchLantedorVideoPlayerCommand : WorkspaceCommand
    {
        //-----------------------------------------------------------------------------------
        #region Properties

        public override System.Windows.Media.ImageSource Icon
        {
            get
            {
                return Sentinel.Resources.ImageProvider.GetImageSource(VideoSurveillance.Resources.Images.LargeImage.VideoPlayerExe);
            }
        }

        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.LaunchLantedorVideoPlayer;
            }
        }

        public override string Name
        {
            get
            {
                // The name is a fixed string and is not localized through TLanguage.
                return "Lantedor Video Player";
            }
        }

        public override CommandScope Scope
        {
            get
            {
                return CommandScope.Local;
            }
        }
        #endregion

        //-----------------------------------------------------------------------------------
        #region Constructor

        public LaunchLantedorVideoPlayerCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        #endregion

        //-----------------------------------------------------------------------------------
        #region Public methods

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // ARGUMENT VALIDATION
            args.CanExecute = true;
            // The command is enabled whatever the workspace or connection state.
            args.Handled = true;
        }

        public override void Execute(ExecuteCommandEventArgs args)
        {
            System.Diagnostics.Process lantedorVideoPlayer = new System.Diagnostics.Process();
            // The file name is resolved from the application folder rather than through the
            // usual Windows search of the working directory and PATH.
            lantedorVideoPlayer.StartInfo = new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantedorVideoPlayer.exe"));
            // If the executable is missing from the base directory, Start throws. Nothing here
            // catches the exception, so Handled stays unset.
            lantedorVideoPlayer.Start();
            args.Handled = true;
        }
        #endregion
    }
}
