/*
 * Declares the record- and context-menu-scoped command for unprotecting a video file, offered in
 * both Epsilon and Editor. Visibility depends on the UnprotectVideoFile privilege. Evaluate,
 * IsInputGestureTypeSupported and IsInputSupported each start from the base class answer and then
 * require both that privilege and the UnprotectVideo feature. It follows the same guard pattern as
 * BlockVideoRecursiveCommand, with its own feature and privilege, and the class is left unsealed.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Reporting;
using Lantedor.Platform.Reporting.Input;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Reporting.Datasets;
using Lantedor.VideoSurveillance.Reporting.Inputs;
using Lantedor.VideoSurveillance.Reporting.Themes;
using Lantedor.Workspace.Commands;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Unprotect video command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon, ApplicationType.Editor)]
    [FeatureAvailability(VideoFeature.UnprotectVideo)]
    public class UnprotectVideoCommand : WorkspaceCommand
    {
        public override Lantedor.Workspace.Commands.ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Unprotect);
        public override Guid Id => WorkspaceCommands.UnprotectVideoFile;

        /// <summary>
        /// Check whether the user can see the command.
        /// </summary>
        public override bool IsVisible => base.IsVisible && // Privilege
                                          Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UnprotectVideoFile);

        public override string Name => T.GetString(5930); // UnprotectVideoFile
        /// <summary>
        /// Priority 0, the lowest value set by any command here.
        /// </summary>
        public override int Priority => 0;
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Record;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnprotectVideoCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public UnprotectVideoCommand(IWorkspace workspace) : base(workspace) { }

        /// <inheritdoc />
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // The base runs first, because the next statement can only narrow its result.
            base.Evaluate(args);
            // The feature is checked before the privilege, so the security manager is not queried
            // when the feature is off. Example: base true, feature on and privilege granted keeps
            // true, while any false yields false.
            args.CanExecute &=
                FeatureAvailabilityManager.Instance.IsAvailable(VideoFeature.UnprotectVideo) &&
                Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UnprotectVideoFile);
        }

        /// <inheritdoc />
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Here the privilege is checked before the feature, the reverse of Evaluate. The
            // boolean result is the same, and only the query that gets skipped differs.
            return base.IsInputGestureTypeSupported(gestureType) &&
                   Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UnprotectVideoFile) &&
                   FeatureAvailabilityManager.Instance.IsAvailable(VideoFeature.UnprotectVideo);
        }

        /// <inheritdoc />
        public override bool IsInputSupported(System.Windows.Input.InputEventArgs args)
        {
            // Raw input events get the same gate as gesture types, keeping them in line with what
            // Evaluate permits.
            return base.IsInputSupported(args) &&
                   Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UnprotectVideoFile) &&
                   FeatureAvailabilityManager.Instance.IsAvailable(VideoFeature.UnprotectVideo);
        }
    }
}
