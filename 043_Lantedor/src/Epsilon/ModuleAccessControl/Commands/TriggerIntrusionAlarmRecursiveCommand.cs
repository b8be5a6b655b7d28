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
    /// Command to trigger an intrusion alarm on an intrusion area and all its children
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    [FeatureAvailability("4E68DE20-CB66-40f2-BD52-90DD7A011D20")]
    public sealed class TriggerIntrusionAlarmRecursiveCommand : WorkspaceCommand
    {
        /// <summary>
        /// Rendered once in the constructor and returned unchanged by Icon.
        /// </summary>
        private readonly ImageSource m_icon;

        /// <inheritdoc/>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.IntrusionAreas;

        /// <inheritdoc/>
        public override ImageSource Icon => m_icon;

        /// <inheritdoc/>
        public override Guid Id => WorkspaceCommands.IntrusionAreaTriggerAlarmRecursive;

        /// <inheritdoc/>
        public override string Name => TLanguage.GetString(TLanguageID.TriggerIntrusionAlarmRecursive);

        /// <inheritdoc/>
        public override int Priority => 10;

        /// <inheritdoc/>
        public override CommandScope Scope => CommandScope.SecurityDesk;

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerIntrusionAlarmRecursiveCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace in which the command is handled.</param>
        public TriggerIntrusionAlarmRecursiveCommand(IWorkspace workspace)
            : base(workspace)
        {
            // Uses the intrusion image with the recursive overlay. This command is gated by a
            // different feature id from the other intrusion area commands.
            m_icon = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.Intrusion));
        }
    }
}
