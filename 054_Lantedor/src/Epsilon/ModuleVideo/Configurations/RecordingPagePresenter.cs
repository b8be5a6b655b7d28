using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
	/// <summary>
	/// Presenter of the recording properties
	/// </summary>
	[EntityConfigurationSubPage(EntityType.Camera)]
	public sealed class RecordingPagePresenter : ConfigurationSubPagePresenter
	{
		#region Public / Internal

		/// <summary>
		/// Initializes a new instance of the <see cref="RecordingPagePresenter"/> class.
		/// </summary>
		public RecordingPagePresenter()
		{
			m_configurationItems = new ObservableCollection<ConfigurationItem>();
			Name = TLanguage.GetString(5417);
			m_cameraCopyList = new List<Guid>();
		}

		/// <summary>
		/// A collection of configuration items.
		/// </summary>
		public ObservableCollection<ConfigurationItem> ConfigurationItems
		{
			get
			{
				return m_configurationItems;
			}
		}

		/// <summary>
		/// Dependency property: HasArchivedStream
		/// </summary>
		public static readonly DependencyProperty HasArchivedStreamProperty = DependencyProperty.Register("HasArchivedStream", typeof(bool), typeof(RecordingPagePresenter), new PropertyMetadata(false));

		/// <summary>
		/// Dependency property. IsArchivedStreamConfigCopied.
		/// </summary>
		public static readonly DependencyProperty IsArchivedStreamConfigCopiedProperty = DependencyProperty.Register("IsArchivedStreamConfigCopied", typeof(bool), typeof(RecordingPagePresenter), new PropertyMetadata(false));

		/// <summary>
		/// HasArchivedStream dependency property. Set to true if the camera has archived stream configured.
		/// </summary>
		public bool HasArchivedStream
		{
			get
			{
				return (bool)GetValue(RecordingPagePresenter.HasArchivedStreamProperty);
			}

			set
			{
				SetValue(RecordingPagePresenter.HasArchivedStreamProperty, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether IsArchivedStreamConfigCopied dependency property is set to true.
		/// </summary>
		public bool IsArchivedStreamConfigCopied
		{
			get
			{
				return (bool)GetValue(IsArchivedStreamConfigCopiedProperty);
			}

			set
			{
				SetValue(IsArchivedStreamConfigCopiedProperty, value);
			}
		}

		/// <summary>
		/// Dependency property: SelectedIndex
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(RecordingPagePresenter), new PropertyMetadata(-1));

		/// <summary>
		/// The priority order of the tab page.
		/// </summary>
		public override int Priority => 200;

		/// <summary>
		/// SelectedIndex dependency property
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return (int)GetValue(RecordingPagePresenter.SelectedIndexProperty);
			}

			set
			{
				SetValue(RecordingPagePresenter.SelectedIndexProperty, value);
			}
		}

		/// <summary>
		/// Dependency property: ArchiverConfigurationItem
		/// </summary>
		public static readonly DependencyProperty ArchiverConfigurationItemProperty = DependencyProperty.Register("ArchiverConfigurationItem", typeof(ConfigurationItem), typeof(RecordingPagePresenter), new PropertyMetadata(null));

		#endregion

		#region Protected

		/// <summary>
		/// The icon of the tab
		/// </summary>
		public override System.Windows.Media.ImageSource TabImage
		{
			get { return ImageProvider.GetImageSource(Images.SmallImage.Recording); }
		}

		/// <summary>
		/// The flags of the updates that require the data to be refreshed.
		/// </summary>
		protected override ValidFlags MonitoredValidFlags => ValidFlags.CreateUpdate | ValidFlags.RecordingConfiguration;

		/// <summary>
		/// Occurs when a different entity is going to be displayed.
		/// </summary>
		protected override void OnEntityGuidChanged()
		{
			bool isVisible = false;
			if (Proxy != null && Proxy.IsLoggedOn)
			{
				IBOCamera boCamera = Entity as IBOCamera;
				if (boCamera != null)
				{
					isVisible = true;

					if (boCamera.IsGhostCamera || boCamera.IsWearableCamera)
					{
						isVisible = false;
					}
					else
					{
						// The tab is hidden for ghost and wearable cameras. A federated camera
						// needs an archived stream. It must also have a resolvable master role,
						// and non-federated cameras must have a resolvable unit as well.
						HasArchivedStream = boCamera.ArchivedStreams != null && boCamera.ArchivedStreams.Count > 0;

						if (!boCamera.IsFederated || HasArchivedStream)
						{
							IBOEntity master = Proxy.EntityManager.GetEntity<IBOEntity>(boCamera.Owners.MasterRole);
							IBOEntity unit = Proxy.EntityManager.GetEntity<IBOEntity>(boCamera.Unit);
							// Federated cameras are exempt from the unit check, so a missing unit
							// hides the tab only for local cameras.
							if (master == null || (unit == null && !boCamera.IsFederated))
							{
								isVisible = false;
							}
						}
						else
						{
							isVisible = false;
						}
					}
				}
			}

			IsTabVisible = isVisible;

			base.OnEntityGuidChanged();
		}

		/// <summary>
		/// Callback when the entity configuration changed outside of this presenter.
		/// </summary>
		/// <param name="update">The event update.</param>
		/// <param name="isLocalUpdate">Value indicating whether the notification is a local one.</param>
		/// <param name="isLast">Value indicating whether the notification is the last one.</param>
		protected override void OnOtherEntityInvalidated(EventUpdateData update, bool isLocalUpdate, bool isLast)
		{
			base.OnOtherEntityInvalidated(update, isLocalUpdate, isLast);

			// A change to the encoder refreshes the page. Otherwise a refresh happens only when
			// the updated entity is one of the listed archivers or archived streams, and only for
			// a monitored flag.
			if (m_boVideoEncoder != null && update.EntityGuid == m_boVideoEncoder.EntityGuid && (this.MonitoredValidFlags & update.ValidFlag) != 0)
			{
				this.RefreshData();
				return;
			}

			int count = this.m_configurationItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (update.EntityGuid == this.m_configurationItems[i].EntityGuid && (this.MonitoredValidFlags & update.ValidFlag) != 0)
				{
					this.RefreshData();
					return;
				}
			}
		}

		/// <summary>
		/// Creates the corresponding view for this presenter.
		/// </summary>
		/// <returns>The view for this presenter.</returns>
		public override IConfigurationSubPageView CreateView()
		{
			return new RecordingPage();
		}

		/// <summary>
		/// Refresh the data within the presenter.
		/// </summary>
		public override void RefreshData()
		{
			// Always refresh data even if the tab is not visible because the configuration
			// of the camera can change while the tab is hidden.

			this.State = ModelState.Populating;

			try
			{
				this.m_boCamera = this.Proxy.EntityManager.GetEntity<IBOCamera>(this.EntityGuid);

				if (this.m_boCamera == null)
				{
					return;
				}

				int selectedIndex = SelectedIndex;

				m_configurationItems.Clear();
				// The bound item is cleared before rebuilding. With archived streams it stays null
				// and selection goes through SelectedIndex. Without them it is set to the main
				// archiver item.
				ArchiverConfigurationItem = null;
				m_archiverConfigurationItem = null;

				// Main Archiver
				m_boVideoEncoder = this.Proxy.EntityManager.GetEntity<TBOVideoEncoderDevice>(this.m_boCamera.VideoEncoderDevice);
				var boMasterRole = Proxy.EntityManager.GetEntity<IBORole>(this.m_boCamera.Owners.MasterRole);
				if (m_boVideoEncoder != null && boMasterRole != null)
				{
					ConfigurationItem item = new ConfigurationItem(this, boMasterRole.Name, boMasterRole.EntityGuid, m_boVideoEncoder.UseCustomRecordingSettings);
					item.HasMetadataAttached = this.Camera.MetadataStreams != null && this.Camera.MetadataStreams.Count > 0;
					item.HasMicrophoneAttached = this.Camera.AudioStreamIn != Guid.Empty;
					// Failover is shown only when the master role has more than one agent.
					item.IsFailoverAvailable = boMasterRole.Agents != null && boMasterRole.Agents.Count > 1;
					item.IsAuxiliaryArchiverConfig = false;
					// Only the main archiver item asks for its recording mode to be reset.
					// Auxiliary items do not set this flag.
					item.VideoRecording.IsResetRecordingModeRequired = true;

					IBOServer archiverMachine = Proxy.EntityManager.GetEntity<IBOServer>(boMasterRole.CurrentServer);
					if (archiverMachine != null)
					{
						// Encryption is offered only when the archiver's server version is 5.4 or
						// later: 5.3 gives false, 5.4 gives true and 6.0 gives true. If the server
						// cannot be resolved, the item keeps its default.
						item.IsEncryptionSupported = (archiverMachine.MajorVersion.Major == 5 && archiverMachine.MajorVersion.Minor >= 4) || archiverMachine.MajorVersion.Major > 5;
					}

					m_archiverConfigurationItem = item;

					VideoRecordingXml xmlVideoRecording = GetVideoRecordingXml();
					if (xmlVideoRecording != null)
					{
						ApplyVideoRecording(xmlVideoRecording);
					}
				}

				// Archived Stream
				HasArchivedStream = m_boCamera.ArchivedStreams != null && m_boCamera.ArchivedStreams.Count > 0;
				if (HasArchivedStream)
				{
					if (m_archiverConfigurationItem != null)
					{
						// The main archiver must be at index 0 so that the default selection below
						// picks it. Without an encoder, the list holds only auxiliary items.
						m_configurationItems.Add(m_archiverConfigurationItem); // Make sure main archiver is first item in the list
					}

					foreach (Guid boArchivedStreamGuid in this.m_boCamera.ArchivedStreams)
					{
						TBOArchivedStream boArchivedStream = Proxy.EntityManager.GetEntity<IBOArchivedStream>(boArchivedStreamGuid) as TBOArchivedStream;
						if (boArchivedStream != null)
						{
							IBORole boAuxiliaryArchiver = this.Proxy.EntityManager.GetEntity<IBORole>(boArchivedStream.Owners.MasterRole);
							if (boAuxiliaryArchiver != null)
							{
								ConfigurationItem item = new ConfigurationItem(this, boAuxiliaryArchiver.Name, boArchivedStreamGuid, boArchivedStream.UseCustomRecordingSettings);
								item.HasMetadataAttached = this.Camera.MetadataStreams != null && this.Camera.MetadataStreams.Count > 0;
								item.HasMicrophoneAttached = this.Camera.AudioStreamIn != Guid.Empty;
								// Auxiliary items never offer failover or encryption, whatever
								// their archiver supports.
								item.IsFailoverAvailable = false;
								item.IsAuxiliaryArchiverConfig = true;
								item.IsEncryptionSupported = false;

								ApplyArchivedStreamSettings(boArchivedStream, boAuxiliaryArchiver, item);

								m_configurationItems.Add(item);
							}
						}
					}

					// Select Index
					if (selectedIndex < m_configurationItems.Count)
					{
						// Archived stream was added since tab was selected
						SelectedIndex = selectedIndex;
					}

					// A stale index is kept only if it is still within the rebuilt list. When
					// nothing was selected, -1 becomes 0, which is the first item.
					if (SelectedIndex < 0)
					{
						SelectedIndex = 0;
					}
				}
				else
				{
					// No archived stream. Always select main archiver
					ArchiverConfigurationItem = m_archiverConfigurationItem;
				}

				// For custom settings, encryption state and certificates come from the encoder.
				// Otherwise they come from the master role's XML, and if that XML is empty, the
				// item's encryption values are left untouched.
				if (m_archiverConfigurationItem != null && m_boVideoEncoder != null && boMasterRole != null)
				{
					if (m_archiverConfigurationItem.UseCustomSettings)
					{
						m_archiverConfigurationItem.VideoRecording.IsEncryptionEnabled = m_boVideoEncoder.Encryption.Enabled;
						SetEncryptionCertificates(m_archiverConfigurationItem, m_boVideoEncoder.Encryption.EncryptionCertificates);
					}
					else
					{
						XmlArchiverRole xmlArchiverRole = null;
						if (!string.IsNullOrEmpty(boMasterRole.SpecificXml))
						{
							xmlArchiverRole = XmlArchiverRole.Deserialize(boMasterRole.SpecificXml);
						}

						if (xmlArchiverRole != null)
						{
							m_archiverConfigurationItem.VideoRecording.IsEncryptionEnabled = xmlArchiverRole.Encryption.Enabled;
							SetEncryptionCertificates(m_archiverConfigurationItem, xmlArchiverRole.Encryption.EncryptionCertificates);
						}
					}
				}
			}
			finally
			{
				this.State = ModelState.Ready;
			}
		}

		/// <summary>
		/// Called when an entity was updated.
		/// </summary>
		/// <param name="sender">The container.</param>
		/// <param name="e">The arguments containing the update information.</param>
		protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
		{
			// Local updates are ignored because SaveState already holds the current values.
			if (e.IsLocalUpdate)
			{
				// Let the save state do it
				return;
			}

			foreach (EventUpdateData update in e.Updates)
			{
				// A remote change to any role owning the camera triggers one refresh, regardless
				// of how many matching updates arrive.
				if (m_boCamera != null && m_boCamera.Owners.Roles.Contains(update.EntityGuid))
				{
					// Archiver was updated
					if (update.IsFlagSet(ValidFlags.ConfigurationData) || update.IsFlagSet(ValidFlags.CreateUpdate))
					{
						// Update dependencies in any case.
						this.RefreshData();
						break;
					}
				}
			}

			base.OnProxyEntityInvalidated(sender, e);
		}

		/// <summary>
		/// Reverts changes made to the configuration.
		/// </summary>
		/// <param name="removeFromCache">value indicating whether the presenter must remove the configuration from the proxy cache.</param>
		/// <returns>True if the reset was ok or false if the presenter should be destroyed.</returns>
		protected override bool ResetState(bool removeFromCache)
		{
			// Refreshing the data here will force to get the old values again from the cache
			// without calling the database server.
			RefreshData();
			return base.ResetState(removeFromCache);
		}

		/// <summary>
		/// Saves the state of the connection.
		/// </summary>
		/// <param name="beforeUnloading">Value indicating whether we are currently saving fields before unloading the view.</param>
		/// <returns>
		/// True if the save was ok else return False.
		/// </returns>
		protected override bool SaveState(bool beforeUnloading)
		{
			if (m_boVideoEncoder != null && m_archiverConfigurationItem != null)
			{
				ConfigurationItem item = m_archiverConfigurationItem;

				if (item.VideoRecording != null)
				{
					// Saving encryption with custom settings requires at least one certificate
					// whose expiration, compared in UTC, is still in the future. An empty list or
					// a list of only expired certificates blocks the save. Inherited settings skip
					// this check.
					if (item.VideoRecording.IsEncryptionEnabled && item.UseCustomSettings && !item.VideoRecording.Certificates.Any( x => x.ExpirationTime.ToUniversalTime() > DateTime.UtcNow))
					{
						EmoMessageBox.Show("Make sure to add at least one valid encryption certificate.", string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
						return false;
					}

					List<string> certificateStrings = item.VideoRecording.Certificates.Select(x => x.CertificateString).ToList();

					// Except is a distinct set difference. It yields every certificate string
					// stored on the encoder that is absent from the edited list, each once even if
					// duplicated.
					var certToRevoke = m_boVideoEncoder.EncryptionCertificates.Except(certificateStrings).ToList();

					if (certToRevoke.Any())
					{
						//Ask for revocation
						EmoMessageBoxResult result = EmoMessageBox.Show(TLanguage.GetString(268435849), string.Empty, TLanguage.GetString(303), TLanguage.GetString(18), TLanguage.GetString(305), EmoMessageBoxImage.Question, EmoMessageBoxInput.Custom1);
						// The first custom button sends a revocation action for the removed
						// certificates. Custom1, which is also the default input, aborts the save
						// before anything is written to the encoder. Any other answer saves
						// without revoking.
						if (result.Input == EmoMessageBoxInput.Custom)
						{
							// Create the revoke certification action
							RevokeCertificateAction revokeCertAction = ActionBuilder.Build(ActionType.RevokeCertificate) as RevokeCertificateAction;
							TBOEntity.InitializeManualAction(revokeCertAction, this.Proxy.ApplicationGuid, this.Proxy.CurrentUserGuid);
							revokeCertAction.Certificates = certToRevoke;
							revokeCertAction.Recipient = m_boCamera.EntityGuid;

							// Send the revocation request
							Proxy.EventManager.SendAction(revokeCertAction);
						}
						else if (result.Input == EmoMessageBoxInput.Custom1)
						{
							//Cancel save state
							return false;
						}
					}

					// These assignments come after the prompt, so a cancelled save leaves the
					// encoder's encryption state unchanged.
					m_boVideoEncoder.EncryptionEnabled = item.VideoRecording.IsEncryptionEnabled;
					m_boVideoEncoder.EncryptionCertificates = certificateStrings;
				}

				// The custom flag is always written, but the recording XML is replaced only when
				// custom settings are on. Inherited settings leave the encoder's last custom
				// recording in place.
				m_boVideoEncoder.UseCustomRecordingSettings = item.UseCustomSettings;
				if (item.UseCustomSettings)
				{
					VideoRecordingXml xmlVideoRecording = new VideoRecordingXml();
					item.VideoRecording.ExportTo(xmlVideoRecording);
					// EdgeTransfer is copied from the encoder's current recording, so the new
					// object carries the existing value over rather than taking it from the item.
					xmlVideoRecording.EdgeTransfer = this.m_boVideoEncoder.Recording.EdgeTransfer;
					m_boVideoEncoder.Recording = xmlVideoRecording;
				}
			}

			TBOCamera boCamera = this.m_boCamera as TBOCamera;
			if (boCamera != null)
			{
				HasArchivedStream = boCamera.ArchivedStreams != null && boCamera.ArchivedStreams.Count > 0;
				if (HasArchivedStream)
				{
					// Auxiliary archiver settings are saved only when the camera has archived
					// streams. Afterwards the copy highlight and the pending camera list are
					// reset, so one copy selection is consumed by a single save.
					SaveArchivedStreamConfiguration();

					IsArchivedStreamConfigCopied = false;
					m_cameraCopyList.Clear();
				}
			}

			return base.SaveState(beforeUnloading);
		}

		/// <summary>
		/// Fires copy archived stream configuration.
		/// </summary>
		internal void FireCopyArchivedStreamConfig()
		{
			if (Workspace != null)
			{
				using (EntityBrowserDlg dlg = new EntityBrowserDlg())
				{
					dlg.Initialize(Workspace);
					dlg.AllowSynchronizedEntities = true;

					dlg.EntityTypes.Clear();

					List<Guid> cameraExcluded = new List<Guid>();
					Guid[] cameraEntities = this.Proxy.EntityManager.GetEntityList(EntityType.Camera).ToArray();
					foreach (Guid guid in cameraEntities)
					{
						// Cameras that cannot be resolved stay selectable. Only resolved cameras
						// with no archived stream are excluded.
						TBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(guid, EntityType.Camera, ValidFlags.Status) as TBOCamera;
						if (camera != null)
						{
							if (camera.ArchivedStreams == null || camera.ArchivedStreams.Count == 0)
							{
								cameraExcluded.Add(camera.EntityGuid);
							}
						}
					}

					// Exclude current camera
					cameraExcluded.Add(this.EntityGuid);

					dlg.ExcludedEntities.AddRange(cameraExcluded);

					dlg.EntityTypes.AddRange(Sentinel.Common.Config.Define.GlobalTypes.HierarchichalEntityTypes);
					dlg.SelectableEntityTypes.Clear();
					dlg.SelectableEntityTypes.Add(EntityType.Camera);
					dlg.ActionText = TLanguage.GetString(3810);

					bool? dlgResult = dlg.ShowDialog();

					if (dlgResult.HasValue && dlgResult.Value && dlg.SelectedEntities.Count > 0)
					{
						// Highlight the copy button
						IsArchivedStreamConfigCopied = true;

						foreach (Guid selectedGuid in dlg.SelectedEntities)
						{
							// Selections accumulate across repeated dialogs until the next save
							// clears the list, so the same camera can appear more than once.
							m_cameraCopyList.Add(selectedGuid);
						}

						// Ensure that the copy archived stream config process trigger on the save event
						FireConfigurationChanged();
					}
				}
			}
		}

		/// <summary>
		/// Fires property changed.
		/// </summary>
		internal void FirePropertyChanged()
		{
			// Change notifications are suppressed while RefreshData is populating, so loading
			// values does not mark the page as modified.
			if (State == ModelState.Ready)
			{
				FireConfigurationChanged();
			}
		}

		#endregion

		#region Private

		#region Members

		private readonly List<Guid> m_cameraCopyList;
		private readonly ObservableCollection<ConfigurationItem> m_configurationItems;
		private IBOCamera m_boCamera;
		private TBOVideoEncoderDevice m_boVideoEncoder;
		private const string ArchiverRecordingTag = "VideoRec";
		private ConfigurationItem m_archiverConfigurationItem; //Archiver Recording Settings

		#endregion

		#region Properties

		/// <summary>
		/// This property has only a setter. It pushes the item to the dependency property that the
		/// view binds to.
		/// </summary>
		private ConfigurationItem ArchiverConfigurationItem
		{
			set
			{
				SetValue(ArchiverConfigurationItemProperty, value);
			}
		}

		private IBOCamera Camera
		{
			get
			{
				return m_boCamera;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Apply Video Recording Setting to camera configuration item
		/// </summary>
		/// <param name="boArchivedStream">Archived stream</param>
		/// <param name="auxArchiver">Auxiliary archiver</param>
		/// <param name="item">Camera configuration item</param>
		private void ApplyArchivedStreamSettings(IBOArchivedStream boArchivedStream, IBORole auxArchiver, ConfigurationItem item)
		{
			// With custom settings, values come from the archived stream itself. Otherwise they
			// come from the auxiliary archiver role's XML, and the stream usage is the role's
			// default.
			if (item.UseCustomSettings)
			{
				if (boArchivedStream != null)
				{
					// Settings in archived stream
					VideoRecordingXml settings = new VideoRecordingXml();
					settings.AudioRecording = boArchivedStream.AudioRecording;
					settings.MetadataRecording = boArchivedStream.MetadataRecording;
					settings.AutomaticCleanup = boArchivedStream.AutomaticCleanup;
					settings.RetentionPeriod = boArchivedStream.RetentionPeriod;
					settings.PreEventRecordingTime = boArchivedStream.PreEventRecordingTime;
					settings.PostEventRecordingTime = boArchivedStream.PostEventRecordingTime;
					settings.DefaultManualRecordingTime = boArchivedStream.DefaultManualRecordingTime;

					// Archiving schedules
					List<ScheduledArchivingMode> schedules = new List<ScheduledArchivingMode>();
					foreach (var schedule in boArchivedStream.ArchivingSchedules)
					{
						IBOSchedule boSchedule = Proxy.EntityManager.GetEntity<IBOSchedule>(schedule.Key);
						// Schedules that no longer resolve to an entity are dropped from the list.
						// Saving the item later removes them from the stream as well.
						if (boSchedule != null)
						{
							ScheduledArchivingMode archivingMode = new ScheduledArchivingMode();
							archivingMode.ArchivingMode = schedule.Value;
							archivingMode.ScheduleId = schedule.Key;
							archivingMode.ScheduleName = boSchedule.Name;
							archivingMode.Icon = EntityImage.GetSmallImage(Proxy, schedule.Key);

							schedules.Add(archivingMode);
						}
					}

					item.VideoStream = boArchivedStream.Stream;
					item.VideoRecording.LoadFrom(settings, schedules);
				}
			}
			else
			{
				if (auxArchiver != null)
				{
					// Settings in auxiliary archiver role
					AuxiliaryArchiverRoleConfiguration xml = AuxiliaryArchiverRoleConfiguration.Deserialize(auxArchiver.SpecificXml);

					// Settings in xml
					VideoRecordingXml settings = new VideoRecordingXml();
					settings.AudioRecording = xml.Recording.AudioRecording;
					settings.MetadataRecording = xml.Recording.MetadataRecording;
					settings.AutomaticCleanup = xml.Recording.AutomaticCleanup;
					settings.RetentionPeriod = xml.Recording.RetentionPeriod;
					settings.PreEventRecordingTime = xml.Recording.PreEventRecordingTime;
					settings.PostEventRecordingTime = xml.Recording.PostEventRecordingTime;
					settings.DefaultManualRecordingTime = xml.Recording.DefaultManualRecordingTime;

					List<ScheduledArchivingMode> schedules = new List<ScheduledArchivingMode>();
					foreach (var schedule in xml.Recording.ScheduledArchivingModes)
					{
						IBOSchedule boSchedule = Proxy.EntityManager.GetEntity<IBOSchedule>(schedule.Schedule);
						if (boSchedule != null)
						{
							ScheduledArchivingMode archivingMode = new ScheduledArchivingMode();
							archivingMode.ArchivingMode = schedule.ArchivingMode;
							archivingMode.ScheduleId = schedule.Schedule;
							archivingMode.ScheduleName = boSchedule.Name;
							archivingMode.Icon = EntityImage.GetSmallImage(Proxy, schedule.Schedule);

							schedules.Add(archivingMode);
						}
					}

					item.VideoStream = xml.DefaultStreamUsage;

					item.VideoRecording.LoadFrom(settings, schedules);
				}
			}
		}

		/// <summary>
		/// Apply video recording configuration.
		/// </summary>
		/// <param name="xmlVideoRecording">Video recording xml configuration.</param>
		private void ApplyVideoRecording(VideoRecordingXml xmlVideoRecording)
		{
			List<ScheduledArchivingMode> schedules = new List<ScheduledArchivingMode>();
			foreach (var schedule in xmlVideoRecording.ScheduledArchivingModes)
			{
				IBOSchedule boSchedule = Proxy.EntityManager.GetEntity<IBOSchedule>(schedule.Schedule);
				if (boSchedule != null)
				{
					ScheduledArchivingMode archivingMode = new ScheduledArchivingMode()
					{
						ArchivingMode = schedule.ArchivingMode,
						ScheduleId = schedule.Schedule,
						ScheduleName = boSchedule.Name,
						Icon = EntityImage.GetSmallImage(Proxy, schedule.Schedule),
					};

					schedules.Add(archivingMode);
				}
			}
			if (m_archiverConfigurationItem != null)
			{
				m_archiverConfigurationItem.VideoRecording.LoadFrom(xmlVideoRecording, schedules);
			}
		}

		/// <summary>
		/// Get video recording configuration.
		/// </summary>
		/// <returns>Video recording xml configuration.</returns>
		private VideoRecordingXml GetVideoRecordingXml()
		{
			VideoRecordingXml xmlVideoRecording = null;
			if (m_boVideoEncoder != null && m_archiverConfigurationItem != null)
			{
				// Without custom settings, the recording comes from the archiver role that owns
				// the encoder's physical parent unit. With custom settings, it is the encoder's
				// own Recording.
				if (!m_archiverConfigurationItem.UseCustomSettings)
				{
					// Find the configuration from current archiver
					// We get acq unit anyway because this field is not accessible to user
					Guid archiverUnitGuid = m_boVideoEncoder.PhysicalParent;
					IBOVideoUnit encoderUnit = this.Proxy.EntityManager.GetEntity<IBOVideoUnit>(archiverUnitGuid);
					if (encoderUnit != null)
					{
						IBORole archiverRole = this.Proxy.EntityManager.GetEntity<IBORole>(encoderUnit.NetworkParent);
						if (archiverRole != null)
						{
							string specificXml = archiverRole.SpecificXml;
							if (!string.IsNullOrEmpty(specificXml))
							{
								// Don't want to use XmlArchiverRole.Deserialize() to avoid dependancy (in sdk)
								string recordingString = (XDocument.Parse(specificXml).FirstNode as XElement).Element(XName.Get(RecordingPagePresenter.ArchiverRecordingTag)).ToString(SaveOptions.DisableFormatting);
								XmlSerializer mySerializer = new XmlSerializer(typeof(VideoRecordingXml), new XmlRootAttribute(RecordingPagePresenter.ArchiverRecordingTag));
								// Any deserialization failure leaves the result null. RefreshData
								// then skips ApplyVideoRecording, and the item keeps whatever
								// LoadFrom values it already had.
								try
								{
									using (StringReader sr = new StringReader(recordingString))
									{
										xmlVideoRecording = mySerializer.Deserialize(sr) as VideoRecordingXml;
									}
								}
								catch
								{
								}
							}
						}
					}
				}
				else
				{
					xmlVideoRecording = m_boVideoEncoder.Recording;
				}
			}

			return xmlVideoRecording;
		}

		/// <summary>
		/// Saves the archived stream configuration.
		/// </summary>
		private void SaveArchivedStreamConfiguration()
		{
			if (Proxy == null || m_boCamera == null)
			{
				return;
			}

			foreach (ConfigurationItem item in m_configurationItems)
			{
				if (item.IsAuxiliaryArchiverConfig)
				{
					// Only auxiliary items are written. The main archiver item is saved through
					// the encoder in SaveState.
					TBOArchivedStream boItemArchivedStream = Proxy.EntityManager.GetEntity<IBOArchivedStream>(item.EntityGuid, EntityType.ArchivedStream, ValidFlags.ArchivedStreamConfiguration) as TBOArchivedStream;

					if (boItemArchivedStream != null && boItemArchivedStream.ArchivedStreamConfiguration != null)
					{
						// The item's settings also go to the stream that the same auxiliary archiver records
						// of each camera picked for the copy.
						List<TBOArchivedStream> boArchivedStreams = new List<TBOArchivedStream> { boItemArchivedStream };
						foreach (Guid copyCameraGuid in m_cameraCopyList)
						{
							IBOCamera boCopyCamera = Proxy.EntityManager.GetEntity<IBOCamera>(copyCameraGuid);
							if (boCopyCamera != null && boCopyCamera.ArchivedStreams != null)
							{
								foreach (Guid copyArchivedStreamGuid in boCopyCamera.ArchivedStreams)
								{
									TBOArchivedStream boCopyArchivedStream = Proxy.EntityManager.GetEntity<IBOArchivedStream>(copyArchivedStreamGuid, EntityType.ArchivedStream, ValidFlags.ArchivedStreamConfiguration) as TBOArchivedStream;
									if (boCopyArchivedStream != null && boCopyArchivedStream.ArchivedStreamConfiguration != null && boCopyArchivedStream.Owners.MasterRole == boItemArchivedStream.Owners.MasterRole)
									{
										boArchivedStreams.Add(boCopyArchivedStream);
									}
								}
							}
						}

						foreach (TBOArchivedStream boArchivedStream in boArchivedStreams)
						{
							boArchivedStream.UseCustomRecordingSettings = item.UseCustomSettings;
							boArchivedStream.AudioRecording = item.VideoRecording.RecordAudio;
							boArchivedStream.MetadataRecording = item.VideoRecording.RecordMetadata;
							boArchivedStream.AutomaticCleanup = item.VideoRecording.AutomaticCleanup;
							boArchivedStream.RetentionPeriod = item.VideoRecording.RetentionPeriod;
							boArchivedStream.PreEventRecordingTime = item.VideoRecording.PreEventRecordingTime;
							boArchivedStream.PostEventRecordingTime = item.VideoRecording.PostEventRecordingTime;
							boArchivedStream.DefaultManualRecordingTime = item.VideoRecording.DefaultManualRecordingTime;

							// Schedules missing from the edited list are removed first. The update
							// loop then adds or updates every remaining schedule with its mode.
							foreach (Guid schedule in boArchivedStream.ArchivingSchedules.Keys)
							{
								if (item.VideoRecording.ScheduledArchivingModes.Any(x => x.ScheduleId == schedule) == false)
								{
									// Remove archiving schedule
									boArchivedStream.RemoveArchivingSchedule(schedule);
								}
							}

							// Update current archiving schedule
							foreach (ScheduledArchivingMode archivingSchedule in item.VideoRecording.ScheduledArchivingModes)
							{
								boArchivedStream.UpdateArchivingSchedule(archivingSchedule.ScheduleId, archivingSchedule.ArchivingMode);
							}

							boArchivedStream.Stream = item.VideoStream;
						}
					}
				}
			}
		}

		/// <summary>
		/// Configures encryption certificates for the specified configuration item.
		/// </summary>
		/// <param name="item">Configuration item.</param>
		/// <param name="certificateStrings">Encryption certificates.</param>
		private void SetEncryptionCertificates(ConfigurationItem item, IEnumerable<string> certificateStrings)
		{
			// A missing workspace, list or item leaves the item's certificates unchanged without
			// reporting anything.
			if (certificateStrings == null || Workspace == null || item == null || item.VideoRecording == null)
			{
				return;
			}

			try
			{
				item.VideoRecording.SetCertificates(certificateStrings);
			}
			catch (Exception ex)
			{
				// Certificate strings that fail to load are only logged, so the refresh still
				// completes.
				Logger.TraceError(ex.Message);
			}

		}
		#endregion

		#endregion
	}
}
