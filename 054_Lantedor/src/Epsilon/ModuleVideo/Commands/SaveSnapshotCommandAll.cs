/*
 * Declares the wall- and context-menu-scoped snapshot command for all cameras, consisting only of
 * metadata and a constructor that forwards the workspace. Unlike most commands in this folder, it
 * carries no FeatureAvailability attribute, and it defines no Evaluate or Execute logic of its
 * own.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// SaveSnapshotAll command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [AllowOfflineExecution]
    public sealed class SaveSnapshotCommandAll : WorkspaceCommand
    {
        public override Lantedor.Workspace.Commands.ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Snapshot);
        public override Guid Id => WorkspaceCommands.SaveSnapshotAll;
        /// <summary>
        /// The text comes from T rather than the TranslationsEpsi alias that several other commands
        /// here use.
        /// </summary>
        public override string Name => T.GetString(11669); // All cameras
        /// <summary>
        /// Priority 3, which places it among the other Cameras-group commands such as
        /// SynchronizeVideo at 2 and BlockVideoRecursive at 4.
        /// </summary>
        public override int Priority => 3;
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Wall;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveSnapshotCommandAll"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public SaveSnapshotCommandAll(IWorkspace workspace) : base(workspace)
        { }
    }
}
