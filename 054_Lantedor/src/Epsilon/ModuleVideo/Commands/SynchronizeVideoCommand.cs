/*
 * Declares the wall- and context-menu-scoped video synchronization command in the Cameras group at
 * priority 2. It is the only command in this folder that also supplies a ShapeGeometry, taken from
 * ShapeProvider, alongside its bitmap icon. It carries no SupportedApplicationType attribute and
 * adds no Evaluate or Execute logic.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace.Commands;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;
using Shape = Lantedor.Sentinel.Common.Enumerations.Images.Shape;
using ShapeProvider = Lantedor.Platform.Resources.ShapeProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Define the SynchronizeVideo command.
    /// </summary>
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    [AllowOfflineExecution]
    public sealed class SynchronizeVideoCommand : WorkspaceCommand
    {
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.SynchronizeVideo);
        /// <summary>
        /// Built on every read from ShapeProvider, just as Icon is fetched from ImageProvider on
        /// the line above.
        /// </summary>
        public override Geometry ShapeGeometry => ShapeProvider.GetGeometry(Shape.ChangeTypeInterval);
        public override Guid Id => WorkspaceCommands.SynchronizeVideo;
        public override string Name => T.GetString(5211);
        /// <summary>
        /// Priority 2, the lowest number set here apart from UnprotectVideoCommand's 0.
        /// </summary>
        public override int Priority => 2;
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeVideoCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public SynchronizeVideoCommand(IWorkspace workspace) : base(workspace) { }
    }
}
