namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Threading;
	using Lantedor.Drawing;
	using Lantedor.Synergis.Common.Config.Enumerations;
	using Lantedor.Synergis.Common.Enumerations;
	using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
	using Lantedor.Synergis.Common.Interfaces.Tiles;
	using Lantedor.Epsilon.ModuleVideo.PTZ;
	using Lantedor.Sentinel.Common.Config.Enumerations;
	using Lantedor.Synergis.Tiles;
	using Lantedor.Synergis.Tiles.Plugins;
	using Lantedor.Windows.Controls;
	using Lantedor.Workspace;
	using Lantedor.Workspace.Options;
	using TimerElapsedEventArgs = System.Timers.ElapsedEventArgs;
	using TimerElapsedEventHandler = System.Timers.ElapsedEventHandler;
	using DispatcherTimer = System.Windows.Threading.DispatcherTimer;
	using DragCompletedEventArgs = System.Windows.Controls.Primitives.DragCompletedEventArgs;
	using DragCompletedEventHandler = System.Windows.Controls.Primitives.DragCompletedEventHandler;
	using DragDeltaEventArgs = System.Windows.Controls.Primitives.DragDeltaEventArgs;
	using DragDeltaEventHandler = System.Windows.Controls.Primitives.DragDeltaEventHandler;

	/// <summary>
	/// Interaction logic for PtzVideoControl.xaml
	/// </summary>
	public partial class PtzVideoControl : TilePluginBase, ITileViewerView
	{
		#region Members

		/// <summary>
		/// Presenter of the PTZ video control.
		/// </summary>
		public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(PtzControlPresenter),
			typeof(PtzVideoControl), new UIPropertyMetadata(null, OnPresenterPropertyChanged));


		/// <summary>
		/// Check if we should display an action cursor.
		/// </summary>
		public static readonly DependencyProperty DisplayActionCursorProperty = DependencyProperty.Register("DisplayActionCursor", typeof(bool),
			typeof(PtzVideoControl), new UIPropertyMetadata(false));


		/// <summary>
		/// Check if we support pan tilt.
		/// </summary>
		public static readonly DependencyProperty SupportPanTiltProperty = DependencyProperty.Register("SupportPanTilt", typeof(bool),
			typeof(PtzVideoControl), new UIPropertyMetadata(true));


		/// <summary>
		/// Check if we support zoom.
		/// </summary>
		public static readonly DependencyProperty SupportZoomProperty = DependencyProperty.Register("SupportZoom", typeof(bool),
			typeof(PtzVideoControl), new UIPropertyMetadata(true));


		/// <summary>
		/// Check if we support zoom boxing.
		/// </summary>
		public static readonly DependencyProperty SupportZoomBoxingProperty = DependencyProperty.Register("SupportZoomBoxing", typeof(bool),
			typeof(PtzVideoControl), new UIPropertyMetadata(true));


		/// <summary>
		/// Check if we support absolute zoom.
		/// </summary>
		public static readonly DependencyProperty SupportAbsoluteZoomProperty = DependencyProperty.Register("SupportAbsoluteZoom", typeof(bool),
			typeof(PtzVideoControl), new UIPropertyMetadata(true));


		/// <summary>
		/// Check if we support center on click.
		/// </summary>
		public static readonly DependencyProperty SupportCenterOnClickProperty = DependencyProperty.Register("SupportCenterOnClick", typeof(bool),
			typeof(PtzVideoControl), new UIPropertyMetadata(true));


		private readonly TimeSpan m_cursorFeedbackDisplayTime = new (0, 0, 0, 0, 300);
		private readonly DispatcherTimer m_cursorFeedbackTimer = new ();
		private readonly DispatcherTimer m_mouseDownDelayTimer;
		private const double UnitToMouseWheelDeltaFactor = 120;
		private const double NormalizedZoomPerStep = 2;
		private const double DisplacementThreshold = 0.2;
		private const int MaxPtzSpeedUpdatesPerSec = 7;
		private const int WheelDeltaFactor = 20;
		private const int MaxWheelTimerInterval = 500;
		private const int WheelTimerInitialInterval = 250;
		private const int WheelTimerIntervalIncrement = 50;
		private const int WheelIdleInterval = 500;
		private readonly System.Timers.Timer m_wheelActivityTimer;
		private DispatcherTimer m_timerStartPanTilt;
		private Point m_pointLastFreeLook;
		private Point? m_pendingPtzSpeedRequest;
		private int m_wheelCumulativeDelta;
		private double m_wheelIntervalIncrement;
		private bool m_isDisposed;
		private bool m_isZoomSpeedCurrent = true;
		private bool m_isMouseLeftButtonDown;
		private bool m_hasMouseMovedWhenDown;
		private Point m_mouseButtonDownPosition = new (0, 0);
		private bool m_isBeforeFirstClick = true;
		private Tile m_parentTile;
		private bool m_isFederated;
		private readonly object m_lock = new ();
		#endregion


		/// <summary>
		/// Build a new PtzVideoControl.
		/// </summary>
		public PtzVideoControl()
		{
			InitializeComponent();

			// This is mandatory:
			// Mouse activity will be reported when the mouse pointer is over part of a (the) background (of an element) 
			// only if the background is some non-transparent brush. If no background is set (which is default), 
			// or it is set to a partially-transparent brush,only then will the mouse activity be reported 
			// when over the actual shape of the content of the item. 
			Background = new SolidColorBrush(ColorExtensions.GetAlmostTransparent());

			Presenter = new PtzControlPresenter();

			// Create the mouse down delay timer.
			m_mouseDownDelayTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(300), DispatcherPriority.Normal, OnMouseDownDelayTimerTick, Dispatcher);
			// The constructor used starts the timer right away, so it is stopped until a press
			// arms it.
			m_mouseDownDelayTimer.Stop();

			// Setup the wheel activity timer.
			m_wheelActivityTimer = new() { Interval = MaxWheelTimerInterval };
			m_wheelActivityTimer.Elapsed += OnWheelActivityTimerElapsed;

			// Setup the cursor feedback timer.
			m_cursorFeedbackTimer = new() { Interval = m_cursorFeedbackDisplayTime };
			m_cursorFeedbackTimer.Tick += OnCursorFeedbackTimerTick;

			// Setup the bindings.
			Binding binding = new()
			{
				Source = Presenter,
				Path = new PropertyPath("Data.IsUnpacked")
			};

			// The control's unpacked state follows the presenter's data through a binding, so the
			// presenter must already be set here.
			SetBinding(PtzControlPresenter.IsContentUnpackedProperty, binding);

			// Track the size change on the overlay.
			SizeChanged += OnPtzZoomBoxVideoControlOverlaySizeChanged;

			// Update the rubber band so the transition is not animated.
			m_zoomBox.Presenter.ZoomAnimationDuration = new TimeSpan(0);

            // listen for gripper event
            m_ptzFreeLookGripper.FreeLookGripperMoved += OnFreeLookGripperMoved;
		}


		/// <summary>
		/// Check if we should visually display our (player) control and the bindings.
		/// </summary>
		public bool IsHostedByTile { get; set; }


		/// <summary>
		/// Gets the content info viewer (none for this view).
		/// </summary>
		public IContentInfoViewer ContentInfoViewer
		{
			get { return null; }
		}


		/// <summary>
		/// Gets the context menu items (none for this view).
		/// </summary>
		public IList<Control> ContextMenuItems
		{
			get { return null; }
		}


		/// <summary>
		/// Gets or sets the presenter of the PTZ video control.
		/// </summary>
		public PtzControlPresenter Presenter
		{
			get { return (PtzControlPresenter)GetValue(PresenterProperty); }
			set { SetValue(PresenterProperty, value); }
		}


		/// <summary>
		/// Gets or sets whether we should display an action cursor.
		/// </summary>
		public bool DisplayActionCursor
		{
			get { return (bool)GetValue(DisplayActionCursorProperty); }
			set { SetValue(DisplayActionCursorProperty, value); }
		}


		/// <summary>
		/// Gets the placement of the view inside the tile.
		/// </summary>
		public TileViewPlacement Placement
		{
			get { return TileViewPlacement.Overlay; }
		}


		/// <summary>
		/// Gets or sets whether we support pan tilt.
		/// </summary>
		public bool SupportPanTilt
		{
			get { return (bool)GetValue(SupportPanTiltProperty); }
			set { SetValue(SupportPanTiltProperty, value); }
		}


		/// <summary>
		/// Gets or sets whether we support zoom.
		/// </summary>
		public bool SupportZoom
		{
			get { return (bool)GetValue(SupportZoomProperty); }
			set { SetValue(SupportZoomProperty, value); }
		}


		/// <summary>
		/// Gets or sets whether we support zoom boxing.
		/// </summary>
		public bool SupportZoomBoxing
		{
			get { return (bool)GetValue(SupportZoomBoxingProperty); }
			set { SetValue(SupportZoomBoxingProperty, value); }
		}


		/// <summary>
		/// Gets or sets whether we support absolute zoom.
		/// </summary>
		public bool SupportAbsoluteZoom
		{
			get { return (bool)GetValue(SupportAbsoluteZoomProperty); }
			set { SetValue(SupportAbsoluteZoomProperty, value); }
		}


		/// <summary>
		/// Gets or sets whether we support center on click.
		/// </summary>
		public bool SupportCenterOnClick
		{
			get { return (bool)GetValue(SupportCenterOnClickProperty); }
			set { SetValue(SupportCenterOnClickProperty, value); }
		}


		/// <summary>
		/// Gets or sets the visibility of the view.
		/// </summary>
		Visibility ITileViewerView.Visibility
		{
			get { return base.Visibility; }
			set { base.Visibility = value; }
		}


		/// <summary>
		/// Initialize the tile plugin control.
		/// </summary>
		/// <param name="workspace">The current workspace.</param>
		/// <remarks>Called when the video plugin gets bound inside the 'CommandViewer' class.</remarks>
		public override void Initialize(IWorkspace workspace)
		{
			base.Initialize(workspace);
			Presenter.Initialize((Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace);
		}


		/// <summary>
		/// Update action.
		/// </summary>
		/// <param name="reloadEntityInfo">Check if we should reload the entity information.</param>
		public void Update(bool reloadEntityInfo)
		{
			if (reloadEntityInfo)
			{
				Presenter.Update();
			}

			try
			{
				// Make sure we don't leave with the left mouse button down.
				m_isMouseLeftButtonDown = false;

				// Update the rendering dimension and the view box.
				if (Presenter.VideoContent != null)
				{
					m_zoomBox.Presenter.RenderingDimension = Presenter.VideoContent.RenderingDimension;
					// Resetting the view box and clearing the zoom box drops any box in progress
					// for the new content.
					m_zoomBox.Presenter.ViewBox = Presenter.VideoContent.ViewWindow; // reset Render zoommed
					m_zoomBox.UpdateElements();                                      // to not allow Rubberband	
					m_zoomBox.Clear();                                               // boxing and centering
				}

                m_ptzFreeLookGripper.Update();

                // If clicks are used for positioning then we can't free look anywhere
                if ((SupportZoomBoxing && Presenter.SupportZoomBoxing) ||
                    (SupportCenterOnClick && Presenter.SupportCenterOnClick) ||
                    Presenter.SupportImageRelativePositioning)
                {
                    // We can't free look anywhere if we're using the coordinates controls
                    if (Presenter.UseCoordinatesControls)
                    {
                        m_ptzFreeLookGripper.CanStartFreeLookAnywhere = false;
                    }
                    else
                    {
                        m_ptzFreeLookGripper.CanStartFreeLookAnywhere = true;
                    }
                }
                else
                {
                    m_ptzFreeLookGripper.CanStartFreeLookAnywhere = true;
                }

                m_slAbsoluteZoom.Update();
                EvaluateVisibility();
            }
            catch (Exception ex)
			{
				EmoMessageBox.ShowException(ex);
			}
		}


		/// <summary>
		/// Subscribe to the presenter events.
		/// </summary>
		/// <param name="presenter">The presenter.</param>
		private void SubscribePresenter(PtzControlPresenter presenter)
		{
			if (presenter != null)
			{
				presenter.VideoContentChanged += OnVideoContentChanged;
				presenter.VideoContentStreamDimensionChanged += OnVideoContentStreamDimensionChanged;
				presenter.VideoContentOverlayDisplayModeChanged += OnVideoContentOverlayDisplayModeChanged;
				presenter.VideoContentDigitalZoomChanged += OnVideoContentDigitalZoomChanged;
			}
		}


		/// <summary>
		/// Unsubscribe to the presenter events.
		/// </summary>
		/// <param name="presenter">The presenter.</param>
		private void UnsubscribePresenter(PtzControlPresenter presenter)
		{
			if (presenter != null)
			{
				presenter.VideoContentChanged -= OnVideoContentChanged;
				presenter.VideoContentStreamDimensionChanged -= OnVideoContentStreamDimensionChanged;
				presenter.VideoContentOverlayDisplayModeChanged -= OnVideoContentOverlayDisplayModeChanged;
				presenter.VideoContentDigitalZoomChanged -= OnVideoContentDigitalZoomChanged;
			}
		}


		/// <summary>
		/// Implement this method to connect to tile's property CurrentData change event.
		/// </summary>
		protected override void OnCurrentDataChanged()
		{
			base.OnCurrentDataChanged();

			Presenter.SetCurrentData(CurrentData as IVideoContent);
		}


		/// <summary>
		/// Implement this method to connect to tile's property Data change event.
		/// </summary>
		protected override void OnDataChanged()
		{
			base.OnDataChanged();

			Presenter.Data = Data;
		}


		/// <summary>
		/// Evaluate the visibility (hide or show the control).
		/// </summary>
		private void EvaluateVisibility()
		{
			bool show = false;
			IVideoContent videoContent = Presenter.VideoContent;

			// The overlay shows only for live PTZ video in transaction overlay mode, with no
			// digital zoom active or visible, for a user who has the video privilege. Hidden still
			// keeps the layout space.
			if (videoContent is { IsPtz: true, OverlayDisplayMode: OverlayDisplayMode.TransactionOverlay, IsDigitalZoomActive: false } &&
				videoContent.EvaluateDigitalZoomVisibility() != Visibility.Visible &&
				Workspace.Privileges.HasPrivilege(videoContent.Camera, Privilege.AllowVideo) && videoContent.VideoMode == VideoMode.Live)
			{
				show = true;
			}

			Visibility = show ? Visibility.Visible : Visibility.Hidden;
		}


		/// <summary>
		/// Start the pan tilt movement.
		/// </summary>
		/// <param name="velocity">The velocity.</param>
		/// <param name="threshold">The threshold at which to start the movement.</param>
		private void StartPanTilt(Point velocity, double threshold)
		{
			if (NeedPanTilt(velocity, threshold))
			{
				// The gripper velocity is scaled by 100 and truncated toward zero. For example,
				// 0.257 becomes 25 and -0.009 becomes 0.
				Presenter.StartPanTilt((int)(velocity.X * 100), (int)(velocity.Y * 100));
				// The last-sent value is recorded only when a command is actually sent.
				// NeedPanTilt always compares against what the camera last received, not against
				// every gripper sample.
				m_pointLastFreeLook = velocity;
			}
		}


		/// <summary>
		/// Update the ThumbNail window size.
		/// </summary>
		private void UpdateThumbNailWidowSize()
		{
		    if (Presenter.VideoContent == null)
			{
				return;
			}

			bool stretch = false;
			IOptionsExtension videoOptions = ((IWorkspace)Workspace).Options["Video"];

			if (videoOptions != null)
			{
				// This casts straight to bool, so the option must exist and hold a bool.
				stretch = (bool)((IDependencyPropertyContainer)videoOptions)["StretchVideoToTile"];
			}
			
			if (stretch)
			{
				m_zoomManipulationContainer.Width = Width;
				m_zoomManipulationContainer.Height = Height;
			}
			else
			{
				// The container letterboxes to the video aspect ratio. Ratios are compared to
				// three decimals, so tiny float differences choose the same branch. A 16:9 video
				// in a 400x300 tile is width-bound, at 400x225.
				double tileRatio = ActualWidth / ActualHeight;
				// A zero rendering height gives an infinite or NaN ratio, and that flows into the
				// container size.
				double videoRatio = Presenter.VideoContent.RenderingDimension.Width / Presenter.VideoContent.RenderingDimension.Height;

				if ((int)(tileRatio * 1000) >= (int)(videoRatio * 1000))
				{
					double zoomManipulationHeight = ActualHeight;
					
					m_zoomManipulationContainer.Width = zoomManipulationHeight * videoRatio;
					m_zoomManipulationContainer.Height = m_zoomManipulationContainer.Width / videoRatio;
				}
				else
				{
					double zoomManipulationWidth = ActualWidth;
					
					m_zoomManipulationContainer.Height = zoomManipulationWidth / videoRatio;
					m_zoomManipulationContainer.Width = m_zoomManipulationContainer.Height * videoRatio;
				}
			}
		}


		/// <summary>
		/// Set the zoom speed.
		/// </summary>
		/// <param name="speed">Set the zoom speed.</param>
		private void SetZoomSpeed(int speed)
		{
			Presenter.StartZoom(speed);
			m_isZoomSpeedCurrent = true;
		}


        /// <summary>
        /// Overridden to monitor the view's visual parent.
        /// </summary>
        /// <param name="oldParent">The old parent.</param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (IsHostedByTile)
            {
                Tile parentTile = Tile.RetrieveTileFromVisualTree(this);

                // Moving between tiles detaches the focus handler from the old tile before
                // attaching to the new one, which avoids duplicate or leaked subscriptions.
                if (m_parentTile != null)
                {
                    ((UIElement)m_parentTile).LostFocus -= OnParentTileFocusChanged;
                }

                m_parentTile = parentTile;
                if (m_parentTile != null)
                {
                    ((UIElement)m_parentTile).LostFocus += OnParentTileFocusChanged;
                }
            }
        }


        /// <summary>
        /// Monitors our parent element's focus status.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnParentTileFocusChanged(object sender, RoutedEventArgs e)
        {
            m_isBeforeFirstClick = true;

            // In standalone state free look stays available after focus loss. OnStateChanged
            // restores it when the state becomes standalone.
            if (State != null && !State.IsStandalone)
            {
                m_ptzFreeLookGripper.CanFreelookAnywhere = false;
            }
        }
        
        
		/// <summary>
		/// Overridden to handle a double click as a mouse down, and to stop it when it happens over the video.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
		{
			// A double-click is handled as a second press so the hold and click logic still runs.
			// It is marked handled only over the video, so the tile does not react to it
			// elsewhere.
			OnContainerMouseLeftButtonDown(this, e);
            e.Handled = m_zoomManipulationContainer.IsMouseOver;
        }


        /// <summary>
        /// Event handler to process the Container mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void OnContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			// The first click after the parent tile loses focus, or after creation, only arms free
			// look and does not start any PTZ action. OnParentTileFocusChanged sets the flag
			// again.
			if (!m_isBeforeFirstClick)
			{
				// The delay timer starts a 300 ms hold. If the button is still down when it ticks,
				// the press becomes free look instead of a click or a box.
				m_mouseDownDelayTimer.Start();
				// The event args are stored on the timer so the tick can check whether the same
				// mouse device still has its left button pressed.
				m_mouseDownDelayTimer.Tag = e;
				m_mouseButtonDownPosition = e.GetPosition(this);
				m_isMouseLeftButtonDown = true;

				// Show the action cursor by default.
				if (((Presenter.SupportCenterOnClick && SupportCenterOnClick) ||
					((Presenter.SupportZoomBoxing && SupportZoomBoxing) || Presenter.SupportImageRelativePositioning)) &&
					Presenter.UseCoordinatesControls)
				{
					m_cursorFeedbackTimer.Start();
					m_hasMouseMovedWhenDown = false;
					DisplayActionCursor = true;
				}
			}
			else
			{
				m_isBeforeFirstClick = false;

				if (m_ptzFreeLookGripper.CanStartFreeLookAnywhere)
				{
					m_ptzFreeLookGripper.CanFreelookAnywhere = true;
				}
			}
		}


		/// <summary>
		/// Check if the gripper still can get anywhere.
		/// </summary>
		protected override void OnStateChanged()
		{
			base.OnStateChanged();

			if (State != null && State.IsStandalone)
			{
				m_ptzFreeLookGripper.CanFreelookAnywhere = true;
			}
		}


		/// <summary>
		/// Event handler to process the mousedown delay time event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		/// <remarks>This method does a pan/tilt after a certain amount of time.</remarks>
		private void OnMouseDownDelayTimerTick(object sender, EventArgs e)
		{
			// The delay timer fires only once per press.
			m_mouseDownDelayTimer.Stop();

			// Try to find of the mouse up event exists and the left mouse button is still pressed.
			if (m_mouseDownDelayTimer.Tag is MouseButtonEventArgs mouseButtonEvent && mouseButtonEvent.MouseDevice != null && mouseButtonEvent.MouseDevice.LeftButton == MouseButtonState.Pressed)
			{
				// We can show the gripper and hit the free look button.
				DisplayActionCursor = false;
				// Clearing the flag here stops the later button-up from also sending a
				// center-on-click move.
				m_isMouseLeftButtonDown = false;
				m_ptzFreeLookGripper.DoFreeLook();
			}
		}


		/// <summary>
		/// Event handler to proccess the Container mouse left button up.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private void OnContainerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			m_mouseDownDelayTimer.Stop();

			// Check if we were still pressed.
			if (m_isMouseLeftButtonDown)
			{
				m_isMouseLeftButtonDown = false;

				// While the 300 ms feedback timer is still running, the action cursor stays
				// visible and its tick hides it. This keeps a quick click from flashing the
				// cursor.
				if (!m_cursorFeedbackTimer.IsEnabled)
				{
					DisplayActionCursor = false;
				}

				// Check if we should center on click.
				if ((Presenter.SupportCenterOnClick && SupportCenterOnClick) || Presenter.SupportImageRelativePositioning)
				{
					// A center move needs coordinate controls, no drag past the hover box, and a
					// zoom box that can box. The size is the gripper's, not the zoom box's.
					if (Presenter.UseCoordinatesControls && !m_hasMouseMovedWhenDown && m_zoomBox.CanBox)
					{
						Presenter.MovePtzToPoint(e.GetPosition(m_zoomBox), new Size(m_ptzFreeLookGripper.ActualWidth, m_ptzFreeLookGripper.ActualHeight));
					}
				}
			}
		}


		/// <summary>
		/// Container mouse move.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		protected void OnContainerMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Check if we have to do something when the left mouse button is down.
			if (m_isMouseLeftButtonDown)
			{
				// Check if our supported actions have the cursor displayed on the state.
				if (Presenter.SupportZoomBoxing && SupportZoomBoxing || Presenter.SupportImageRelativePositioning)
				{
					// Check if the use coordinates control option is enabled.
					if (Presenter.UseCoordinatesControls)
					{
						Point mousePosition = e.GetPosition(this);
						// The box is 8 pixels square and centred on the cursor. Moving more than 4
						// pixels on either axis from the press point counts as a drag. That
						// cancels the hold timer and blocks center-on-click on release.
						Rect hoverBox = new (mousePosition.X - 4, mousePosition.Y - 4, 8, 8);

						// If our mouse is outside the hover box display the action cursor.
						if (!hoverBox.Contains(m_mouseButtonDownPosition))
						{
							m_mouseDownDelayTimer.Stop();
							m_hasMouseMovedWhenDown = true;
							DisplayActionCursor = true;
						}
					}
				}
			}

			// Update the opacity of the gripper.
			m_ptzFreeLookGripper.UpdateGripperOpacity(e);
		}


        /// <summary>
        /// Event handler to process the mouse wheel event on the container.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseWheelEventArgs" /> instance containing the event data.</param>
        private void OnContainerMouseWheel(object sender, MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);

            // Update the zoom.
            if (IsMouseOver && Presenter.SupportZoom && SupportZoom)
            {
				if (Presenter.SupportAbsoluteZoom && Presenter.UseCoordinatesControls)
				{
					// With absolute zoom, one notch moves the normalized zoom by 2 steps from the
					// theoretical current zoom. The result is clamped between 1 and the
					// presenter's maximum zoom factor.
					double delta = e.Delta / UnitToMouseWheelDeltaFactor;
					double normalizedZoomValue = m_slAbsoluteZoom.GetNormalizedZoomValue(Presenter.TheoricalCurrentZoom);

					normalizedZoomValue = normalizedZoomValue + delta * NormalizedZoomPerStep;

					double zoomValue = Math.Max(m_slAbsoluteZoom.GetZoomValue(normalizedZoomValue), 1);

					zoomValue = Math.Min(zoomValue, Presenter.MaximumZoomFactor);

					Presenter.ZoomTo(zoomValue);
				}
				else
				{
					// A new wheel gesture starts when the idle timer is not running or the sign of
					// the notch direction flips. A negative product of the accumulated and new
					// delta means the direction reversed.
					if (!m_wheelActivityTimer.Enabled || m_wheelCumulativeDelta * e.Delta < 0)
					{
						// Reset the wheel activity tracking when idle or direction has changed.
						m_wheelCumulativeDelta = (int)(e.Delta / UnitToMouseWheelDeltaFactor);

						// Update current wheel speed.
						SetZoomSpeed(m_wheelCumulativeDelta * WheelDeltaFactor);

						// Setup timer for initial interval, and interval increment.
						m_wheelActivityTimer.Interval = WheelTimerInitialInterval;
						// The first tick after a new gesture fires at 250 ms. Later ticks grow by
						// 50, then 75, then 112.5 ms, capped at 500 ms.
						m_wheelIntervalIncrement = WheelTimerIntervalIncrement;

						// Restart idle timer.
						m_wheelActivityTimer.Start();
					}
					else
					{
						// Continue tracking activity.
						m_wheelCumulativeDelta += (int)(e.Delta / UnitToMouseWheelDeltaFactor);

						// Reset zoom speed expiration.
						m_isZoomSpeedCurrent = false;
					}
				}
            }
		}


		/// <summary>
		/// Event handler to monitor the wheel activity and idle time.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="TimerElapsedEventArgs"/> instance containing the event data.</param>
		private void OnWheelActivityTimerElapsed(object sender, TimerElapsedEventArgs e)
		{
			// Check for wrong thread access.
			if (!CheckAccess())
			{
				// Redirect call to dispatcher with loop.
				Dispatcher.Invoke(new TimerElapsedEventHandler(OnWheelActivityTimerElapsed), sender, e);
				// System.Timers.Timer fires on a pool thread. The handler re-enters on the
				// dispatcher so the timer, the fields and the presenter are only touched on the UI
				// thread.
				return;
			}

			// Stop idle timer and update current speed.
			m_wheelActivityTimer.Stop();
			// A flag that is still true means no new notches arrived since the last speed was
			// sent, which means the wheel went idle, so zoom is stopped. Otherwise the speed
			// becomes the accumulated notches times 20. Three notches give a speed of 60.
			if (!m_isZoomSpeedCurrent)
			{
				SetZoomSpeed(m_wheelCumulativeDelta * WheelDeltaFactor);

				// Update timer interval, and interval increment.
				if (m_wheelActivityTimer.Interval < MaxWheelTimerInterval)
				{
					m_wheelActivityTimer.Interval += m_wheelIntervalIncrement;
					if (m_wheelActivityTimer.Interval > MaxWheelTimerInterval)
					{
						m_wheelActivityTimer.Interval = MaxWheelTimerInterval;
					}

					// The increment grows by half each time, which produces the series 50, 75,
					// 112.5 and so on. This stops once the interval reaches the 500 ms cap.
					m_wheelIntervalIncrement *= 1.5;
				}

				m_wheelActivityTimer.Start();
			}
			else
			{
				// Stop the zoom.
				Presenter.StopZoom();
				m_wheelCumulativeDelta = 0;
			}
		}


		/// <summary>
		/// Event handler to process the zoom slider drag completed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DragCompletedEventArgs"/> instance containing the event data.</param>
		private void OnSliderZoomDragCompleted(object sender, DragCompletedEventArgs e)
		{
			// The slider is a spring-back speed control: 0 means stop, and -100 to 100 is the zoom
			// speed.
			m_slZoom.Value = 0;
			Presenter.StopZoom();
		}


		/// <summary>
		/// Event handler to process the zoom slider drag delta event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
		private void OnSliderZoomDragDelta(object sender, DragDeltaEventArgs e)
		{
			Presenter.StartZoom((int)m_slZoom.Value);
		}


		/// <summary>
		/// Event handler invoked when the video content changed.
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The event arugments</param>
		private void OnVideoContentChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IVideoContent newVideoContent = e.NewValue as IVideoContent;
			m_isFederated = false;

			if (newVideoContent != null)
			{
				// Federated status is fixed per content. A missing entity counts as not federated,
				// so its moves are not throttled.
				IBOEntity camera = Proxy.EntityManager.GetEntity<IBOEntity>(newVideoContent.Camera);

				if (camera != null)
				{
					m_isFederated = camera.IsFederated;
				}
			}

			Update(true);
		}

        /// <summary>
        /// Handle the event from the free look gripper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Gripper speed</param>
        private void OnFreeLookGripperMoved(object sender, EventArgs<Point> e)
        {
            // The same lock is taken in OnTimerStartPanTilt, so the pending request and the
            // throttle timer are read and written under one guard.
            lock (m_lock)
            {
                Point velocity = e.Data;
                // Any earlier pending request is dropped first, so a stop or a newer velocity is
                // never overwritten later by a stale queued speed.
                m_pendingPtzSpeedRequest = null;
                if (velocity.X != 0 || velocity.Y != 0)
                {
                    if (!m_isFederated)
                    {
                        StartPanTilt(velocity, DisplacementThreshold);
                    }
                    else
                    {
                        // Federated cameras get at most one command per 142 ms window, which is
                        // about 7 per second. The first move in a window is sent at once. Later
                        // moves in that window only replace the pending value, so the timer tick
                        // sends only the newest one.
                        if (m_timerStartPanTilt == null || (!m_timerStartPanTilt.IsEnabled))
                        {
                            // 7 updates/sec, to reduce FPS camera constraints.
                            StartPanTilt(velocity, DisplacementThreshold);
                            // StartTimer returns the timer it created or restarted, so the field
                            // must take the result. Otherwise a new timer would be built on every
                            // burst.
                            m_timerStartPanTilt = StartTimer(m_timerStartPanTilt, TimeSpan.FromMilliseconds(142), OnTimerStartPanTilt);
                        }
                        else
                        {
                            // wait update until timer is elapsed
                            m_pendingPtzSpeedRequest = e.Data;
                        }
                    }

                }
                else
                {
                    // A zero velocity stops at once and is never throttled. Resetting the last
                    // point to zero makes the next nonzero move pass NeedPanTilt.
                    Presenter.StopPanTilt();
                    m_pointLastFreeLook = velocity;
                }
            }
        }

        /// <summary>
        /// Event handler invoked when the Ptz Zoomboxing envelope size has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arugments.</param>
        private void OnPtzZoomBoxVideoControlOverlaySizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resize the preview window.
            UpdateThumbNailWidowSize();
        }


        /// <summary>
        /// Event handler for the stream dimension changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentStreamDimensionChanged(object sender, EventArgs e)
		{
			if (Presenter.VideoContent != null)
			{
				m_zoomBox.Presenter.RenderingDimension = Presenter.VideoContent.RenderingDimension;
				m_zoomBox.UpdateElements();
			}

			UpdateThumbNailWidowSize();
		}


		/// <summary>
		/// Event handler for the overlay display mode changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnVideoContentOverlayDisplayModeChanged(object sender, EventArgs e)
		{
			EvaluateVisibility();
		}


		/// <summary>
		/// Event handler for the digital zoom changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnVideoContentDigitalZoomChanged(object sender, EventArgs e)
		{
			EvaluateVisibility();
		}


		/// <summary>
		/// Event handler for the view boxed changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnViewBoxChanged(object sender, EventArgs e)
		{
			if (Presenter.VideoContent != null)
			{
				Rect viewBox = m_zoomBox.Presenter.ViewBox;
				Presenter.MovePtzToDrawedBox(viewBox, m_zoomBox.Presenter.RenderingDimension);
			}
		}


		/// <summary>
		/// Event handler to process the cursor feedback timer tick.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnCursorFeedbackTimerTick(object sender, EventArgs e)
		{
			m_cursorFeedbackTimer.Stop();
			if (!m_isMouseLeftButtonDown)
			{
				DisplayActionCursor = false;
			}
		}


		/// <summary>
		/// Event handler to process the zoom slider lost mouse capture.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		private void OnZoomSliderLostMouseCapture(object sender, MouseEventArgs e)
		{
			Duration duration = new (new TimeSpan(0, 0, 0, 0, 150));
			DoubleAnimation doubleAnimation = new (m_slZoom.Value, 0, duration, FillBehavior.Stop);

			m_slZoom.BeginAnimation(RangeBase.ValueProperty, doubleAnimation);
			// FillBehavior.Stop releases the animated value when it ends, and setting the value to
			// 0 keeps it at rest. The animation only makes the return visible.
			m_slZoom.Value = 0;
		}


		/// <summary>
		/// Event handler to process the pendingPanTilt timer tick.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnTimerStartPanTilt(object sender, EventArgs e)
		{
            lock (m_lock)
			{
				// Stop timer.
				StopTimer(m_timerStartPanTilt);
				if (m_pendingPtzSpeedRequest != null)
				{
					// Send pending pan/tilt request
					StartPanTilt(m_pendingPtzSpeedRequest.Value, DisplacementThreshold);
					m_pendingPtzSpeedRequest = null;
				}
			}
		}


		/// <summary>
		/// Event handler invoked when the presenter changed.
		/// </summary>
		/// <param name="d">The dependecy object (the PtzVideoControl control).</param>
		/// <param name="e">The event arguments.</param>
		private static void OnPresenterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PtzVideoControl ctl = d as PtzVideoControl;

			if (ctl != null)
			{
				ctl.OnPresenterPropertyChanged(e);
			}
		}


		/// <summary>
		/// Event handler invoked when the presenter changed.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		private void OnPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// Handlers move from the old presenter to the new one, so events from a replaced
			// presenter stop reaching this control.
			UnsubscribePresenter(e.OldValue as PtzControlPresenter);
			SubscribePresenter(e.NewValue as PtzControlPresenter);
			m_slAbsoluteZoom.Initialize(Presenter);
			Update(true);
		}


		/// <summary>
		/// Start the timer.
		/// </summary>
		/// <param name="timer">The timer to start.</param>
		/// <param name="timespan">The time interval</param>
		/// <param name="handler">The handler to launch after the timer has elapsed.</param>
		private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler)
		{
			if (timer == null)
			{
				// The constructor that takes a handler starts the timer immediately. Only an
				// existing timer needs an explicit Start.
				timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, Dispatcher);
			}
			else
			{
				timer.Start();
			}

			return timer;
		}


		/// <summary>
		/// Stop timer.
		/// </summary>
		/// <param name="timer">the timer </param>
		private void StopTimer(DispatcherTimer timer)
		{
			if (timer != null && timer.IsEnabled)
			{
				timer.Stop();
			}
		}


		/// <summary>
		/// Check if we need to pan tilt to the new free look location.
		/// </summary>
		/// <param name="velocity">The velocity.</param>
		/// <param name="threshold">The threshold.</param>
		/// <returns>True if we need to pan tilt, otherwise false.</returns>
		private bool NeedPanTilt(Point velocity, double threshold)
		{
			// Compares the new gripper velocity with the last one sent. A command goes out only
			// when the change exceeds threshold times the current speed. With threshold 0.2 and
			// velocity (0.6, 0.8), the speed is 1.0, so the change must exceed 0.2. Small jitter
			// is dropped, and a near-zero velocity almost always passes.
			double current = Math.Sqrt(Math.Pow(velocity.X, 2) + Math.Pow(velocity.Y, 2));
			double last = Math.Sqrt(Math.Pow(velocity.X - m_pointLastFreeLook.X, 2) + Math.Pow(velocity.Y - m_pointLastFreeLook.Y, 2));
			double percent = threshold * current;

			// Strictly greater, so an identical repeat velocity never passes. From a zero speed,
			// any nonzero change passes.
			return last > percent;
		}
		
		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">Dispose.</param>
		protected override void Dispose(bool disposing)
		{
			// The flag makes a second dispose do nothing. The presenter is disposed here, so this
			// control owns it.
			if (disposing && !m_isDisposed)
			{				
				m_isDisposed = true;

				// Unsubscribe.
				SizeChanged -= OnPtzZoomBoxVideoControlOverlaySizeChanged;

				// Cleanup.
				if (Presenter != null)
				{
					UnsubscribePresenter(Presenter);
					Presenter.Dispose();
				}

				m_cursorFeedbackTimer.Tick -= OnCursorFeedbackTimerTick;

				m_wheelActivityTimer.Elapsed -= OnWheelActivityTimerElapsed;
				m_wheelActivityTimer.Dispose();

				// Cleanup my gripper
				m_ptzFreeLookGripper.FreeLookGripperMoved -= OnFreeLookGripperMoved;

				// The slider is a user control but doesn't contain a IDisposable so we have to Dispose it outselves
				m_slAbsoluteZoom.Dispose();

				if (m_parentTile != null)
				{
					((UIElement)m_parentTile).LostFocus -= OnParentTileFocusChanged;
					m_parentTile = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
