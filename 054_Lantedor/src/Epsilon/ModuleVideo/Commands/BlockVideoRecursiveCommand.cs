/*
 * Declares a record-scoped camera command whose availability depends on two runtime conditions:
 * the DetachedVideo feature and the BlockUnblockVideo privilege. The icon is built once at
 * construction by passing a lock-video bitmap through EntityImage.RenderRecursiveImage. Evaluate,
 * IsInputGestureTypeSupported and IsInputSupported each ask the base class first and then AND in
 * both conditions, so all three must agree before the command is enabled or an input is accepted.
 * IsVisible checks only the privilege.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Commands;
using TranslationsEpsi = Lantedor.Sentinel.Resources.TLanguage;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Blocks the camera recursively.
    /// Applies privileges to the well and all the cameras under it
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    public sealed class BlockVideoRecursiveCommand : WorkspaceCommand
    {
        /// <summary>
        /// Rendered once in the constructor and returned by Icon on each read, so the recursive
        /// overlay is not redrawn for every query.
        /// </summary>
        private readonly ImageSource m_icon;
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => m_icon;
        public override Guid Id => WorkspaceCommands.BlockVideoRecursive;
        /// <summary>
        /// Check whether the user can execute the command.
        /// </summary>
        public override bool IsVisible // Privilege filtering
            => base.IsVisible && Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        public override string Name => TranslationsEpsi.GetString(9293);
        public override int Priority => 4;
        /// <summary>
        /// Record only, without ContextMenu, unlike the other record-scoped commands in this
        /// folder, which also carry ContextMenu.
        /// </summary>
        public override CommandScope Scope => CommandScope.Record;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockVideoRecursiveCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public BlockVideoRecursiveCommand(IWorkspace workspace) : base(workspace)
            => m_icon = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.LockVideo));

        /// <inheritdoc />
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // Runs first so the base decision is kept, because the statement below can only turn
            // CanExecute from true to false and never grant it.
            base.Evaluate(args);
            // &= evaluates the right side even when the base already said no, and inside it &&
            // skips the privilege query when the feature is unavailable. Example: base true,
            // feature on, privilege denied gives false.
            args.CanExecute &=
                FeatureAvailabilityManager.Instance.IsAvailable(VideoFeature.DetachedVideo) &&
                Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        }

        /// <inheritdoc />
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Same guard as Evaluate, applied to gesture types: a false base answer or either
            // false condition makes the gesture unsupported, and && stops at the first false.
            return base.IsInputGestureTypeSupported(gestureType) &&
                FeatureAvailabilityManager.Instance.IsAvailable(VideoFeature.DetachedVideo) &&
                Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        }

        /// <inheritdoc />
        public override bool IsInputSupported(System.Windows.Input.InputEventArgs args)
        {
            // Same three-way check for raw input events, keeping input handling consistent with
            // what Evaluate allows.
            return base.IsInputSupported(args) &&
                FeatureAvailabilityManager.Instance.IsAvailable(VideoFeature.DetachedVideo) &&
                Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        }
    }
}
