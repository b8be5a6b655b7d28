namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command to change the playback speed.
/// </summary>
[AllowOfflineExecution]
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class SetPlaybackSpeedCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SetPlaybackSpeedCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public SetPlaybackSpeedCommand(IWorkspace workspace)
        : base(workspace)
    {
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.SetPlaybackSpeed;

    /// <summary>
    /// Gets a value indicating whether this command is local.
    /// </summary>
    public override bool IsLocalOnly => false;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(8622);

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;

    /// <summary>
    /// Only works with the mouse event.
    /// </summary>
    /// <param name="gestureType">Type of the gesture.</param>
    /// <returns>Returns whether this type of gesture is supported for the command.</returns>
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
        // Returning false for every gesture type means no keyboard or other registered gesture can
        // trigger this command; the speed value has to come from the control that raises it with a
        // parameter.
        return false;
    }
}
