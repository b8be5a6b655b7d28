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
/// Represents a command to start recording all cameras downstream
/// </summary>
[SupportedApplicationType(ApplicationType.Monitoring)]
[FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
public sealed class StartRecordingRecursiveCommand : WorkspaceCommand
{
    /// <summary>
    /// The icon is rendered once in the constructor and cached, because composing the recursive
    /// overlay on every Icon read would rebuild the image each time.
    /// </summary>
    private readonly ImageSource m_icon;

    /// <summary>
    /// Initializes a new instance of the <see cref="StartRecordingRecursiveCommand"/> class.
    /// </summary>
    /// <param name="workspace">Containing workspace</param>
    public StartRecordingRecursiveCommand(IWorkspace workspace)
        : base(workspace)
    {
        // RenderRecursiveImage marks the icon as applying to every camera below the entity,
        // distinguishing it from the single-camera start recording icon.
        m_icon = EntityImage.RenderRecursiveImage(ImageProvider.GetImageSource(Images.SmallImage.IconStartRecording));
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
    public override Guid Id => WorkspaceCommands.StartRecordingRecursive;

    /// <summary>
    /// Gets the command name.
    /// </summary>
    public override string Name => TLanguage.GetString(6729);

    /// <summary>
    /// Gets the priority.
    /// A low priority command(0 is highest) will incur highlighting the button in toolbars...Currently only used for VideoPlayer commands.
    /// </summary>
    public override int Priority => 1;

    /// <summary>
    /// Gets the command scopes.
    /// </summary>
    public override CommandScope Scope => CommandScope.Entities;
}
