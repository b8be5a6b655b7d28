/*
 * Turns a tile's field collection into tile contents for cardholders, visitors and cardholder
 * groups. It also builds the sub-contents listed under a cardholder or visitor. Build tests
 * CardholderGuid, then GuestGuid, then CardholderGroupGuid, and the first valid field decides the
 * branch. A cardholder whose entity type is Visitor is redirected to visitor content. A group is
 * expanded recursively by AddCardholderGroupChilds, which asks the workspace's tile content
 * builder service for each member cardholder's sub-contents and gathers them into one flat list.
 * BuildSubContents loads the source entity and hands cardholder and visitor entities to a
 * CardholderSubContentBuilder.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Extension that builds the Synergis cardholder contents.
    /// </summary>
    public sealed class CardholderContentBuilder : ContentBuilderExtensionBase
    {
        #region Implementation of IContentBuilderExtension

        /// <inheritdoc/>
        public override ContentTypes ContentTypes
        {
            get { return ContentTypes.Tile; }
        }

        /// <inheritdoc />
        public override int Priority => 20;

        #endregion

        #region Overrides of ContentBuilderExtensionBase

        /// <inheritdoc />
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            // Stays null when no field matches, the group entity is not found, or the builder
            // service is unavailable, so callers must handle a null group.
            ITileContentGroup contents = null;
            if (IsValidGuidField(data, "CardholderGuid"))
            {
                Guid guid = data.GetValueOrDefault<Guid>("CardholderGuid");
                var cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                if (cardholder != null && cardholder.Type == EntityType.Visitor)
                {
                    data["GuestGuid"] = guid; //Rerouting fields to visitor fields for visitors. Without this, the visitor-type cardholders will create a cardholder tile.
                    var content = new VisitorContent(data);
                    contents = TileContentGroup.Build(Workspace, content);
                }
                else
                {
                    // Reached for non-visitor cardholders and also when the lookup returned null,
                    // so a cardholder tile is still built for an entity that could not be loaded.
                    var content = new CardholderContent(data);
                    contents = TileContentGroup.Build(Workspace, content);
                }
            }
            else if (IsValidGuidField(data, "GuestGuid"))
            {
                var content = new VisitorContent(data);
                contents = TileContentGroup.Build(Workspace, content);
            }
            else if (IsValidGuidField(data, "CardholderGroupGuid"))
            {
                Guid guid = data.GetValueOrDefault<Guid>("CardholderGroupGuid");
                var group = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(guid);
                if (group != null)
                {
                    // If the service is missing, the group branch produces nothing and Build
                    // returns null.
                    var service = Workspace.Services.Get<ITileContentBuilderService>();
                    if (service != null)
                    {
                        List<ITileContent> subContentList = new List<ITileContent>();
                        // Every recursion level appends to this one list, so members of nested
                        // groups end up flattened in the order the children are visited.
                        AddCardholderGroupChilds(service, group, ref subContentList);
                        contents = TileContentGroup.Build(Workspace, subContentList);
                    }
                }
            }

            return contents;
        }

        /// <inheritdoc />
        public override IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)

        {
            // As an out parameter, current is set up front so it stays null on every path where no
            // builder runs.
            current = null;
            List<ITileContent> list = new List<ITileContent>();
            // An empty source skips the entity lookup entirely and yields an empty list.
            if (source != Guid.Empty)
            {
                SubContentsBuilderBase builder = null;
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(source);
                if (entity != null)
                {
                    // Only Cardholder and Visitor select a builder; any other type, or a missing
                    // entity, leaves builder null and returns the empty list.
                    switch (entity.Type)
                    {
                        case EntityType.Cardholder:
                        case EntityType.Visitor:
                            builder = new SubContents.CardholderSubContentBuilder();
                            break;
                    }
                }

                if (builder != null)
                {
                    // The builder gets the workspace before Build is called on it.
                    builder.Initialize(Workspace);
                    builder.Build(entity, fields, ref list);
                    // CurrentTileContent is read only after Build has filled the list.
                    current = builder.CurrentTileContent;
                }
            }

            return list;
        }

        #endregion
        /// <summary>
        /// Visits a group's children depth first. Cardholders contribute their sub-contents and
        /// nested groups are descended into. Children that cannot be loaded, or are of any other
        /// type such as Visitor, are skipped.
        /// </summary>
        private void AddCardholderGroupChilds(ITileContentBuilderService service, IBOCardholderGroup cardholderGroup, ref List<ITileContent> contents)
        {
            if (cardholderGroup == null)
            {
                return;
            }

            foreach (var item in cardholderGroup.Children)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(item);
                if (entity != null)
                {
                    switch (entity.Type)
                    {
                        case EntityType.Cardholder:
                            var ch = (IBOCardholder)entity;
                            var cardholderFieldCollection = new FieldsCollection();
                            // The single-entry collection uses the same CardholderGuid key that
                            // Build reads.
                            cardholderFieldCollection.Add("CardholderGuid", ch.EntityGuid);
                            var chTiles = service.BuildSubContents(ch.EntityGuid, cardholderFieldCollection);
                            // A null result from the service adds nothing for that cardholder.
                            if (chTiles != null)
                            {
                                contents.AddRange(chTiles);
                            }

                            break;
                        case EntityType.CardholderGroup:
                            AddCardholderGroupChilds(service, (IBOCardholderGroup)entity, ref contents);
                            break;
                    }
                }
            }
        }
    }
}
