/*
 * Declares a record- and context-menu-scoped camera command for converting video, made only of
 * metadata: group, icon, id, translated name and scope. It overrides neither Evaluate nor Execute,
 * so whether it can run and what it does are decided by WorkspaceCommand and by whatever handles
 * the ConvertVideo id.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using TranslationsEpsi = Lantedor.Sentinel.Resources.TLanguage;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Define the ConvertVideo command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Epsilon)]
    [FeatureAvailability(VideoFeature.DetachedVideo)]
    [AllowOfflineExecution]
    public sealed class ConvertVideoCommand : WorkspaceCommand
    {
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;
        /// <summary>
        /// Fetched from ImageProvider on every read rather than cached in a field.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Convert);
        public override Guid Id => WorkspaceCommands.ConvertVideo;
        public override string Name => TranslationsEpsi.GetString(4924);
        public override CommandScope Scope => CommandScope.ContextMenu | CommandScope.Record;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvertVideoCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ConvertVideoCommand(IWorkspace workspace) : base(workspace) { }
    }
}
