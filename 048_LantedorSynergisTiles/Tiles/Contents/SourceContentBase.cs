// Written from its callers in 054: the analog monitor's content derives from it (a group whose one entity is a
// source of video, and whose contents it clears and rebuilds as the source changes); the analog monitor controller
// passes commands on to the source's content and follows the content shown.
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>The group of contents of a video source shown in a tile.</summary>
    public class SourceContentBase : EntityContentGroup
    {
        protected SourceContentBase()
        {
        }

        /// <summary>The content of the source shown, which commands are passed on to; null when none.</summary>
        public ITileContent SourceContent { get; set; }
    }
}
