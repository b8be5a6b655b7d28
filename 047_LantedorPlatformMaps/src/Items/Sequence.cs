/*
 * Puts a sequence entity on the map as an item on its own layer. A double click loads the
 * sequence's child cameras in one query, sends each camera at most one goto-preset command, then
 * asks the map host to show every child camera that exists. Event matching extends the base filter
 * to alarms attached to any child of the sequence. Initialize sets the icon from the proxy's
 * entity, and CreateMapObject supplies an MOSequence for persistence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Fields;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Items
{
	/// <summary>
	/// Represents a Sequence entity
	/// </summary>
	[MapLayer( "{355FE85B-6377-4B39-BB2E-50D18CA01F82}", 4976, 1600 )]
	public class Sequence : EntityMapItem
	{
		/// <summary>
		/// Fields requested when loading the cameras of the sequence.
		/// </summary>
		private const ValidFlags CameraQueryFlags = (ValidFlags)1180195;

		#region Overrides of MapItem
		/// <inheritdoc />
		public override Guid LayerId
		{
			get
			{
				// Same id as the one given in the MapLayer attribute on the class.
				return new Guid( "{355FE85B-6377-4B39-BB2E-50D18CA01F82}" );
			}
		}
		#endregion

		#region Overrides of EntityItem
		/// <inheritdoc />
		public override IList<EntityType> SupportedEntityTypes
		{
			get
			{
				// A new list is built on every read.
				return new List<EntityType>
				{
					EntityType.Sequence
				};
			}
		}
		#endregion

		#region Overrides of MapItem
		/// <inheritdoc />
		public override Guid Type
		{
			get
			{
				return EntityTypeId.Sequence;
			}
		}
		#endregion

		#region Constructors

		static Sequence()
		{
			// Makes WPF look up the default style keyed by Sequence rather than by a base type.
			DefaultStyleKeyProperty.OverrideMetadata( typeof( Sequence ), new FrameworkPropertyMetadata( typeof( Sequence ) ) );
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Sequence()
		{

		}

		/// <summary>
		/// Constructor with a guid
		/// </summary>
		/// <param name="entityId">The associated entity id</param>
		public Sequence( Guid entityId )
			: base( entityId )
		{

		}

		/// <summary>
		/// Constructor for data management
		/// </summary>
		/// <param name="sequence">The MOEntity containing the data.</param>
		public Sequence( MOSequence sequence )
			: base( sequence )
		{

		}
		#endregion

		/// <inheritdoc/>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Null when the template has no element named PART_Ellipse.
			EllipseSelection = Template.FindName( "PART_Ellipse", this ) as Ellipse;
		}

		#region Overrides of EntityItem
		/// <inheritdoc />
		protected override bool HandleDoubleClick()
		{
			if ( Proxy != null )
			{
				var sequence = Proxy.EntityManager.GetEntity<IBOSequence>( EntityId );
				if ( sequence != null )
				{
					var entities = new List<Guid>();

					var sequenceChildList = sequence.SequenceChildList;

					// Load entities on demand
					var query = new EntityGuidQuery();
					foreach ( var childEntity in sequenceChildList )
					{
						// Every child is queued first, and the single ExecuteEntityQuery call runs
						// before the loop below reads the cameras.
						query.AddQuery( childEntity.Entity, EntityType.Camera, CameraQueryFlags );
					}
					Proxy.EntityManager.ExecuteEntityQuery( query );

					// Keep only preset change once per preset
					var presetByEntity = new List<Guid>();

					foreach ( var childEntity in sequenceChildList )
					{
						if ( Proxy.EntityManager.EntityExist( childEntity.Entity, true ) )
						{
							var camera = Proxy.EntityManager.GetEntity<IBOCamera>( childEntity.Entity );
							if ( camera != null )
							{
								// Only Goto children move a camera, and after a camera accepts one
								// preset its later Goto children are skipped. For example, A:Goto
								// 1, A:Goto 2, B:Goto 3 sends preset 1 to A and preset 3 to B. If
								// GotoPreset returns false, the camera is not recorded, so its
								// next Goto child is tried.
								if ( !presetByEntity.Contains( childEntity.Entity ) && childEntity.Command == PatternPresetCommand.Goto )
								{
									if ( camera.GotoPreset( childEntity.CommandNumber ) )
									{
										presetByEntity.Add( childEntity.Entity );
									}
								}

								// Always update the camera view
								entities.Add( childEntity.Entity );
							}
						}
					}

					// The double click counts as handled whenever the sequence was found, even if
					// no map host is there to display the cameras.
					if ( MapHost != null )
					{
						MapHost.DisplayEntities( entities );
						return true;
					}

					return true;
				}
			}
			return false;
		}

		/// <inheritdoc />
		public override void Initialize( IWorkspace workspace, IMapInstance mapInstance )
		{
			base.Initialize( workspace, mapInstance );

			if ( Proxy != null )
			{
				var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>( EntityId );
				if ( boEntity != null )
				{
					// The icon changes only when the entity is found; otherwise it keeps its
					// current value.
					Icon = EntityImage.GetLargeImage( Proxy, EntityId, false, false, boEntity.CustomIcon );
				}
			}
		}

		/// <inheritdoc/>
		public override bool SupportsEvent( FieldsCollection fields )
		{
			// Both the fields and the proxy are needed for the alarm lookup below, so the event is
			// rejected when either one is null.
			if ( fields == null || Proxy == null )
			{
				return false;
			}

			// Apply the default filter to make sure the event is associated with this layer or device.
			if ( base.SupportsEvent( fields ) )
			{
				return true;
			}

			var alarmGuid = fields.GetValueOrDefault<Guid>( "AlarmGuid" );
			var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>( alarmGuid );
			var sequence = Proxy.EntityManager.GetEntity<IBOSequence>( EntityId );

			// Matches when any entity attached to the alarm is also a child of the sequence. A
			// missing alarm or sequence gives false.
			return alarm != null && sequence != null && alarm.AttachedEntities.Any( attachedEntity => sequence.SequenceChildList.Any( s => s.Entity == attachedEntity ) );
		}
		#endregion

		/// <inheritdoc /> 
		protected override IMapObject CreateMapObject()
		{
			return new MOSequence();
		}

		/// <inheritdoc />
		protected override void FillMapObject( IMapObject obj )
		{
			// Always call base FillMapObject first
			base.FillMapObject( obj );
		}
	}
}
