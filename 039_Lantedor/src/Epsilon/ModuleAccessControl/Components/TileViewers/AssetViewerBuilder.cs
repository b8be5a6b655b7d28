/*
 * Builds the tile viewer for tile content that implements IAssetContent: the tile host checks
 * IsSupported against a context, then calls CreateView to get a fresh AssetViewer bound to the
 * builder's workspace.
 */
#region

using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Components.TileViewers
{
    public sealed class AssetViewerBuilder : TileViewerBuilder
    {
        #region Properties

        public override string Name
        {
            get { return "Asset viewer"; }
        }

        public override Guid UniqueId
        {
            get { return new Guid("{4C365058-7005-46F4-B242-87B031BFDD81}"); }
        }
        #endregion

        public override ITileViewerView CreateView()
        {
            AssetViewer assetViewer = new AssetViewer();
            assetViewer.Initialize(Workspace);
            return assetViewer;
        }

        public override bool IsSupported(ITilePluginContext context)
        {
            // Chooses by the runtime type of the content only; any other content, null included,
            // is declined.
            return context.Content is IAssetContent;
        }
    }
}
