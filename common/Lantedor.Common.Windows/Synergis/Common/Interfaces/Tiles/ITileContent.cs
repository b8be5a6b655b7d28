// Written from its callers in 049 and 048 (Tile, TileLayout, ContentSelectorCombo).
using System.Windows.Media;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// What a tile shows; workspace commands are routed to it (ICommandThunk). Its fields are read by name as a
    /// content's (039's asset viewer and door widget read a tile's current content so).
    /// </summary>
    public interface ITileContent : ICommandThunk, Lantedor.Synergis.Common.Interfaces.Contents.IContent
    {
        /// <summary>Gets the title shown for the content.</summary>
        string Title { get; }

        /// <summary>Gets the icon of the content, or null.</summary>
        ImageSource ImageSource { get; }

        /// <summary>Gets the title with the path of the entity shown.</summary>
        string FullPathTitle { get; }

        /// <summary>Gets the logical id of what the content shows (the number operators type), null when none.</summary>
        int? LogicalId { get; }

        /// <summary>Makes the content a member of the group (the group of an unpacked tile).</summary>
        void UpdateParentGroup(ITileContentGroup group);

        /// <summary>A copy of the content, to show it in another tile.</summary>
        ITileContent Clone();
    }
}
