/*
 * Builds AssetEventContent tiles from event field collections. CanBuildType must run first,
 * because it may add AccessPointGroupGuid and SourceEntityGuid fields, taken from the asset's
 * area, before the content constructor reads them. The built content is initialized and then
 * merged with the source entity's contents and with sub-contents built for its Source. When
 * nothing has been merged by then, sub-contents built for its Asset are used instead.
 * BuildSubContents handles asset entities only, through AssetSubContentBuilder.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    using Lantedor.Epsilon.ModuleAccessControl.Contents.SubContents;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DataModel;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Tiles.Contents.Extensions;
    using Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;

    using System;
    using System.Collections.Generic;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Content builder extension for the asset events
    /// </summary>
    public sealed class AssetEventContentBuilderExtension : ContentBuilderExtensionBase
    {
        #region Properties

        /// <inheritdoc />
        public override ContentTypes ContentTypes
        {
            get { return ContentTypes.Event; }
        }

        /// <inheritdoc />
        public override int Priority
        {
            get { return 70; }
        }
        #endregion

        #region Methods

        /// <inheritdoc />
        public override Type GetObjectType(string objectTypeName)
        {
            Type result;

            // The name matches exactly the contract and XML type name used by AssetEventContent's
            // nested serialization classes.
            if (objectTypeName == nameof(AssetEventContent))
            {
                result = typeof(AssetEventContent);
            }
            else
            {
                result = base.GetObjectType(objectTypeName);
            }

            return result;
        }

        /// <summary>
        /// Determines whether is a supported asset event
        /// </summary>
        /// <param name="eventType"></param>
        /// <returns>True if the event type is an asset event</returns>
        public static bool IsSupportedEvent(EventType eventType)
        {
            // Exactly these four event types count as asset events, and every other type returns
            // false.
            switch (eventType)
            {
                case EventType.AssetCheckedOut:
                case EventType.AssetAlarm:
                case EventType.AssetMissingFromSnibAlarm:
                case EventType.AssetTamperAlarm:
                    return true;
            }

            return false;
        }


        /// <inheritdoc />
        protected override ITileContentGroup Build(FieldsCollection fields)
        {
            // Null fields, or a supported-type check that fails, produce null and no content.
            if (!this.CanBuildType(fields))
            {
                return null;
            }

            var entityContent = this.BuildSourceEntityContent(fields);
            var eventContent = new AssetEventContent(fields, entityContent);
            // Initialize runs before any sub-content is built, so Source has already been
            // redirected to the group and Asset has been resolved.
            eventContent.Initialize(this.Workspace);

            if (entityContent != null)
            {
                this.FillEventContent(eventContent, entityContent.Contents);
            }

            ITileContent current;

            // Here Source is usually the group, so for a non-asset source this returns an empty
            // list. The current out value is discarded.
            IList<ITileContent> subContents = this.BuildSubContents(eventContent.Source, eventContent, fields, out current);
            this.FillEventContent(eventContent, subContents);

            // The count also includes anything merged from the entity content above, so the asset
            // fallback runs only when both earlier merges added nothing.
            if (eventContent.Contents.Count == 0)
            {
                subContents = this.BuildSubContents(eventContent.Asset, eventContent, fields, out current);
                this.FillEventContent(eventContent, subContents);
            }

            return eventContent;
        }

        /// <inheritdoc />
        public override IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            // Current is assigned on every path, and it stays null unless an asset builder ran.
            current = null;
            var subContents = new List<ITileContent>();

            if (source != Guid.Empty)
            {
                SubContentsBuilderBase subContentsBuilder = null;
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(source);

                if (entity != null)
                {
                    // Only EntityType.Asset selects a builder. An empty source, an unknown entity
                    // or any other type gives an empty list.
                    switch (entity.Type)
                    {
                        case EntityType.Asset:
                            subContentsBuilder = new AssetSubContentBuilder();
                            break;
                    }
                }

                if (subContentsBuilder != null)
                {
                    subContentsBuilder.Initialize(this.Workspace);
                    subContentsBuilder.Build(entity, fields, ref subContents);
                    current = subContentsBuilder.CurrentTileContent;
                }
            }

            return subContents;
        }

        /// <summary>
        /// Can build the specified type.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <returns><c>True</c> if the content can be built; otherwise <c>False</c>.</returns>
        private bool CanBuildType(FieldsCollection fields)
        {
            if (fields == null)
            {
                return false;
            }

            // Fields without EventType skip the type check, but they are accepted only through the
            // AssetGuid branch below.
            if (fields.Contains("EventType"))
            {
                var eventType = fields.GetValueOrDefault<EventType>("EventType");

                if (!IsSupportedEvent(eventType) || !EventBuilder.IsVisible(eventType))
                {
                    // Only visible asset event types continue to the asset handling below.
                    return false;
                }
            }

            // The assocaited asset
            if (fields.Contains("AssetGuid"))
            {
                var assetGuid = (Guid)fields["AssetGuid"];

                // Retrieve the asset BO using the proxy
                var asset = this.Proxy.EntityManager.GetEntity<IBOAsset>(assetGuid);

                // An asset that has no area falls through to the final EventType test.
                if (asset != null && asset.Area != Guid.Empty)
                {
                    // Ensure the AccessPoint
                    if (!fields.Contains("AccessPointGroupGuid"))
                    {
                        // Both fields are added only when missing, so values already present in
                        // the event are kept. Setting both to the area makes the constructor
                        // choose the area as Source.
                        fields.Add("AccessPointGroupGuid", asset.Area);
                    }

                    // Ensure the Source
                    if (!fields.Contains("SourceEntityGuid"))
                    {
                        fields.Add("SourceEntityGuid", asset.Area);
                    }

                    // True when the asset exists and has an area.
                    return true;
                }
            }

            // A visible asset event is still built when it names no asset with an area; the
            // content then finds the asset through AssetGuid or the source.
            return fields.Contains("EventType");
        }

        /// <summary>
        /// Fills the event content.
        /// </summary>
        /// <param name="eventContent">The event content.</param>
        /// <param name="subContents">The sub contents.</param>
        private void FillEventContent(AssetEventContent eventContent, IList<ITileContent> subContents)
        {
            if (subContents != null && subContents.Count > 0)
            {
                // A copy of the list is enumerated, so Merge works from a snapshot of the
                // sub-contents.
                foreach (var tileContent in new List<ITileContent>(subContents))
                {
                    eventContent.Merge(tileContent);
                }
            }
        }
        #endregion
    }
}
