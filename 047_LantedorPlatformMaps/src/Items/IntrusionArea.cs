using System;
using Lantedor.Platform.Common.Core.Maps;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Mapping.Interface;

namespace Lantedor.Platform.Maps.Items
{
	/// <summary>
	/// Represents a Intrusion Area entity.
	/// </summary>
	[MapLayer( "{D73719E6-6D0C-4DDD-8007-58F2D590CC1F}", 5001, 1200 )]
	[FeatureAvailability( "9fa21823-d7a7-4926-960c-1e43dce203cb" )]
	public class IntrusionArea : ShapedEntityItem
	{
		#region Overrides of MapItem
		/// <inheritdoc />
		public override Guid LayerId
		{
			get
			{
				// The layer comes from the intrusion detection area entity type through the
				// helper, not from the MapLayer attribute identifier.
				return MapsHelper.GetLayerIdForEntityType( EntityType.IntrusionDetectionArea );
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public IntrusionArea()
		{
		}

		/// <summary>
		/// Constructor with a guid
		/// </summary>
		/// <param name="entityId">The associated entity id</param>
		public IntrusionArea( Guid entityId )
			: base( entityId )
		{
		}

		/// <summary>
		/// Constructor with a MOData
		/// </summary>
		/// <param name="intrusionArea">The entity from which to create the item</param>
		public IntrusionArea( MOIntrusionArea intrusionArea )
			: base( intrusionArea )
		{
		}

		#endregion

		#region Overrides of EntityMapItem
		/// <inheritdoc />
		protected override IMapObject CreateMapObject()
		{
			// This gives the item an intrusion-area map object to fill and save, instead of the
			// shaped entity base's default.
			return new MOIntrusionArea();
		}
		#endregion
	}
}
