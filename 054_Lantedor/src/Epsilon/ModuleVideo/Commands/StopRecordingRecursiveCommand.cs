namespace Lantedor.Epsilon.ModuleVideo.Commands;

using System;
using System.Windows.Media;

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
/// Represents a command to stop recording all cameras downstream
/// </summary>
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class StopRecordingRecursiveCommand : WorkspaceCommand
{
    /// <summary>
    /// Cached for the same reason as in StartRecordingRecursiveCommand: the composed recursive
    /// image is built once per command instance.
    /// </summary>
    private readonly ImageSource m_icon;

    /// <summary>
    /// Initializes a new instance of the <see cref="StopRecordingRecursiveCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public StopRecordingRecursiveCommand(IWorkspace workspace)
        : base(workspace)
    {
        // The recursive overlay on the stop icon marks it as covering all cameras below the
        // entity; Priority 2 places it just after the start command.
        m_icon = EntityImage.RenderRecursiveImage(ImageProvider.GetImageSource(Images.SmallImage.IconStopRecording));
    }

    /// <summary>
    /// Gets the command group.
    /// </summary>
    public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

    /// <summary>
    /// Gets the icon.
    /// </summary>
    public override ImageSource Icon => m_icon;

    /// <summary>
    /// Gets the command id.
    /// </summary>
    public override Guid Id => WorkspaceCommands.StopRecordingRecursive;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(6730);

    /// <summary>
    /// Gets the priority.
    /// A low priority command(0 is highest) will incur highlighting the button in toolbars...Currently only used for VideoPlayer commands.
    /// </summary>
    public override int Priority => 2;

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Entities;
}
