namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;
using System.Windows.Input;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command to toggle on/off the system information overlay on video players.
/// </summary>
[AllowOfflineExecution]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class ToggleVideoStatusCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ToggleVideoStatusCommand" /> class.
    /// </summary>
    /// <param name="workspace">Containing workspace.</param>
    public ToggleVideoStatusCommand(IWorkspace workspace)
        : base(workspace)
    {
        // Ctrl+Shift+D toggles the overlay; with Parameter scope it can target one tile or,
        // globally, the active players. This class has no SupportedApplicationType attribute,
        // unlike the other video commands.
        this.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift));
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.ToggleStatusSummary;

    /// <summary>
    /// Gets a value indicating whether this command is local.
    /// </summary>
    public override bool IsLocalOnly => false;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(9665);

    /// <summary>
    /// Gets the priority.
    /// A low priority command(0 is highest) will incur highlighting the button in toolbars...Currently only used for VideoPlayer commands.
    /// </summary>
    public override int Priority => 3;

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;
}
