using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Tile plugins keep only the shared entity data and load their configuration through Prefetch.
    /// </summary>
    [MapObject("4C127AAB-04CC-4C7C-9898-2808708DDF58", EntityType.TilePlugin, typeof(TilePluginSerializedData))]
    public class MOTilePlugin : MOEntity
    {
        /// <summary>
        /// Gets the type of the map object.
        /// </summary>
        /// <value>
        /// The type of the map object.
        /// </value>
        public override Guid Type
        {
            get
            {
                return EntityTypeId.TilePlugin;
            }
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public override IMapObjectView CreateView()
        {
            return new TilePlugin(this);
        }

        /// <summary>
        /// Prefetches data used later for serialization.
        /// </summary>
        /// <returns>The data to prefetch asynchronously via the proxy.</returns>
        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            // Starts from whatever the base class prefetches and appends the linked entity.
            var result = new List<PrefetchQueryData>(base.Prefetch());

            // Queues the linked entity with its configured data before serialization. An object
            // without a link adds nothing.
            if (Link.HasValue)
            {
                result.Add(new PrefetchQueryData(Link.Value, ValidFlags.Configured));
            }

            return result;
        }

        [XmlRoot("TilePlugin")]
        public sealed class TilePluginSerializedData : EntitySerializedData
        {
            public TilePluginSerializedData()
            {
            }

            public TilePluginSerializedData(MOTilePlugin tilePlugin)
                : base(tilePlugin)
            {
            }
        }
    }
}
