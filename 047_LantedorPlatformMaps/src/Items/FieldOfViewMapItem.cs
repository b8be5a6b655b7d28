using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core.Maps;
using Lantedor.Platform.Interfaces.Entities;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Editor;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.Maps.Items.Utilities;
using Lantedor.Synergis.Common.Extensions.Maps;
using MapObjectValidFlags = Lantedor.Platform.Interfaces.Maps.MapObjectValidFlags;
using Visual = System.Windows.Media.Visual;

namespace Lantedor.Platform.Maps.Items
{
	/// <summary>
	/// Field Of View Map Item
	/// </summary>
	public abstract class FieldOfViewMapItem : EntityMapItem, IFieldOfViewMapObject
	{
		#region Dependency Properties
		/// <summary>
		/// Identifies the AngleOfView Dependency Property.
		/// </summary>
		public static readonly DependencyProperty AngleOfViewProperty =
			DependencyProperty.Register( "AngleOfView", typeof( double ), typeof( FieldOfViewMapItem ), new PropertyMetadata( 45.0, OnPropertyAngleOfViewChanged, CoerceAngleOfViewProperty ) );

		/// <summary>
		/// Identifies the Offset Dependency Property.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty =
			DependencyProperty.Register( "Offset", typeof( double ), typeof( FieldOfViewMapItem ), new PropertyMetadata( OnOffsetChanged ) );
		/// <summary>
		/// Identifies the Angle Dependency Property.
		/// </summary>
		public static readonly DependencyProperty AngleProperty =
			DependencyProperty.Register( "Angle", typeof( double ), typeof( FieldOfViewMapItem ), new PropertyMetadata( 90.0, OnPropertyAngleChanged, CoerceAngleProperty ) );

		/// <summary>
		/// Identifies the Distance Dependency Property.
		/// </summary>
		public static readonly DependencyProperty DistanceProperty =
			DependencyProperty.Register( "Distance", typeof( double ), typeof( FieldOfViewMapItem ), new PropertyMetadata( 100.0, OnPropertyDistanceChanged, CoerceDistanceProperty ) );

		/// <summary>
		/// Identifies the FieldOfView Dependency Property.
		/// </summary>
		public static readonly DependencyProperty FieldOfViewProperty =
			DependencyProperty.Register( "FieldOfView", typeof( Visual ), typeof( FieldOfViewMapItem ),
				new PropertyMetadata( null ) );

		/// <summary>
		/// Gets an angle of view property.
		/// </summary>
		/// <returns>An angle of view property.</returns>
		/// <param name="d">A dependency object, Camera.</param>
		/// <param name="baseValue">An angle of view value.</param>
		private static object CoerceAngleOfViewProperty( DependencyObject d, object baseValue )
		{
			var value = Convert.ToDouble( baseValue );

			// The angle of view is kept in [0, 359.99], and exactly 180 is never stored. For
			// example, 360 becomes 359.99, 180 becomes 179.99 and -5 becomes 0.
			if ( value >= 360 )
			{
				return 359.99;
			}

			if ( value == 180 )
			{
				return 179.99;
			}

			if ( value < 0 )
			{
				return 0.0;
			}

			return value;
		}

		/// <summary>
		/// Gets an angle property.
		/// </summary>
		/// <returns>An angle property.</returns>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="baseValue">An angle value.</param>
		private static object CoerceAngleProperty( DependencyObject d, object baseValue )
		{
			double angle = Convert.ToDouble( baseValue );

			// Field of view angle is for both side of the vision, the angle itself must be positive to be consistent
			if ( angle < 1 )
			{
				// Values below 1, including 0 and negatives, become 359.99 rather than being
				// wrapped, so Init's Angle = 0 is stored as 359.99.
				angle = 359.99;
			}

