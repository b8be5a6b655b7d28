// Written from its callers in 048 (Tile's drag and drop): reads what a drag carries onto a tile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Helpers
{
    /// <summary>
    /// What a drag onto a tile carries: a content group (from another tile), or entities (from an entity browser,
    /// by Guid) that the workspace's content builder turns into a content; the tile and page it was dragged from.
    /// </summary>
    public static class DragDropHelper
    {
        /// <summary>The content the data carries, or null.</summary>
        public static ITileContentGroup ExtractContent(Lantedor.Workspace.IWorkspace workspace, IDataObject data)
        {
            if (data == null)
                return null;
            if (data.GetDataPresent(typeof(ITileContentGroup)))
                return data.GetData(typeof(ITileContentGroup)) as ITileContentGroup;
            Tile tile = ExtractDragSource(data) as Tile;
            if (tile != null && tile.State != null)
                return tile.State.Content;

            Guid entity = Guid.Empty;
            if (data.GetDataPresent(typeof(Guid)))
                entity = (Guid)data.GetData(typeof(Guid));
            else if (data.GetDataPresent(typeof(List<Guid>)))
                entity = ((List<Guid>)data.GetData(typeof(List<Guid>))).FirstOrDefault();
            var builder = workspace == null ? null : workspace.Services.Get<ITileContentBuilderService>();
            return entity == Guid.Empty || builder == null ? null : builder.Build(entity);
        }

        /// <summary>The tile the data was dragged from, or null.</summary>
        public static object ExtractDragSource(IDataObject data)
        {
            return data != null && data.GetDataPresent(typeof(Tile)) ? data.GetData(typeof(Tile)) : null;
        }

        /// <summary>The page the data was dragged from, or null.</summary>
        public static TileLayout ExtractSourceLayout(IDataObject data)
        {
            Tile tile = ExtractDragSource(data) as Tile;
            return tile == null ? null : tile.Layout;
        }

        /// <summary>A drag source is valid on a tile unless it is that tile itself.</summary>
        public static bool IsValidDragSource(Tile target, object dragSource)
        {
            return dragSource != null && !ReferenceEquals(target, dragSource);
        }
    }
}
