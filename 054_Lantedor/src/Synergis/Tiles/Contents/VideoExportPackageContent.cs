using System.Collections.Generic;

using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// A special multi tile content to use with package content
    /// </summary>
    public sealed class VideoExportPackageContent : TileContentGroup, IMultiTileContent
    {
        /// <summary>
        /// Index operator. Returns the tile content in the specified tile id or null if there is none
        /// </summary>
        /// <param name="tileId">The 0-based id of the tile</param>
        /// <returns>The tile content in the specified tile id or null if there is none</returns>
        public ITileContent this[int tileId]
        {
            // A tile id with no content yields null rather than throwing.
            get
            {
                ITileContent tileContent;
                m_tileContents.TryGetValue(tileId, out tileContent);
                return tileContent;
            }
        }

        /// <summary>
        /// Package contents are never saved with the workspace.
        /// </summary>
        public override bool IsSerializable
        {
            get { return false; }
        }

        /// <summary>
        /// Add new tile content to a tile id
        /// </summary>
        /// <param name="tileContent">Tile content to add</param>
        /// <param name="tileId">The 0-based id of the tile</param>
        public void Add(ITileContent tileContent, int tileId)
        {
            // Adding to an id that is already used replaces the earlier entry in the index lookup.
            m_tileContents[tileId] = tileContent;

            Merge(tileContent);
        }

        protected override void OnCurrentChanged()
        {
            // The title is recomputed whenever the current content changes, after the base
            // handling has run.
            base.OnCurrentChanged();

            DetermineTitle();
        }

        #region Private members

        private readonly Dictionary<int, ITileContent> m_tileContents = new Dictionary<int, ITileContent>();

        #endregion
    }
}
