using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Tiles.Commands;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Pages;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Defines a command that unblocks all video tiles from all video entities
    /// </summary>
    /// <seealso cref="WorkspaceCommand" />
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    public sealed class UnblockVideoRecursiveCommand : WorkspaceCommand
    {
        /// <summary>
        /// The icon is built once in the constructor and reused by every read of Icon.
        /// </summary>
        private readonly ImageSource m_icon;

        #region Properties

        /// <summary>
        /// Gets the group to which this command belongs.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Cameras;

        /// <summary>
        /// Gets the icon to associate with this command.
        /// </summary>
        public override ImageSource Icon => m_icon;

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id => WorkspaceCommands.UnblockVideoRecursive;

        /// <summary>
        /// Gets whether this command is visible in the menus. Defaults to <c>True</c>.
        /// </summary>
        public override bool IsVisible => base.IsVisible && Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);

        /// <summary>
        /// Gets the name used in menus.
        /// </summary>
        public override string Name => TLanguage.GetString(9294);

        /// <summary>
        /// Gets the priority.
        /// </summary>
        public override int Priority => 5;

        /// <summary>
        /// Gets the scope of this command.
        /// </summary>
        public override CommandScope Scope => CommandScope.Entity;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a <see cref="UnblockVideoRecursiveCommand" />.
        /// </summary>
        /// <param name="workspace"></param>
        public UnblockVideoRecursiveCommand(Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // The cast assumes the image provider returns a BitmapSource for this image; any other
            // type throws here, during construction.
            m_icon = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.TreeTile));
        }

        #endregion

        #region Functions

        /// <summary>
        /// Determines whether the command can be executed for the given context.
        /// </summary>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // The base result is evaluated first, but CanExecute is then overwritten by the
            // privilege check alone, so that privilege decides executability.
            base.Evaluate(args);
            args.CanExecute = Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        }

        /// <summary>
        /// Determines whether the command can be executed with a key gesture.
        /// </summary>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Without BlockUnblockVideo, shortcuts are refused even when the base would accept
            // them.
            return base.IsInputGestureTypeSupported(gestureType) && Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        }

        /// <summary>
        /// Determines whether the command supports the specified input gesture.
        /// </summary>
        public override bool IsInputSupported(InputEventArgs args)
        {
            // The same privilege gate is applied to raw input events.
            return base.IsInputSupported(args) && Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BlockUnblockVideo);
        }

        #endregion
    }
}
