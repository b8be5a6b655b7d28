using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Builds the tile video control overlay, with the highest priority here (200). The
    /// FeatureAvailabilityManager flag selects the simpler control variant.
    /// </summary>
    public sealed class TileVideoControlsBuilder : TileViewerBuilder
    {
        /// <summary>
        /// Gets the name of the view. Can be used for display purposes.
        /// </summary>
        public override string Name
        {
            get { return "Tile video controls viewer"; }
        }

        /// <summary>
        /// Gets a number used to sort viewers. Higher numbers will be give priority on smaller numbers.
        /// </summary>
        public override int Priority
        {
            get { return 200; }
        }

        /// <summary>
        /// Gets the unique id that will identify this tile viewer.
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{240C426B-60AF-494F-997C-48391FEA9E5C}"); }
        }

        /// <summary>
        /// Creates the view used to visualize the tile content.
        /// </summary>
        /// <returns>A new tile content control view.</returns>
        public override ITileViewerView CreateView()
        {
            ITileViewerView viewerView;
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                viewerView = new SimpleTileVideoControls();
            }
            else
            {
                viewerView = new TileVideoControls();
            }

            ((TilePluginBase)viewerView).Initialize(Workspace);
            return viewerView;
        }

        public override bool IsSupported(ITilePluginContext context)
        {
            var content = context.Content;
            if (content == null)
            {
                return false;
            }

            if (Workspace == null)
            {
                return false;
            }

            // Snapshot content is rejected even though it may also be video content.
            if (content is IVideoSnapshotContent)
            {
                return false;
            }

            var supported = false;
            if (content is IVideoContent)
            {
                var videoContent = (IVideoContent)content;
                if (videoContent.CanDisplayVideo)
                {
                    // While logged on, the camera must be loaded in the entity manager. Logged
                    // off, any video content that can display video passes.
                    if (Proxy.IsLoggedOn)
                    {
                        supported = Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Camera) != null;
                    }
                    else
                    {
                        supported = true;
                    }
                }
            }

            var fileContent = content as IVideoFileContent;
            if (fileContent != null)
            {
                var videoFile = fileContent.VideoFile;
                if (videoFile != null)
                {
                    // The OR keeps a camera match, and a file with a playable extension adds
                    // support. The extension rule is shared with TileVideoViewerBuilder.
                    supported |= TileVideoViewerBuilder.IsValidFilename(videoFile.FilePath);
                }
            }

            return supported;
        }
    }
}
