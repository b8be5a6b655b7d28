/*
 * Declares the recursive add-bookmark command for area scope, limited by attribute to one
 * application type. It overrides only descriptive properties, so enabling and execution come
 * entirely from WorkspaceCommand. The icon is built once in the constructor by passing the small
 * add-bookmark image through EntityImage.RenderRecursiveImage, and Icon then returns that same
 * image on every read.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Represents the add bookmark recursive command
    /// </summary>
    [SupportedApplicationType(Synergis.Common.Enumerations.ApplicationType.SynergisOrchid)]
    public sealed class AddBookmarkRecursiveCommand : WorkspaceCommand
    {
        //-----------------------------------------------------------------------------------
        #region Fields

        private readonly ImageSource                m_icon = null;

        #endregion

        //-----------------------------------------------------------------------------------
        #region Properties

        public override ICommandInfoGroup Group
        {
            get
            {
                return WorkspaceCommandGroups.Cameras;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return m_icon;
            }
        }

        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.AddBookmarkRecursive;
            }
        }

        public override string Name
        {
            get
            {
                return TLanguage.GetString(6728);
            }
        }

        public override int Priority
        {
            get
            {
                // Priority 3 is one higher than the value 2 used by the other two bookmark
                // commands.
                return 3;
            }
        }

        public override CommandScope Scope
        {
            get
            {
                // Area is this command's only scope, unlike the Local and Entity scopes of the
                // other bookmark commands.
                return CommandScope.Area;
            }
        }
        #endregion

        //-----------------------------------------------------------------------------------
        #region Constructor

        public AddBookmarkRecursiveCommand(IWorkspace workspace)
            : base(workspace)
        {
            // The cast throws InvalidCastException if the provider returns an ImageSource that is
            // not a BitmapSource. The result replaces the field's null initializer.
            m_icon = EntityImage.RenderRecursiveImage((System.Windows.Media.Imaging.BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.AddBookmark));
        }

        #endregion
    }
}
