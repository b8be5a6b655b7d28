namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;
using System.Windows.Media;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;

/// <summary>
/// Represents a command to move the digital zoom to a specific region.
/// </summary>
[AllowOfflineExecution]
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class DigitalZoomToRegionCommand : WorkspaceCommand
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DigitalZoomToRegionCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public DigitalZoomToRegionCommand(IWorkspace workspace)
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
    public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.IconGoToDigitalZoomPreset);

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.DigitalZoomToRegion;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => "Go to digital zoom preset";

    /// <summary>
    /// Gets the priority.
    /// A low priority command(0 is highest) will incur highlighting the button in toolbars...Currently only used for VideoPlayer commands.
    /// </summary>
    public override int Priority => 3;

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Global | CommandScope.Parameter;

    /// <summary>
    /// Only works with the mouse.
    /// </summary>
    /// <param name="gestureType">Type of the gesture.</param>
    /// <returns>Returns whether this type of gesture is supported for the command.</returns>
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
        // No gesture type is accepted, so a region can only be chosen through the pointer on the
        // tile; a key gesture added later would still never fire while this returns false.
        return false;
    }
}
