namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;
using System.Windows.Input;
using System.Windows.Media;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command that protects a video region from being overwritten by new video data.
/// </summary>
[SupportedApplicationType(ApplicationType.Monitoring, ApplicationType.Export)]
[FeatureAvailability("C6A1996D-8F72-4283-A912-C1EA301E88D7")]
public class ProtectVideoCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProtectVideoCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public ProtectVideoCommand(IWorkspace workspace)
        : base(workspace)
    {
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the icon.
    /// </summary>
    public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.IconExportDelete);

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.ProtectVideoFile;

    /// <inheritdoc />
    public override bool IsVisible => base.IsVisible && this.Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ProtectVideoFile);

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(5967);

    /// <summary>
    /// Gets the priority.
    /// A low priority command(0 is highest) will incur highlighting the button in toolbars...Currently only used for VideoPlayer commands.
    /// </summary>
    public override int Priority => 0;

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;

    /// <summary>
    /// Evaluates the specified <see cref="EvaluateCommandEventArgs" />.
    /// </summary>
    /// <param name="args">The <see cref="EvaluateCommandEventArgs" /> instance containing the event data.</param>
    public override void Evaluate(EvaluateCommandEventArgs args)
    {
        // The base result is computed first and then narrowed with &=, so this override can only
        // disable the command, never enable what the base refused.
        base.Evaluate(args);

        // Feature availability and the ProtectVideoFile privilege are checked on every evaluation,
        // so a privilege change takes effect without recreating the command.
        args.CanExecute &= FeatureAvailabilityManager.Instance.IsAvailable("C6A1996D-8F72-4283-A912-C1EA301E88D7") &&
                           this.Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ProtectVideoFile);
    }

    /// <inheritdoc />
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
        // The same privilege and feature checks guard gesture handling so a shortcut cannot reach
        // Execute when the button would be disabled or hidden.
        return base.IsInputGestureTypeSupported(gestureType) && this.Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ProtectVideoFile)
               && FeatureAvailabilityManager.Instance.IsAvailable("C6A1996D-8F72-4283-A912-C1EA301E88D7");
    }

    /// <inheritdoc />
    public override bool IsInputSupported(InputEventArgs args)
    {
        // Raw input is filtered with the same two checks; all three entry points must stay in step
        // or one path would bypass the restriction.
        return base.IsInputSupported(args) && this.Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ProtectVideoFile)
               && FeatureAvailabilityManager.Instance.IsAvailable("C6A1996D-8F72-4283-A912-C1EA301E88D7");
    }
}
