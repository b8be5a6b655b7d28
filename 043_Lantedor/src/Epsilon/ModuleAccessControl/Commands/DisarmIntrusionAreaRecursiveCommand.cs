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
    /// Command to disarm an intrusion area and all its children
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class DisarmIntrusionAreaRecursiveCommand : WorkspaceCommand
    {

        /// <summary>
        /// Built once in the constructor, so every read of Icon returns the same rendered image
        /// rather than rendering the recursive overlay again.
        /// </summary>
        private readonly ImageSource m_icon;

        /// <inheritdoc/>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.IntrusionAreas;

        /// <inheritdoc/>
        public override ImageSource Icon => m_icon;

        /// <inheritdoc/>
        public override Guid Id => WorkspaceCommands.IntrusionAreaDisarmRecursive;

        /// <inheritdoc/>
        public override string Name => TLanguage.GetString(TLanguageID.Disarm_Recursive);

        /// <inheritdoc/>
        public override int Priority => 7;

        /// <inheritdoc/>
        public override CommandScope Scope => CommandScope.SecurityDesk;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisarmIntrusionAreaRecursiveCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace in which the command is handled.</param>
        public DisarmIntrusionAreaRecursiveCommand(IWorkspace workspace)
            : base(workspace)
        {
            // The cast assumes the provider returns a BitmapSource for this image. Any other
            // ImageSource type throws InvalidCastException while the command is being constructed.
            m_icon = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.DisArmRecursive));
        }
    }
}
