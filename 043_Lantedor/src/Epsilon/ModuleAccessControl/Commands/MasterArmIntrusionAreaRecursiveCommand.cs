namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Windows.Data.Application;
    using Lantedor.Workspace.Commands;

    /// <summary>
    /// Command to master arm an intrusion area and all its children
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class MasterArmIntrusionAreaRecursiveCommand : WorkspaceCommand
    {
        /// <summary>
        /// Rendered once at construction and reused by Icon, so the recursive overlay is not
        /// redrawn on every read.
        /// </summary>
        private readonly ImageSource m_icon;

        /// <inheritdoc/>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.IntrusionAreas;

        /// <inheritdoc/>
        public override ImageSource Icon => m_icon;

        /// <inheritdoc/>
        public override Guid Id => WorkspaceCommands.IntrusionAreaMasterArmRecursive;

        /// <inheritdoc/>
        public override string Name => TLanguage.GetString(TLanguageID.Arm_Master_Recursive);

        /// <inheritdoc/>
        public override int Priority => 9;

        /// <inheritdoc/>
        public override CommandScope Scope => CommandScope.SecurityDesk;

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterArmIntrusionAreaRecursiveCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace in which the command is handled.</param>
        public MasterArmIntrusionAreaRecursiveCommand(IWorkspace workspace)
            : base(workspace)
        {
            // Reuses the master arm image with the recursive overlay. The cast throws
            // InvalidCastException if the provider returns something other than a BitmapSource.
            m_icon = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.ArmMaster));
        }
    }
}
