using System;
using Lantedor.Platform.Common.Core.Maps;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Mapping.Interface;

namespace Lantedor.Platform.Maps.Items
{
	/// <summary>
	/// Represents a Parking Zone entity.
	/// </summary>
	[MapLayer( "{7F338789-1CA7-42E9-98C8-D2BDA91F8390}", 13005, 2500 )]
	public class ParkingZone : ShapedEntityItem
	{
		#region Overrides of MapItem
		/// <inheritdoc />
		public override Guid LayerId
		{
			get
			{
				// The layer comes from the entity type, not from the MapLayer attribute
				// identifier.
				return MapsHelper.GetLayerIdForEntityType( EntityType.ParkingZone );
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ParkingZone()
		{
		}

		/// <summary>
		/// Constructor with a guid
		/// </summary>
		/// <param name="entityId">The associated entity id</param>
		public ParkingZone( Guid entityId )
			: base( entityId )
		{
		}

		/// <summary>
		/// Constructor with a MOData
		/// </summary>
		/// <param name="parkingZone">The entity from which to create the item</param>
		public ParkingZone( MOParkingZone parkingZone )
			: base( parkingZone )
		{
		}

		#endregion

		#region Overrides of EntityMapItem
		/// <inheritdoc />
		protected override IMapObject CreateMapObject()
		{
			// This gives the item a parking-zone map object to fill and save.
			return new MOParkingZone();
		}

		/// <inheritdoc />
		protected override bool HandleSingleClick()
		{
			bool handled = false;

			// Update the spatial selection when this object is selected
			if ( MapHost != null )
			{
				// The selection is updated before IsSelected is read below. A click is reported as
				// handled whenever a MapHost exists.
				MapHost.SelectItem( this );
				handled = true;
			}

			var service = Workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITileContentBuilderService>();

			// In view mode, the singled clicked item will display the tile content group
			if ( MapHost != null && service != null && EntityId != Guid.Empty )
			{
				// The tile is shown only when the item is selected and the builder returns
				// content. Otherwise any tile already shown for this item is hidden.
				if ( IsSelected )
				{
					// Build
					var tileContentGroup = service.Build( EntityId );

					if ( tileContentGroup != null )
					{
						// Auto display tile
						MapHost.DisplayTile( this, tileContentGroup, true );
						handled = true;
					}
				}
				else
				{
					// Hide the tile in the TilePresenter if one is currently shown
					MapHost.HideTile( this, false );
					handled = true;
				}
			}

			return handled;
		}
		#endregion
	}
}
