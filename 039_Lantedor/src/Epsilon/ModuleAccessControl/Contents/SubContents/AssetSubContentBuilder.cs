/*
 * For an asset entity, builds one AssetContent, initializes it, records it as CurrentTileContent,
 * and appends it to the caller's list. Any other source leaves both the list and
 * CurrentTileContent untouched.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Contents.SubContents
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Contents;
    using global::Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a tile content builder for asset source events
    /// </summary>
    public sealed class AssetSubContentBuilder : SubContentsBuilderBase
    {
        #region Methods

        /// <inheritdoc />
        public override void Build(IBOEntity source, FieldsCollection fields, ref List<ITileContent> contents)
        {
            if (source is IBOAsset)
            {
                var subContents = new List<ITileContent>();
                // Add the asset
                var assetContent = new AssetContent(source.EntityGuid);
                subContents.Add(assetContent);
                // Current is taken before the sort, which with one item cannot change which item
                // it is.
                this.CurrentTileContent = subContents[0];

                foreach (var tileContent in subContents)
                {
                    tileContent.Initialize(this.Workspace);
                }

                // Sorting uses ordinal comparison on FullPathTitle after Initialize. Only this
                // local list is sorted, and its items are appended after the caller's existing
                // entries.
                subContents.Sort((x, y) => String.CompareOrdinal(x.FullPathTitle, y.FullPathTitle));

                foreach (var sub in subContents)
                {
                    contents.Add(sub);
                }
            }
        }

        #endregion
    }
}
