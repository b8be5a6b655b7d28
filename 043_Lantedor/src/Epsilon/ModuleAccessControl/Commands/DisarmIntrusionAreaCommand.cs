using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleIntrusionDetection;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// Command used to disarm an intrusion area
    /// </summary>
    [SupportedApplicationType(ApplicationType.Monitoring)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class DisarmIntrusionAreaCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the group the command belongs to
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.IntrusionAreas; }
        }

        /// <summary>
        /// Gets the icon for the command.
        /// </summary>
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Lock); }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.IntrusionAreaDisarm; }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(0x1698); }
        }

        /// <summary>
        /// Gets command priority (higher is better).
        /// </summary>
        public override int Priority
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the scope of the command.
        /// </summary>
        public override CommandScope Scope
        {
            get { return CommandScope.SelectionChanged; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisarmIntrusionAreaCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public DisarmIntrusionAreaCommand(IWorkspace workspace)
            : base(workspace)
        { }

        /// <summary>
        /// Evaluate event handler.
        /// </summary>
        /// <param name="args">The arguments</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // Feature availability is applied first and then combined with the area check, so an
            // unavailable feature always disables the command.
            args.CanExecute = FeatureAvailabilityManager.Instance.IsAvailable("3b68e4de-4e4e-406f-9212-41f340717a6a");
            // If an earlier handler already handled the request, this command reports itself
            // disabled.
            if (!args.Handled)
            {
                Guid intrusionAreaGuid = (args.Parameter as Guid?) ?? Guid.Empty;
                if (intrusionAreaGuid != Guid.Empty)
                {
                    // Guid.Empty is passed as the third argument to the validation.
                    args.CanExecute = args.CanExecute && IntrusionValidation.CanDisarmIntrusionArea(this.Workspace, intrusionAreaGuid, Guid.Empty);
                    args.Handled = true;
                }
            }
            else
            {
                // Overrides the feature result whenever the request was already handled.
                args.CanExecute = false;
            }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            Guid intrusionAreaGuid = (args.Parameter as Guid?) ?? Guid.Empty;
            if (intrusionAreaGuid != Guid.Empty)
            {
                IBOIntrusionArea intrusionArea = this.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                if (intrusionArea != null)
                {
                    // No capability check is made before disarming, unlike silence and
                    // acknowledge.
                    intrusionArea.DisarmZone();
                }
                args.Handled = true;
            }
        }
    }
}
