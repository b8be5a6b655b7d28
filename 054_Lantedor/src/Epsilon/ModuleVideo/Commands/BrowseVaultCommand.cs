/*
 * Opens the vault view through the workspace's IVideoService and passes along an optional string
 * parameter. Evaluate does not consult the base class. It enables the command and overrides its
 * name and icon only when the proxy reports the Epsilon application type, and it marks the event
 * handled in every case.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using TranslationsEpsi = Lantedor.Sentinel.Resources.TLanguage;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Define the BrowseVault command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    [AllowOfflineExecution]
    public sealed class BrowseVaultCommand : WorkspaceCommand
    {
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.LargeImage.BrowseTheVault);
        public override Guid Id => WorkspaceCommands.BrowseVault;
        public override string Name => TranslationsEpsi.GetString(10171);
        /// <summary>
        /// None, so none of the ContextMenu, Record or Wall scopes used by the other commands here
        /// apply.
        /// </summary>
        public override CommandScope Scope => CommandScope.None;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseVaultCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public BrowseVaultCommand(IWorkspace workspace) : base(workspace) { }

        /// <inheritdoc />
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // Only for epsilon.
            if (Workspace.Proxy.ApplicationType == ApplicationType.Epsilon)
            {
                args.CanExecute = true;
                args.OverridenName = Name;
                args.OverridenIcon = Icon;
            }
            // Set unconditionally, including for other application types, where CanExecute is left
            // as it came in.
            args.Handled = true;
        }

        /// <inheritdoc />
        public override void Execute(ExecuteCommandEventArgs args)
        {
            // as yields null for any non-string parameter, and that null is passed on to ShowVault
            // unchanged.
            var param = args.Parameter as string;
            IVideoService service = Workspace.Services.Get<IVideoService>();
            // If no IVideoService is registered, nothing is shown, yet the event is still marked
            // handled on the next line.
            service?.ShowVault(param);
            args.Handled = true;
        }
    }
}