			// Return the Modulo of the angle to ensure that the angle is between 0-360
			return angle % 360;
		}
		/// <summary>
		/// Identifies the ShowFieldOfView Dependency Property.
		/// </summary>
		public static readonly DependencyProperty ShowFieldOfViewProperty =
			DependencyProperty.Register( "ShowFieldOfView", typeof( bool ), typeof( FieldOfViewMapItem ), new PropertyMetadata( false, OnPropertyShowFieldOfViewChanged ) );

		/// <summary>
		/// Gets a distance property.
		/// </summary>
		/// <returns>A distance property. If the distance (depth) is inferior or equal than zero, then use a minimum value.</returns>
		/// <param name="d">A dependency object, Camera.</param>
		/// <param name="baseValue"> A distance value (depth).</param>
		private static object CoerceDistanceProperty( DependencyObject d, object baseValue )
		{
			var value = Convert.ToDouble( baseValue );

			// Zero and negative depths become 1e-06, so the stored distance is always strictly
			// positive.
			if ( value <= 0 )
			{
				return 1e-06;
			}

			return value;
		}


		/// <summary>
		/// Identifies the Altitude Dependency Property.
		/// </summary>
		public static readonly DependencyProperty AltitudeProperty =
			DependencyProperty.Register( "Altitude", typeof( double ), typeof( FieldOfViewMapItem ), new PropertyMetadata( OnAltitudeChanged ) );

		#endregion
		#region Variables

		/// <summary>
		/// Adorner displaying the shape of the field of view.
		/// </summary>
		protected FieldOfViewAdorner m_fovAdorner;

		#endregion

		#region Public Events

		/// <summary>
		/// Raised when a field of view value is changed.
		/// </summary>
		public event EventHandler<EventArgs> ValueUpdated;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		protected FieldOfViewMapItem()
		{
		}

		/// <summary>
		/// Constructor with a guid
		/// </summary>
		/// <param name="entityId">The associated entity id</param>
		protected FieldOfViewMapItem( Guid entityId )
			: base( entityId )
		{
		}

		/// <summary>
		/// Constructor for data management
		/// </summary>
		/// <param name="entity">The map object linked to this instance.</param>
		/// <param name="signalReadyOnLoad">True to signal the single ready instance once the initialization is completed</param>
		protected FieldOfViewMapItem( MOEntity entity, bool signalReadyOnLoad )
			: base( entity, signalReadyOnLoad )
		{
		}

		/// <summary>
		/// Constructor for data management
		/// </summary>
		/// <param name="fieldOfViewEntity">The map object linked to this instance.</param>
		protected FieldOfViewMapItem( MOFieldOfViewEntity fieldOfViewEntity )
			: base( fieldOfViewEntity, false )
		{
			Altitude = fieldOfViewEntity.Altitude;
			Angle = fieldOfViewEntity.Angle;
			AngleOfView = fieldOfViewEntity.AngleOfView;
			// MaxDistance must come before Distance because the Distance setter clamps against the
			// current MaxDistance. With MaxDistance still 0, any distance would clamp to 0 and
			// then coerce to 1e-06.
			MaxDistance = fieldOfViewEntity.MaxDistance;
			Distance = fieldOfViewEntity.Distance;
			IsReversed = fieldOfViewEntity.IsReversed;
			Pan = fieldOfViewEntity.Pan;
			Offset = fieldOfViewEntity.Offset;
			HardwareOffset = fieldOfViewEntity.HardwareOffset;
			ShowFieldOfView = fieldOfViewEntity.ShowFieldOfView;
			Tilt = fieldOfViewEntity.Tilt;
			Zoom = fieldOfViewEntity.Zoom;
		}

		#endregion

		/// <inheritdoc />
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			// The IsVisibleChanged handler is attached together with the adorner's creation, so it
			// is detached only when an adorner exists.
			if ( disposing && m_fovAdorner != null )
			{
				this.IsVisibleChanged -= OnIsVisibleChanged;

				m_fovAdorner.Dispose();

				m_fovAdorner = null;
			}
		}

