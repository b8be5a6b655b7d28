using Lantedor.Epsilon.Common.Interfaces.Extensibility;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Content Builder for the module Access Control.
    /// </summary>
    [Export(typeof(IContentBuilderExtension))]
    public sealed class AssetContentBuilder : ContentBuilderExtensionBase
    {
        /// <summary>
        /// Gets the content types for which this builder is available.
        /// </summary>
        public override ContentTypes ContentTypes
        {
            get
            {
                return (ContentTypes.Default | ContentTypes.ID);
            }
        }

        /// <summary>
        /// Gets the order at which this builder is available.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 75;
            }
        }

        /// <summary>
        /// Builds the ITileContent object from the provided fields
        /// </summary>
        /// <param name="data">The fields collection.</param>
        /// <returns>
        /// The requested content if built, otherwise null.
        /// </returns>
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            ITileContentGroup tileContentGroup = null;

            // Nothing is built without a usable asset guid, and an asset guid with no matching
            // entity also gives null.
            if (IsValidGuidField(data, "AssetGuid"))
            {
                Guid objectGuid = data.GetValueOrDefault<Guid>("AssetGuid");
                IBOAsset asset = Proxy.EntityManager.GetEntity<IBOAsset>(objectGuid);
                if (asset != null)
                {
                    var Content = new AssetContent(objectGuid);
                    // The group is built from a content that keeps only the asset guid, not the
                    // fetched entity.
                    tileContentGroup = TileContentGroup.Build(Workspace, Content);
                }
            }

            return tileContentGroup;
        }

        /// <summary>
        /// Builds the tile content based on the source.
        /// </summary>
        /// <param name="source">The source identifier.</param>
        /// <param name="parent">The parent of this element.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="current">The current item.</param>
        /// <returns>A list of ITileContent.</returns>
        public override IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            // current stays null whenever no sub-content builder applies.
            current = null;

            List<ITileContent> tiles = new List<ITileContent>();
            // An empty source, or an entity that is not an asset, yields an empty list rather than
            // null, so callers can always iterate it.
            if (source != Guid.Empty)
            {
                SubContentsBuilderBase subContentsBuilder = null;

                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(source);
                if (entity != null)
                {
                    switch (entity.Type)
                    {
                        case EntityType.Asset:
                            subContentsBuilder = new Contents.SubContents.AssetSubContentBuilder();
                            break;

                        default:
                            break;
                    }
                }

                if (subContentsBuilder != null)
                {
                    subContentsBuilder.Initialize(Workspace);
                    // The builder adds its tiles to the shared list through ref, and afterwards
                    // reports which of them should be selected.
                    subContentsBuilder.Build(entity, fields, ref tiles);

                    current = subContentsBuilder.CurrentTileContent;
                }
            }

            return tiles;
        }
    }
}
