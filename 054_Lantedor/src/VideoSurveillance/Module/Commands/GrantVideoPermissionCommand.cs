using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Media;

namespace Lantedor.VideoSurveillance.Module.Commands
{
    /// <summary>
    /// Initiates Video Permission Granting Process.
    /// </summary>
    [SupportedApplicationType(ApplicationType.GroupsManager, ApplicationType.Config)]
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class GrantVideoPermissionCommand : WorkspaceCommand
    {
        #region Public Properties

        /// <summary>
        /// Get the command private group.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Cameras; }
        }

        /// <summary>
        /// Gets the command icon.
        /// </summary>
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.PrivacyProtected); }
        }

        /// <summary>
        /// Gets the command unique ID.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.GrantVideoPermission; }
        }

        /// <summary>
        /// Gets the command name.
        /// </summary>
        public override string Name
        {
            // This name is a fixed string and not taken from the localized resources like the
            // other commands.
            get { return "#STM# Grant video permission"; }
        }

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope
        {
            // With no scope and IsVisible false, the command is not placed in any menu and is
            // reached only by its ID.
            get { return CommandScope.None; }
        }

        /// <summary>
        /// Gets a value indicating if the command is visible.
        /// </summary>
        public override bool IsVisible
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of this class using provided parameters.
        /// </summary>
        /// <param name="workspace"></param>
        public GrantVideoPermissionCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// GrantVideoPermissionCommand can be executed when the video service allows granting video permission.
        /// </summary>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // The base evaluation runs first, then its CanExecute is overwritten by the video
            // service check below.
            base.Evaluate(args);

            // Execution needs the video service to exist and report that granting is available; a
            // missing service disables the command.
            var videoService = Workspace.Services.Get<IVideoService>();
            if (videoService != null &&
                videoService.IsGrantingVideoPermissionAvailable)
            {
                args.CanExecute = true;
            }
            else
            {
                args.CanExecute = false;
            }

            // Marked handled so no other evaluation overrides this result.
            args.Handled = true;
        }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="args"></param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            base.Execute(args);
            var videoService = Workspace.Services.Get<IVideoService>();
            // A missing service makes Execute a silent no-op, even though Evaluate already
            // disables the command in that case.
            if (videoService != null)
            {
                videoService.ShowGrantVideoPermissionDlg();
            }
        }
    }
}
