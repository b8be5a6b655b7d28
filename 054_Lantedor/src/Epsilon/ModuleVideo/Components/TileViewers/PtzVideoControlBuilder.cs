using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Builds the PTZ control viewer for tiles whose video content is a PTZ camera the user is
    /// allowed to view.
    /// </summary>
    public sealed class PtzVideoControlBuilder : TileViewerBuilder
    {
        /// <summary>
        /// Gets the name of the view. Can be used for display purposes.
        /// </summary>
        public override string Name
        {
            get { return "Ptz video control viewer"; }
        }

        /// <summary>
        /// Gets a number used to sort viewers. Higher numbers will be give priority on smaller numbers.
        /// </summary>
        public override int Priority
        {
            // Ranks above the digital zoom viewer (100) and below the tailing viewer (130) and the
            // tile video controls (200).
            get { return 110; }
        }

        /// <summary>
        /// Gets the unique id that will identify this tile viewer.
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{00C420E8-80DF-4D49-BC96-316B8B0C75E5}"); }
        }

        /// <summary>
        /// Creates the view used to visualize the tile content.
        /// </summary>
        /// <returns>A new tile content control view.</returns>
        public override ITileViewerView CreateView()
        {
            var ptzControl = new PtzVideoControl()
            {
                // Effectively used to hide part of the UI that doesn't make sense when the size of the viewer is affected by
                // the layout. When the control is hosted in the to-pop option window, it is always needed to show the full UI.
                IsHostedByTile = true
            };
            ptzControl.Initialize(Workspace);

            return ptzControl;
        }

        public override bool IsSupported(ITilePluginContext context)
        {
            return IsSupported(Workspace, context.Content as IVideoContent);
        }

        /// <summary>
        /// Static, so it can be called without a builder instance. Null or non-PTZ content returns
        /// false. Otherwise the AllowVideo privilege on that camera decides.
        /// </summary>
        public static bool IsSupported(IWorkspace workspace, IVideoContent videoContent)
        {
            var isSupported = false;
            if (videoContent != null && videoContent.IsPtz)
            {
                if (workspace.Privileges.HasPrivilege(videoContent.Camera, Privilege.AllowVideo))
                {
                    isSupported = true;
                }
            }
            return isSupported;
        }
    }
}
