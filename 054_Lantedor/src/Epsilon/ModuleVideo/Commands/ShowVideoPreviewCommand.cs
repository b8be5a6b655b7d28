/*
 * Lets the Editor application open live video for a camera identified by a Guid parameter.
 * Evaluate resolves the camera through the entity manager. It enables the command only when the
 * camera exists, supports live video, is not a sequence, and the user holds AllowVideo on it.
 * Execute hands the Guid to IVideoService.ShowLiveCamera. Both methods step aside when an earlier
 * handler has already set Handled.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Resources;
using Lantedor.Workspace.Commands;
using TranslationsEpsi = Lantedor.Sentinel.Resources.TLanguage;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Command to display the live video of the selected camera.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Editor)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    public sealed class ShowVideoPreviewCommand : WorkspaceCommand
    {
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.LiveVideo);
        public override Guid Id => WorkspaceCommands.ShowVideoPreview;
        public override string Name => TranslationsEpsi.GetString(2433);
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowVideoPreviewCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ShowVideoPreviewCommand(IWorkspace workspace) : base(workspace) { }

        /// <inheritdoc />
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // A prior handler's decision wins, and this command does not override it.
            if (args.Handled)
            {
                return;
            }

            // Any non-Guid parameter, including null, leaves both CanExecute and Handled
            // untouched.
            if (args.Parameter is Guid cameraId)
            {
                var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(cameraId);
                // All four checks must pass, and a null camera short-circuits before any member is
                // read.
                if (camera != null &&
                    camera.IsFeatureSupported(CameraFeatureCapabilties.LiveVideo) &&
                    !camera.IsSequence &&
                    Workspace.Privileges.HasPrivilege(cameraId, Synergis.Common.Enumerations.Privilege.AllowVideo))
                {
                    args.CanExecute = true;
                    // Set only on success, so a failed check leaves the event open to other
                    // handlers.
                    args.Handled = true;
                }
            }
        }

        /// <inheritdoc />
        public override void Execute(ExecuteCommandEventArgs args)
        {
            if (args.Handled)
            {
                return;
            }

            if (args.Parameter is Guid cameraId)
            {
                IVideoService service = Workspace.Services.Get<IVideoService>();
                // With no registered IVideoService, no video opens and no error is raised.
                service?.ShowLiveCamera(cameraId);
            }
            // Marked handled even when the parameter was not a Guid and nothing was shown, unlike
            // Evaluate, which leaves such a case unhandled.
            args.Handled = true;
        }
    }
}
