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
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command to skip playback to the next frame
/// </summary>
[AllowOfflineExecution]
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class NextFrameCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NextFrameCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public NextFrameCommand(IWorkspace workspace)
        : base(workspace)
    {
        // M is registered as a single key with no modifier, so it fires only while keyboard focus
        // is not in a text field that would consume it; changing the key also changes the shortcut
        // shown beside the command name.
        this.InputGestures.Add(new SingleKeyGesture(Key.M));
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the icon.
    /// </summary>
    public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.IconNextFrame);

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.NextFrame;

    /// <summary>
    /// Gets a value indicating whether this command is local.
    /// </summary>
    public override bool IsLocalOnly => false;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(3242);

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;

    /// <inheritdoc />
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
        // Only key-up triggers the step, so holding M does not advance once per auto-repeat
        // key-down; a tile steps one frame per release.
        return gestureType == CommandGesturesType.KeyUp;
    }
}
