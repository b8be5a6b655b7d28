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
/// Represents a command to skip playback to the previous frame
/// </summary>
[AllowOfflineExecution]
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class PreviousFrameCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PreviousFrameCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public PreviousFrameCommand(IWorkspace workspace)
        : base(workspace)
    {
        // N sits beside M so the two frame-step keys form a pair; keep them distinct from any
        // other single-key gesture in the Cameras group or both commands will claim the same key.
        this.InputGestures.Add(new SingleKeyGesture(Key.N));
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the icon.
    /// </summary>
    public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.IconPreviousFrame);

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.PreviousFrame;

    /// <summary>
    /// Gets a value indicating whether this command is local.
    /// </summary>
    public override bool IsLocalOnly => false;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(5310);

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;

    /// <inheritdoc />
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
        // Key-up only, matching NextFrameCommand, so holding N steps back once per release rather
        // than repeating on every auto-repeat key-down event.
        return gestureType == CommandGesturesType.KeyUp;
    }
}
