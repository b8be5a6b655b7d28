using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
    /// <summary>
    /// PtzPanLeftTiltDownCommand class
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class PtzPanLeftTiltDownCommand : WorkspaceCommand
    {
        #region Properties

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Ptz; }
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.PtzMenuLeftUp); }
        }

        /// <summary>
        /// Gets the shape geometry.
        /// </summary>
        public override Geometry ShapeGeometry
        {
            get { return ShapeProvider.GetGeometry(Images.Shape.PtzPanLeftTiltDown); }
        }

        /// <summary>
        /// Gets the unique identifier of the command.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.PtzPanLeftTiltDown; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(3312); }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        public override CommandScope Scope
        {
            get { return CommandScope.Tile; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzPanLeftTiltDownCommand"/> class.
        /// </summary>
        /// <param name="workspace">The parent workspace</param>
        public PtzPanLeftTiltDownCommand(IWorkspace workspace)
            : base(workspace)
        { }

        /// <summary>
        /// Determines whether [is input gesture type supported] [the specified gesture].
        /// </summary>
        /// <param name="gesture">The gesture.</param>
        /// <returns></returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gesture)
        {
            return false;
        }
    }
}
