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
	/// Custom entities keep only the shared entity data and load their configuration through
	/// Prefetch.
	/// </summary>
	[MapObject("B815E823-F5A1-4D87-8045-9DF2FB07BCF7", EntityType.CustomEntity, typeof(CustomEntitySerializedData))]
	public class MOCustomEntity : MOEntity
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
                return EntityTypeId.CustomEntity;
            }
        }

        /// <summary>
        /// Creates the custom entity view.
        /// </summary>
        /// <returns></returns>
        public override IMapObjectView CreateView()
        {
            return new CustomEntity(this);
        }

        /// <summary>
        /// Prefetches data used later for serialization.
        /// </summary>
        /// <returns>The data to prefetch asynchronously via the proxy.</returns>
        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            // Starts from whatever the base class prefetches and appends the linked entity.
            var result = new List<PrefetchQueryData>(base.Prefetch());

            // Queues the linked entity with its configured data so that it is available when
            // serializing. Nothing is added when there is no link.
            if (Link.HasValue)
            {
                result.Add(new PrefetchQueryData(Link.Value, ValidFlags.Configured));
            }

            return result;
        }

		[XmlRoot("CustomEntity")]
		public sealed class CustomEntitySerializedData : EntitySerializedData
		{
			public CustomEntitySerializedData()
			{
			}

			public CustomEntitySerializedData(MOCustomEntity customEntity)
				: base(customEntity)
			{
			}
		}
	}
}
