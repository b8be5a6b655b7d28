using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Builds the tailing overlay viewer. Its priority 130 sits between the PTZ viewer (110) and
    /// the tile video controls (200).
    /// </summary>
    public sealed class TailingViewerBuilder : TileViewerBuilder
    {
        /// <summary>
        /// Gets the name of the view. Can be used for display purposes.
        /// </summary>
        public override string Name
        {
            get { return "Tailing viewer"; }
        }

        /// <summary>
        /// Gets a number used to sort viewers. Higher numbers will be give priority on smaller numbers.
        /// </summary>
        public override int Priority
        {
            get { return 130; }
        }

        /// <summary>
        /// Gets the unique id that will identify this tile viewer.
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{F5F02CE9-E00A-43D6-A63D-8337BEAC6E45}"); }
        }

        /// <summary>
        /// Static, so TailingViewer.Update applies the same test. It needs content, the tailing
        /// flag, video content, the ChangeTileContext privilege and a camera loaded in the entity
        /// manager.
        /// </summary>
        public static bool IsSupported(IWorkspace workspace, ITileContent content, bool isTailing)
        {
            if (content == null)
            {
                return false;
            }

            if (!isTailing)
            {
                return false;
            }

            var videoContent = content as IVideoContent;
            if (videoContent == null)
            {
                return false;
            }

            if (!workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
            {
                return false;
            }

            var camera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Camera);
            if (camera != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the view used to visualize the tile content.
        /// </summary>
        /// <returns>A new tile content control view.</returns>
        public override ITileViewerView CreateView()
        {
            var viewerView = new TailingViewer();
            viewerView.Initialize(Workspace);
            return viewerView;
        }

        public override bool IsSupported(ITilePluginContext context)
        {
            // A missing tile state counts as not tailing.
            var isTailing = false;
            if (context.State != null)
            {
                isTailing = context.State.IsTailing;
            }

            return IsSupported(Workspace, context.Content, isTailing);
        }
    }
}
