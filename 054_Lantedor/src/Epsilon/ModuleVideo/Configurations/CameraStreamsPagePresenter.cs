/*
 * Drives the camera streams configuration tab: it decides whether the tab is shown, supplies the
 * encoder's stream list, and keeps snapshots used to detect changes. RefreshData first raises
 * DataRefreshed so the view rebuilds its tabs, then records the live stream's motion detection
 * capabilities and the presence of each stream. On save, a change in the live stream's
 * capabilities is confirmed with the user and written into the encoder's motion detection
 * schedules. The view's multicast checks must then pass before the base save runs. Remote entity
 * updates trigger a refresh when the encoder's stream list changes or a known stream's presence
 * flips.
 */
using System; 
using System.Collections.Generic; 
using System.Windows.Media;

// Synergis Platform 
using Lantedor.Directory.Proxy.Helpers; 
using Lantedor.Platform.Windows.Controls.Configurations; 
using Lantedor.Sentinel.Common.BusinessObjects.VideoSurveillance; 
using Lantedor.Sentinel.Common.Config.Enumerations; 
using Lantedor.Sentinel.Common.Enumerations; 
using Lantedor.Sentinel.Common.Interfaces.Video; 
using Lantedor.Sentinel.Resources; 
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy; 
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs; 
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities; 
using Lantedor.Synergis.Common.Interfaces.VideoSurveillance.Entities; 
using Lantedor.Synergis.Routables.Events; 
using Lantedor.Synergis.Windows.Data.Configurations; 
using Lantedor.Windows.Controls;


namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
	/// <summary>
	/// Presenter associated to the Camera Streams Page
	/// </summary>
	[EntityConfigurationSubPage(Lantedor.Synergis.Common.Enumerations.EntityType.Camera)]
	public sealed class CameraStreamsPagePresenter : ConfigurationSubPagePresenter
	{
		#region Properties
		/// <inheritdoc/>
		public override int Priority
		{
			get { return 100; }
		}

		/// <summary>
		/// List of streams available on the camera encoder
		/// </summary>
		public List<Guid> Streams
		{
			// Returns a new empty list when there is no camera or its encoder can't be resolved;
			// otherwise returns the encoder's Streams list.
			get
			{
				var streams = new List<Guid>();
				if (m_boCamera != null)
				{
					var encoder = Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(m_boCamera.VideoEncoderDevice);
					if (encoder != null)
					{
						streams = encoder.Streams;
					}
				}

				return streams;
			}
		}

		/// <inheritdoc/>
		public override System.Windows.Media.ImageSource TabImage
		{
			get { return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.CctvCamera); }
		}

		/// <summary>
		/// Set in OnEntityGuidChanged. It is null when the entity isn't a camera, and RefreshData
		/// then does nothing.
		/// </summary>
		private IBOCamera m_boCamera;

		/// <summary>
		/// The new value holds the live stream's capabilities as read at save time, and the
		/// original is the snapshot taken on refresh. Comparing them decides whether the schedules
		/// must be rewritten.
		/// </summary>
		private MotionDetectionCapabilities m_newMotionDetectionCapabilities;
		private MotionDetectionCapabilities m_originalMotionDetectionCapabilities;

		/// <summary>
		/// Maps the stream guids with their presence
		/// </summary>
		private Dictionary<Guid, bool> m_streamsPresence;

		/// <inheritdoc/>
		protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags
		{
			get
			{
				return Lantedor.Synergis.Common.Enumerations.ValidFlags.None;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Event triggered when data are refreshed.
		/// </summary>
		public event System.EventHandler DataRefreshed;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public CameraStreamsPagePresenter()
		{
			Name = TLanguage.GetString(4600);
			Icon = ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.CctvCamera);

			m_streamsPresence = new Dictionary<Guid, bool>();
		}
		#region Protected methods

		/// <inheritdoc/>
		protected override void OnEntityGuidChanged()
		{
			// build the page content, based on the stream type.
			if (Proxy.IsLoggedOn)
			{
				// Stays false for entities that aren't cameras, which hides the tab.
				bool useStreams = false;

				m_boCamera = Entity as IBOCamera;
				if (m_boCamera != null)
				{
					// Federated, ghost and wearable cameras get no streams tab.
					useStreams = !m_boCamera.IsFederated && !m_boCamera.IsGhostCamera && !m_boCamera.IsWearableCamera && !m_boCamera.IsWearableCamera;
				}

				IsTabVisible = useStreams;
			}

			base.OnEntityGuidChanged();
		}

		/// <summary>
		/// Method that triggers the internal event
		/// </summary>
		private void OnDataRefreshed()
		{
			if (DataRefreshed != null)
			{
				DataRefreshed(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Create configuration page's view.
		/// </summary>
		/// <returns>A new view instance</returns>
		public override IConfigurationSubPageView CreateView()
		{
			return new CameraStreamsPage();
		}

		/// <summary>
		/// Marks the page's state to modified.
		/// </summary>
		public void NotifyPageModified()
		{
			this.FireConfigurationChanged();
		}

		/// <inheritdoc/>
		public override void RefreshData()
		{
			if (m_boCamera != null)
			{
				try
				{
					State = ModelState.Loading;

					// The view rebuilds its tabs before the snapshots are taken. An exception in
					// any of these steps sets the state to LastError instead of Loaded.
					OnDataRefreshed();
					GetMotionDetectionCapabilities();
					RefreshStreamsPresence();

					State = ModelState.Loaded;
				}
				catch
				{
					State = ModelState.LastError;
				}
			}
		}

		/// <inheritdoc/>
		protected override bool SaveState(bool beforeUnloading)
		{
			// Besides comparing, DidMotionDetectionCapabilitiesChange stores the current live
			// capabilities in m_newMotionDetectionCapabilities, which the steps below use.
			if (this.m_boCamera != null && DidMotionDetectionCapabilitiesChange())
			{
				var response = EmoMessageBox.Show(TLanguage.GetString(7830), string.Empty, TLanguage.GetString(305), TLanguage.GetString(303), EmoMessageBoxImage.Question, EmoMessageBoxInput.Button2);

				// Any answer other than Button1 cancels the save before anything is changed on the
				// encoder.
				if (response.Input != EmoMessageBoxInput.Button1)
				{
					return false;
				}

				var encoder = Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(m_boCamera.VideoEncoderDevice);
				if (encoder != null)
				{
					IList<System.Guid> preExistingSchedules = new List<System.Guid>();

					// The schedules other than Always are collected first and removed afterwards,
					// so MotionDetections isn't modified while its keys are being enumerated.
					foreach (var guid in encoder.MotionDetections.Keys)
					{
						if (guid != Lantedor.Synergis.Common.Guids.AlwaysSchedule)
						{
							preExistingSchedules.Add(guid);
						}
					}

					foreach (var guid in preExistingSchedules)
					{
						encoder.RemoveMotionDetectionSchedule(guid);
					}

					// Afterwards the encoder keeps only the Always schedule, with hardware
					// detection on exactly when the live stream reports the Hardware capability.
					var motionDetection = new Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.MotionDetectionXml();
					motionDetection.HardwareDetection = m_newMotionDetectionCapabilities.HasFlag(MotionDetectionCapabilities.Hardware);
					encoder.UpdateMotionDetectionSchedule(Lantedor.Synergis.Common.Guids.AlwaysSchedule, motionDetection);
				}

				// The new value becomes the baseline, so a later save with no further change asks
				// nothing.
				m_originalMotionDetectionCapabilities = m_newMotionDetectionCapabilities;
				m_newMotionDetectionCapabilities = MotionDetectionCapabilities.None; // Not needed anymore, clear it.
			}

			// Validate UDP multicast
			var page = SpecificPage as CameraStreamsPage;
			if (page != null)
			{
				// Check last minute changes to the two text boxes
				if (!page.IsMulticastAdressValid)
				{
					// Must have a valid multicast address
					EmoMessageBox.Show(TLanguage.GetString(7121), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
					return false;
				}
				if (!page.IsMulticastPortValid)
				{
					// Must have a valid multicast port
					EmoMessageBox.Show(TLanguage.GetString(9436), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
					return false;
				}
			}

			// Reached only when both multicast checks pass, or when the view isn't a
			// CameraStreamsPage.
			return base.SaveState(beforeUnloading);
		}

		/// <inheritdoc/>
		protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
		{
			base.OnProxyEntityInvalidated(sender, e);
			// Updates made by this client are ignored, so only remote changes can trigger a
			// refresh.
			if (e.IsLocalUpdate)
			{
				return;
			}

			var streams = Streams;
			// Loads the capabilities of all the encoder's streams before the presence checks
			// below.
			PrefetchHelper.PrefetchEntitiesStandard(Proxy, streams, Lantedor.Synergis.Common.Enumerations.ValidFlags.Capabilities);

			// At most one refresh runs per notification, because the loop stops at the first
			// update that needs one.
			foreach (var update in e.Updates)
			{
				// Example: an update for this camera's encoder whose flags include Streams
				// refreshes at once, since the stream list itself may have changed.
				if (m_boCamera?.VideoEncoderDevice != null && update.EntityGuid == m_boCamera.VideoEncoderDevice && update.ValidFlag.HasFlag(Lantedor.Synergis.Common.Enumerations.ValidFlags.Streams))
				{
					RefreshData();
					break;
				}

				if (update.EntityType == Lantedor.Synergis.Common.Enumerations.EntityType.VideoStream && update.ValidFlag.HasFlag(Lantedor.Synergis.Common.Enumerations.ValidFlags.Capabilities))
				{
					bool wasPresent;
					// Guids not recorded by the last RefreshStreamsPresence are ignored, so
					// streams belonging to other cameras never trigger a refresh.
					if (m_streamsPresence.TryGetValue(update.EntityGuid, out wasPresent))
					{
						var stream = Proxy.EntityManager.GetEntity<IBOVideoStream>(update.EntityGuid);
						if (stream != null && stream.IsPresent != wasPresent)
						{
							// It's one of the streams on this camera and its presence changed
							RefreshData();
							break;
						}
					}
				}
			}
		}

		private bool DidMotionDetectionCapabilitiesChange()
		{
			// If the camera has no live usage, m_newMotionDetectionCapabilities keeps its previous
			// value, and the comparison uses that value.
			var liveGuid = Guid.Empty;
			if (m_boCamera != null && m_boCamera.StreamUsages.TryGetValue(StreamUsage.Live, out liveGuid))
			{
				var stream = Proxy.EntityManager.GetEntity<IBOVideoStream>(liveGuid);
				// A live stream that can't be resolved counts as None.
				m_newMotionDetectionCapabilities = stream?.MotionDetectionCapabilities ?? MotionDetectionCapabilities.None;
			}

			return m_newMotionDetectionCapabilities != m_originalMotionDetectionCapabilities;
		}

		private void GetMotionDetectionCapabilities()
		{
			var liveGuid = Guid.Empty;
			// Takes the baseline snapshot. It is skipped when the camera has no live usage, which
			// leaves the previous baseline in place.
			if (m_boCamera != null && m_boCamera.StreamUsages.TryGetValue(StreamUsage.Live, out liveGuid))
			{
				var stream = Proxy.EntityManager.GetEntity<IBOVideoStream>(liveGuid);
				m_originalMotionDetectionCapabilities = stream?.MotionDetectionCapabilities ?? MotionDetectionCapabilities.None;
			}
		}

		private void RefreshStreamsPresence()
		{
			var streams = Streams;
			PrefetchHelper.PrefetchEntitiesStandard(Proxy, streams, Lantedor.Synergis.Common.Enumerations.ValidFlags.Capabilities);

			// Rebuilt from scratch on each refresh, so removed streams drop out of the map.
			m_streamsPresence.Clear();

			foreach (var guid in streams)
			{
				var stream = Proxy.EntityManager.GetEntity<IBOVideoStream>(guid);
				// Streams that can't be resolved are left out, so updates to them never trigger a
				// refresh.
				if (stream != null)
				{
					m_streamsPresence.Add(guid, stream.IsPresent);
				}
			}
		}
		#endregion
	}
}
