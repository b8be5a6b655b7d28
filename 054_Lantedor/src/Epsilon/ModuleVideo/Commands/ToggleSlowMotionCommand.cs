namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;
using System.Windows.Input;
using System.Windows.Media;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command to toggle the slow motion.
/// </summary>
[AllowOfflineExecution]
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public class ToggleSlowMotionCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ToggleSlowMotionCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public ToggleSlowMotionCommand(IWorkspace workspace)
        : base(workspace)
    {
        // Shift plus numeric-keypad minus; the main-keyboard minus key is a different Key value
        // and will not trigger this.
        this.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Shift));
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the icon.
    /// </summary>
    public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.IconSlowMotion);

    /// <summary>
    /// Gets the shape drawing data.
    /// </summary>
    public override Geometry ShapeGeometry => ShapeProvider.GetGeometry(Images.Shape.ToggleSlowMotion);

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.ToggleSlowMotion;

    /// <summary>
    /// Gets a value indicating whether this command is local.
    /// </summary>
    public override bool IsLocalOnly => false;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(3310);

    /// <summary>
    /// Gets the priority.
    /// A low priority command(0 is highest) will incur highlighting the button in toolbars...Currently only used for VideoPlayer commands.
    /// </summary>
    public override int Priority => 5;

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;

    /// <inheritdoc />
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
        // Key-up only, so holding the keys toggles slow motion once per release instead of
        // flipping it on every auto-repeat key-down, which would leave the state unpredictable.
        return gestureType == CommandGesturesType.KeyUp;
    }
}