		/// <summary>
		/// Occurs wherever the angle property has changed.
		/// </summary>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="e">Not used.</param>
		private static void OnPropertyAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		    if ( d is FieldOfViewMapItem camera )
		    {
		        camera.OnAngleChanged();
		    }
		}

	    /// <summary>
		/// Occurs wherever the offset property has changed.
		/// </summary>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="e">Not used.</param>
		private static void OnOffsetChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		    if ( d is FieldOfViewMapItem camera )
		    {
		        camera.OnOffsetChanged();
		    }
		}

		/// <summary>
		/// Occurs wherever the offset property has changed.
		/// </summary>
		private void OnOffsetChanged()
		{
			if ( m_fovAdorner != null )
			{
				// The offset drives the adorner's Angle, not this item's Angle property, which the
				// adorner only reads when it redraws.
				m_fovAdorner.Angle = Offset;
				m_fovAdorner.UpdateFieldOfView();
			}

			ValueUpdated?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// Occurs whenever the angle property has changed.
		/// </summary>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="e">Not used.</param>
		private static void OnPropertyAngleOfViewChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		    if ( d is FieldOfViewMapItem camera )
		    {
		        camera.OnAngleOfViewChanged();
		    }
		}

		/// <summary>
		/// Occurs whenever the distance property has changed.
		/// </summary>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="e">Not used.</param>
		private static void OnPropertyDistanceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		    if ( d is FieldOfViewMapItem camera )
		    {
		        camera.OnDistanceChanged();
		    }
		}

		/// <summary>
		/// Occurs whenever the altitude property has changed.
		/// </summary>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="e">Not used.</param>
		private static void OnAltitudeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		    if ( d is FieldOfViewMapItem camera )
		    {
		        camera.OnAltitudeChanged();
		    }
		}

		/// <summary>
		/// Occurs wherever the show field of view property has changed.
		/// </summary>
		/// <param name="d"> A dependency object, Camera.</param>
		/// <param name="e">Not used.</param>
		private static void OnPropertyShowFieldOfViewChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		    if ( d is FieldOfViewMapItem camera )
		    {
		        camera.OnShowFieldOfViewChanged();
		    }
		}

		/// <inheritdoc/>
		protected override void OnLatitudeChanged()
		{
			base.OnLatitudeChanged();
			RepositionFieldOfView();
		}

		/// <inheritdoc/>
		protected override void OnLongitudeChanged()
		{
			base.OnLongitudeChanged();
			RepositionFieldOfView();
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// This covers an adorner created before the template existed, which could not receive
			// the map engine at creation time.
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.SetMapEngine( MapEngine );
			}

			// Call the IsOnlineChanged to initialize the FOV for any data bindings that were exceuted before OnApplyTemplate
			OnIsOnlineChanged( IsOnline );

			// Readiness is signalled only after the field of view has been initialized from the
			// current online state.
			SignalReady();
		}

		/// <inheritdoc />
		protected override void OnIsSelectedChanged()
		{
			base.OnIsSelectedChanged();

			SelectAdorners( IsSelected );
		}

		/// <summary>
		/// Occurs whenever the angle property has changed.
		/// </summary>
		private void OnAngleChanged()
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.UpdateFieldOfView();
			}

			ValueUpdated?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// Occurs whenever the altitude property has changed.
		/// </summary>
		private void OnAltitudeChanged()
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.UpdateFieldOfView();
			}

			ValueUpdated?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// Occurs whenever the angle of view property has changed.
		/// </summary>
		private void OnAngleOfViewChanged()
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.UpdateFieldOfView();
			}

			ValueUpdated?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// Occurs whenever the distance (depth) property has changed.
		/// </summary>
		private void OnDistanceChanged()
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.UpdateFieldOfView();
			}

			ValueUpdated?.Invoke( this, new EventArgs() );
		}

		/// <summary>
		/// Occurs whenever the visibility of the Field of View has changed.
		/// </summary>
		private void OnShowFieldOfViewChanged()
		{
			// The layer manager stays null when the map instance is neither an EditorCanvas nor a
			// MapHost. In that case the adorner is created or dropped without any layer change.
			MapLayerManager layerManager = null;
			if ( MapInstance is EditorCanvas )
			{
				layerManager = ( (EditorCanvas)MapInstance ).LayersManager;
			}
			else
			{
				var mapHost = MapInstance as MapHost;
				if ( mapHost is not null )
				{
					layerManager = mapHost.LayerManager as MapLayerManager;
				}
			}

			// The adorner is created only on the transition to shown and dropped only on the
			// transition to hidden. It is added to and removed from the layer of whichever map
			// instance type is hosting this item.
			if ( m_fovAdorner == null && ShowFieldOfView )
			{
				EnsureAdornerIsCreated();
				if ( m_fovAdorner != null && layerManager is not null )
				{
					layerManager?.AddObject( m_fovAdorner, m_fovAdorner.LayerId );
				}

				SelectAdorners( IsSelected );
				UpdateFieldOfViewVisibility();
			}
			else if ( m_fovAdorner != null && ShowFieldOfView == false )
			{
				if( layerManager is not null )
					layerManager?.RemoveObject( m_fovAdorner, m_fovAdorner.LayerId );
				// Visibility is updated while the reference is still held, so the adorner is
				// hidden before this item lets go of it.
				UpdateFieldOfViewVisibility();
				m_fovAdorner = null;
			}
		}

		/// <summary>
		/// Called whenever the FOV changes size
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Event parameters</param>
		private void OnSizeChanged( object sender, SizeChangedEventArgs e )
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.UpdateFieldOfView();
			}
		}
		/// <summary>
		/// Update the offset from the value passed through and update the hardware value
		/// </summary>
		/// <param name="offset">The new offset</param>
		public void ApplyNewOffset( double offset )
		{
			Offset = offset;
			// The current pan is recorded as the hardware offset, pairing the new offset with the
			// device position it was set at.
			HardwareOffset = Pan;
		}

		/// <inheritdoc />
		public IList<IMapObjectViewChild> GetChildren()
		{
			var adorners = new List<IMapObjectViewChild>();
			// This may create the adorner lazily. It returns an empty list when the field of view
			// is hidden or no Workspace is available.
			if ( ShowFieldOfView )
			{
				EnsureAdornerIsCreated();

				if ( m_fovAdorner != null )
				{
					adorners.Add( m_fovAdorner );
				}
			}

			return adorners;
		}

		/// <inheritdoc />
		public void UpdateFieldOfView( Guid oldEntityId, Guid newEntityId )
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.UpdateFieldOfViewEntity( oldEntityId, newEntityId );
				m_fovAdorner.InvalidateVisual();
			}
		}

		/// <summary>
		/// Update properties of the fov adorner.
		/// </summary>
		public void UpdateFieldOfView()
		{
			RepositionFieldOfView();
			m_fovAdorner?.UpdateFieldOfView();
		}

		/// <inheritdoc />
		public override void Reposition( IMapEngine mapEngine )
		{
			base.Reposition( mapEngine );
			RepositionFieldOfView();
		}

		/// <inheritdoc />
		public override void SelectAdorners( bool adornersSelected )
		{
			if ( m_fovAdorner != null )
			{
				m_fovAdorner.IsSelected = adornersSelected;
			}
		}

		/// <inheritdoc />
		public override void SetPosition( IMapEngine mapEngine, System.Windows.Media.PointCollection points )
		{
			base.SetPosition( mapEngine, points );
			RepositionFieldOfView();
		}

		/// <inheritdoc />
		protected override void OnInvalidated( MapObjectValidFlags flags, bool isLocalUpdate )
		{
			base.OnInvalidated( flags, isLocalUpdate );

			var fovMapObj = MapObject as MOFieldOfViewEntity;

			if ( fovMapObj != null )
			{
				Altitude = fovMapObj.Altitude;
				Angle = fovMapObj.Angle;
				AngleOfView = fovMapObj.AngleOfView;
				// Same ordering rule as the constructor: MaxDistance first, so the incoming
				// Distance is clamped against the incoming maximum and not the previous one.
				MaxDistance = fovMapObj.MaxDistance;
				Distance = fovMapObj.Distance;
				IsReversed = fovMapObj.IsReversed;
				Pan = fovMapObj.Pan;
				Offset = fovMapObj.Offset;
				HardwareOffset = fovMapObj.HardwareOffset;
				// Setting ShowFieldOfView here can create or remove the adorner through its change
				// callback.
				ShowFieldOfView = fovMapObj.ShowFieldOfView;
				Tilt = fovMapObj.Tilt;
				Zoom = fovMapObj.Zoom;
			}
		}

		/// <inheritdoc /> 
		protected override IMapObject CreateMapObject()
		{
			return null;
		}

		/// <inheritdoc />
		protected override void FillMapObject( IMapObject obj )
		{
			// Always call base FillMapObject first
			base.FillMapObject( obj );

			var fovMapObj = obj as MOFieldOfViewEntity;
			if ( fovMapObj != null )
			{
				// This field list mirrors OnInvalidated and the entity constructor. A field added
				// to one must be added to all three, or it will not round-trip.
				fovMapObj.Altitude = Altitude;
				fovMapObj.Angle = Angle;
				fovMapObj.AngleOfView = AngleOfView;
				fovMapObj.Distance = Distance;
				fovMapObj.HardwareOffset = HardwareOffset;
				fovMapObj.IsReversed = IsReversed;
				fovMapObj.MaxDistance = MaxDistance;
				fovMapObj.Pan = Pan;
				fovMapObj.Offset = Offset;
				fovMapObj.ShowFieldOfView = ShowFieldOfView;
				fovMapObj.Tilt = Tilt;
				fovMapObj.Zoom = Zoom;
			}
		}

		/// <inheritdoc/>
		protected override void Init()
		{
			base.Init();

			MaxDistance = 200;
			Distance = 100;
			AngleOfView = 45;
			Altitude = 3;
			// Coerced to 359.99 by CoerceAngleProperty, so the actual initial direction differs
			// from the 90 metadata default.
			Angle = 0;
			Offset = 75;
			Tilt = 1;
			Zoom = 1;

			// Every size change redraws an existing adorner.
			SizeChanged += OnSizeChanged;
		}

		/// <summary>
		/// Occurs whenever the visibility changes.
		/// </summary>
		private void OnIsVisibleChanged( object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs )
		{
			UpdateFieldOfViewVisibility();
		}

		/// <summary>
		/// Creates a binding between the IsSelected property of this and the IsSelected property of the adorner
		/// </summary>
		private new void CreateIsSelectedBinding()
		{
		}

		/// <summary>
		/// Ensures that the adorner is correctly created
		/// </summary>
		private void EnsureAdornerIsCreated()
		{
			// Creation needs a Workspace. Without one this does nothing and m_fovAdorner stays
			// null, so every caller null-checks afterwards.
			if ( m_fovAdorner == null && Workspace != null )
			{
				m_fovAdorner = new FieldOfViewAdorner( this, Workspace );
				UpdateFieldOfViewVisibility();
				CreateIsSelectedBinding();

				IsVisibleChanged += OnIsVisibleChanged;

				// An adorner created after the template was applied gets its map engine here. One
				// created earlier gets it in OnApplyTemplate.
				if ( m_templateApplied )
				{
					m_fovAdorner.SetMapEngine( MapEngine );
				}
				RepositionFieldOfView();
			}
		}

		/// <summary>
		/// Repositions the field of view relatively to the camera position
		/// </summary>
		private void RepositionFieldOfView()
		{
			if ( m_fovAdorner != null )
			{
				// The adorner shares this item's canvas Top/Left, so it must be repositioned after
				// every latitude, longitude or position change.
				Canvas.SetTop( m_fovAdorner, Canvas.GetTop( this ) );
				Canvas.SetLeft( m_fovAdorner, Canvas.GetLeft( this ) );
			}
		}

		/// <summary>
		/// Update the visibility of the field of view
		/// </summary>
		private void UpdateFieldOfViewVisibility()
		{
			// Make sure the adorner is initialized
			if ( m_fovAdorner == null )
			{
				return;
			}

			// A hidden item always hides its field of view, whatever ShowFieldOfView says.
			if ( !IsVisible )
			{
				m_fovAdorner.UpdateFieldOfViewVisibility( false );
			}
			else
			{
				m_fovAdorner.UpdateFieldOfViewVisibility( ShowFieldOfView );
			}
		}

		#region Field Of View Properties

		/// <summary>
		/// Distance of field of view in meters
		/// </summary>
		public double Distance
		{
			get { return (double)GetValue( DistanceProperty ); }
			set
			{
				// This clamp is only in the CLR setter. Bindings and direct SetValue calls skip it
				// and reach only CoerceDistanceProperty. MaxDistance is a plain property, so it
				// must be set before Distance or the old maximum applies.
				if ( value > MaxDistance )
				{
					value = MaxDistance;
				}
				SetValue( DistanceProperty, value );
			}
		}

		/// <summary>
		/// Max current distance of field of view (depending on max zoom active)
		/// </summary>
		public double MaxDistance { get; set; }

		/// <summary>
		/// Angle of view property
		/// </summary>
		public double AngleOfView
		{
			get { return (double)GetValue( AngleOfViewProperty ); }
			set { SetValue( AngleOfViewProperty, value ); }
		}

		/// <summary>
		/// Offset of the field of view in degrees
		/// </summary>
		public double Offset
		{
			get { return (double)GetValue( OffsetProperty ); }
			set { SetValue( OffsetProperty, value ); }
		}

		/// <summary>
		/// Angle of direction of field of view in degrees
		/// </summary>
		public double Angle
		{
			get { return (double)GetValue( AngleProperty ); }
			set { SetValue( AngleProperty, value ); }
		}

		/// <summary>
		/// Field of view visual, should be linked to the visual of the field of view adorner
		/// </summary>
		public Visual FieldOfView
		{
			get { return (Visual)GetValue( FieldOfViewProperty ); }
			internal set { SetValue( FieldOfViewProperty, value ); }
		}

        /// <summary>
        /// Gets or sets a value that indicates if the field of view should be displayed.
        /// </summary>
        public bool ShowFieldOfView
		{
			get { return (bool)GetValue( ShowFieldOfViewProperty ); }
			set { SetValue( ShowFieldOfViewProperty, value ); }
		}

		/// <summary>
		/// Gets or sets the altitude of the device
		/// </summary>
		public double Altitude
		{
			get { return (double)GetValue( AltitudeProperty ); }
			set { SetValue( AltitudeProperty, value ); }
		}

		/// <summary>
		/// Gets or sets the pan value from the device.
		/// </summary>
		public double Pan { get; set; }

		/// <summary>
		/// Gets or sets the tilt value from the device.
		/// </summary>
		public double Tilt { get; set; }

		/// <summary>
		/// Gets or sets the zoom value from the device.
		/// </summary>
		public double Zoom { get; set; }

		/// <summary>
		/// Gets or sets the offset value from the device.
		/// </summary>
		public double HardwareOffset { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether or not the IP digital PTZ is reversed.
		/// </summary>
		public bool IsReversed { get; set; }
		#endregion
		#region Overrides of MapItem
		/// <inheritdoc />
		public override System.Collections.Generic.IList<Lantedor.Synergis.Common.Enumerations.EntityType> SupportedEntityTypes
		{
			get { return null; }
		}
		#endregion
		public abstract bool IsFixed { get; }

		/// <inheritdoc/>
		public override Guid Type
		{
			get { return Guid.Empty; }
		}
	}
}
