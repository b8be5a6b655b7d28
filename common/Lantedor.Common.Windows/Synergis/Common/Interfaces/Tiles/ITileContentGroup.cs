// Written from its callers in 049 and 048 (Tile, TileLayout, ContentSelectorCombo).
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The contents a tile cycles through; it handles its own commands and passes the others on to its current content.</summary>
    public interface ITileContentGroup : ITileContent, Lantedor.Synergis.Common.Interfaces.Contents.IContent
    {
        /// <summary>Gets or sets the title shown for the group.</summary>
        new string Title { get; set; }

        /// <summary>Gets or sets the title with the path of the entity shown.</summary>
        new string FullPathTitle { get; set; }

        /// <summary>Gets or sets the icon of the group.</summary>
        new System.Windows.Media.ImageSource ImageSource { get; set; }

        /// <summary>Gets or sets the logical id of what the group shows.</summary>
        new int? LogicalId { get; set; }

        /// <summary>Gets or sets whether the group is one of the tiles of an unpacked group.</summary>
        bool IsMemberOfUnpackedGroup { get; set; }

        /// <summary>Gets or sets the content currently shown, or null.</summary>
        ITileContent Current { get; set; }

        /// <summary>Gets the contents of the group, in cycling order.</summary>
        IList<ITileContent> Contents { get; }

        /// <summary>Gets or sets whether the group is shown unpacked (one content a tile).</summary>
        bool IsUnpacked { get; set; }

        /// <summary>Gets whether the group can be shown (it has contents).</summary>
        bool IsValid { get; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        /// <summary>Keeps the content alone in the group (a copy of a multi-content group showing one of them).</summary>
        void Merge(ITileContent content);

        /// <summary>A copy of the group; with deep, a copy of each content too.</summary>
        ITileContentGroup Clone(bool deep);

        /// <summary>Gets whether the group holds more than one content.</summary>
        bool IsMultipleContent { get; }

        /// <summary>Gets or sets the content shown in place of the current one (a clip of a playback), or null.</summary>
        ITileContent CurrentOverride { get; set; }

        /// <summary>Gets the contents the tile's viewers have readied to show next.</summary>
        IList<ITileContent> PreparedContents { get; }

        /// <summary>Asks the tile's viewers to ready the contents (none with an empty list).</summary>
        void Prepare(IList<ITileContent> contents);

        /// <summary>Raised when another content is shown.</summary>
        event System.EventHandler CurrentChanged;

        /// <summary>True when the group's fields hold a value of this name (054's matrix commands: a sequence's id).</summary>
        bool Contains(string name);

        /// <summary>The value of the group's field of this name, or null.</summary>
        object this[string name] { get; }
    }
}
