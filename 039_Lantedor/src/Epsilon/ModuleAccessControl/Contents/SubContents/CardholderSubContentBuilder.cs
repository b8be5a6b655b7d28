/*
 * For a cardholder entity, initializes one CardholderContent and appends it to the caller's list.
 * Any other entity adds nothing, and CurrentTileContent is never set here.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Contents.SubContents
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Contents;
    using global::Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;

    using System.Collections.Generic;

    /// <summary>
    /// Represents a tile content builder for cardholder source events
    /// </summary>
    public sealed class CardholderSubContentBuilder : SubContentsBuilderBase
    {
        #region Methods

        /// <inheritdoc />
        public override void Build(IBOEntity source, FieldsCollection fields, ref List<ITileContent> contents)
        {
            // The `as` cast gives null for a null or non-cardholder source, so the method does
            // nothing in that case.
            var cardholder = source as IBOCardholder;

            if (cardholder != null)
            {
                // Add the cardholder
                var cardholderContent = new CardholderContent(cardholder.EntityGuid);
                // The content is initialized before it is added, so callers receive ready
                // contents.
                cardholderContent.Initialize(this.Workspace);
                contents.Add(cardholderContent);
            }
        }

        #endregion
    }
}
