/*
 * Builds the general video viewer for tiles by creating an initialized TileVideoViewer. It accepts
 * displayable camera video and video files with a playable extension. TileVideoControlsBuilder
 * calls the static filename check and repeats the same acceptance rules.
 */
using System;
using System.IO;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    public sealed class TileVideoViewerBuilder : TileViewerBuilder
    {
        /// <summary>
        /// Gets the name of the view. Can be used for display purposes.
        /// </summary>
        public override string Name
        {
            get { return "Video viewer"; }
        }

        /// <summary>
        /// Gets the unique id that will identify this tile viewer.
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{B7923837-A0E9-4A16-9A87-5E923A2DE9B2}"); }
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, and the result is lowered before the lookup, so
        /// "clip.MP4" is looked up as ".mp4". A null or empty path, or one without an extension,
        /// returns false.
        /// </summary>
        public static bool IsValidFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            var extension = Path.GetExtension(filename);
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            extension = extension.ToLower();
            return GlobalDefinitions.PlayableMediaExtensions.Contains(extension);
        }

        /// <summary>
        /// Creates the view used to visualize the tile content.
        /// </summary>
        /// <returns>A new tile content control view.</returns>
        public override ITileViewerView CreateView()
        {
            var viewerView = new TileVideoViewer();
            viewerView.Initialize(Workspace);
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

            // Snapshot content is rejected before the video checks run, even when it would also
            // pass them.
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
                    // When logged on, the camera must also be found in the proxy's entity manager.
                    // When not logged on, CanDisplayVideo alone decides.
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
                    // The file check is OR-ed in, so a playable file extension accepts content
                    // that failed the camera checks. An unplayable extension never undoes an
                    // earlier acceptance.
                    supported |= IsValidFilename(videoFile.FilePath);
                }
            }

            return supported;
        }
    }
}
