namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Threading;
	using Lantedor.Sentinel.Common.DataSet.EntityQuery;
	using Lantedor.Sentinel.Resources;
	using Lantedor.Synergis.Common.Enumerations;
	using Lantedor.Synergis.Common.Exceptions;
	using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
	using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
	using Lantedor.Synergis.Common.Utilities;
	using Lantedor.Epsilon.Common.Interfaces.Workspace;
	using Lantedor.Platform.Windows.Controls;
	using Lantedor.VideoSurveillance.BusinessObjects;
	using Lantedor.VideoSurveillance.Common.Enumerations;
	using Lantedor.VideoSurveillance.Interfaces.Services;
	using Lantedor.Windows.Controls;

	/// <summary>
	///     Dialog for archive transfer group details.
	/// </summary>
	public partial class TransferGroupDetailsDlg : WorkspaceWindow
	{
		#region Dependency Properties

		/// <summary>
		/// Defaults to RecordingTransfer until the group's type is known.
		/// </summary>
		public static readonly DependencyProperty TransferTypeProperty =
			DependencyProperty.Register("TransferType", typeof (TransferGroupType), typeof (TransferGroupDetailsDlg),
				new PropertyMetadata(TransferGroupType.RecordingTransfer));

		public static readonly DependencyProperty AreOwnersOfflineProperty = DependencyProperty.Register("AreOwnersOffline", typeof(bool), typeof(TransferGroupDetailsDlg), new PropertyMetadata(false));

		public static readonly DependencyProperty IsWaitingForResultsProperty =
			DependencyProperty.Register("IsWaitingForResults", typeof (bool), typeof (TransferGroupDetailsDlg),
				new PropertyMetadata(false));

		public static readonly DependencyProperty IsFileNameColumnVisibleProperty =
			DependencyProperty.Register("IsFileNameColumnVisible", typeof (bool), typeof (TransferGroupDetailsDlg));

		#endregion

		#region Member Fields

		private readonly ObservableCollection<TransferDetailsItem> m_transferDetailsItems =
			new ObservableCollection<TransferDetailsItem>();

		/// <summary>
		/// Maps a destination id to the items that use it, so a destination's rename updates all of
		/// them.
		/// </summary>
		private readonly Dictionary<Guid, List<TransferDetailsItem>> m_transferDetailsItemsDestinations =
			new Dictionary<Guid, List<TransferDetailsItem>>();

		private IArchiveTransferService m_archiveTransferService;

		private SortDescription m_currentSorting;
		private DispatcherTimer m_sortTimer;

		private IBOTransferGroup m_transferGroup;
		private Guid m_transferGroupId;
		private TransferGroupItem m_transferGroupItem;

		#endregion

		#region Construction

		/// <summary>
		///     Constructor
		/// </summary>
		public TransferGroupDetailsDlg()
		{
			InitializeComponent();

			// This overload starts the timer at once, so it ticks once two seconds after
			// construction. Each tick stops it, and UpdateTransferDetailsItems starts it again, so
			// a burst of updates leads to one refresh.
			m_sortTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, OnSortTimerTicked,
				Dispatcher);

			// The file name column stays hidden until a group state shows an archive backup.
			IsFileNameColumnVisible = false;
		}

		// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing the handlers keeps the service's events from reaching this dialog after
				// disposal.
				UnsubsribeArchiveTransferService();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		///     Initializes the dialog with workspace.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="transferGroupId">The transfer group.</param>
		public void Initialize(IWorkspace workspace, Guid transferGroupId)
		{
			Initialize(workspace);

			// The dialog waits until the first details event clears this flag.
			IsWaitingForResults = true;
			m_transferGroupId = transferGroupId;

			if (Proxy != null)
			{
				m_transferGroup = Proxy.EntityManager.GetEntity<IBOTransferGroup>(transferGroupId);

				if (m_transferGroup != null)
				{
					m_transferGroupItem = new TransferGroupItem(m_transferGroup, Proxy);
					TransferType = m_transferGroupItem.Type;
				}
			}

			m_archiveTransferService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IArchiveTransferService>();

			// Without the service the dialog closes without subscribing or initializing the
			// converters.
			if (m_archiveTransferService == null)
			{
				Close();
				return;
			}

			SubscribeArchiveTransferService();

			// Setup the resources of the converters
			InitializeConverters();
		}

		#endregion

		#region Event Delegates

		/// <summary>
		///     Called when [button close clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void OnButtonCloseClicked(object sender, RoutedEventArgs e)
		{
			Close();
		}

		#region Commands delegates

		/// <summary>
		///     Called when [command start transfer can execute].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="CanExecuteRoutedEventArgs" /> instance containing the event data.</param>
		private void OnCommandStartTransferCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// CanExecute stays false until the group id and group item are both known.
			if (m_transferGroupId != Guid.Empty && m_transferGroupItem != null)
			{
				e.CanExecute = !m_transferGroupItem.TransferStatus.IsActive &&
							   m_transferGroupItem.IsEditableTransfer &&
							   m_transferDetailsItems.Count > 0;
			}
		}

		/// <summary>
		///     Called when [command start transfer executed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
		private void OnCommandStartTransferExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (m_archiveTransferService != null)
			{
				m_archiveTransferService.StartTransfer(m_transferGroupId);
			}
		}

		/// <summary>
		///     Called when [command stop transfer can execute].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="CanExecuteRoutedEventArgs" /> instance containing the event data.</param>
		private void OnCommandStopTransferCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (m_transferGroupId != Guid.Empty && m_transferGroupItem != null)
			{
				// Stop needs at least one item. Consolidation groups also need
				// ViewArchiveConsolidationTransfer to be set.
				e.CanExecute = (m_transferGroupItem.TransferStatus.Status == TransferStateStatus.InProgress &&
								m_transferGroupItem.LastTransferStatus != TransferStateStatus.Stopping &&
								m_transferGroupItem.LastTransferStatus != TransferStateStatus.Stopped) &&
							   (m_transferDetailsItems.Count > 0 &&
								(m_transferGroupItem.Type != TransferGroupType.ArchiveConsolidation ||
								 ArchiveTransferConfiguration.Default.ViewArchiveConsolidationTransfer));
			}
		}

		/// <summary>
		///     Called when [command stop transfer executed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
		private void OnCommandStopTransferExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (m_archiveTransferService != null && m_transferGroupItem != null)
			{
				// A restore is stopped per archive source. The set gives each source once, however
				// many items share it.
				if (m_transferGroupItem.Type == TransferGroupType.ArchiveRestore)
				{
					var transferedSourceIds = new HashSet<Guid>();

					foreach (var transferItemDetails in m_transferDetailsItems)
					{
						transferedSourceIds.Add(transferItemDetails.ArchiveSourceId);
					}

					m_archiveTransferService.StopRestore(m_transferGroupId, transferedSourceIds);
					return;
				}

				m_archiveTransferService.StopTransfer(m_transferGroupId);
			}
		}


		#endregion

		/// <summary>
		///     Occurs when [list sorting change].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="SortingEventArgs" /> instance containing the event data.</param>
		private void OnListSortingChanged(object sender, SortingEventArgs e)
		{
			// The timer tick reads this sort to decide whether to refresh the view.
			m_currentSorting = new SortDescription(e.SortBy, e.Direction);
		}

		/// <summary>
		///     Called when a proxy entity is invalidated.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs" /> instance containing the event data.</param>
		private void OnProxyEntityInvalidated(object sender,
			Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
		{
			// Local and rollback updates are skipped, and only changes to the localized name
			// matter here.
			if (e.IsLocalUpdate || e.IsRollbackUpdate || Proxy == null)
			{
				return;
			}

			foreach (var updateData in e.Updates)
			{
				if (!updateData.ValidFlag.HasAtLeastOneFlag(ValidFlags.LocalizedName))
				{
					continue;
				}

				var entity = Proxy.EntityManager.GetEntity<IBOEntity>(updateData.EntityGuid);

				if (entity == null)
				{
					continue;
				}

				// Check if the entity is a destination of any of the transfer details items
				if (m_transferDetailsItemsDestinations.ContainsKey(entity.EntityGuid))
				{
					UpdateTransferDetailsItemDestination(entity.EntityGuid);
					continue;
				}

				foreach (var transferDetailsItem in m_transferDetailsItems)
				{
					// Check if entity is a source of any transfer item
					if (transferDetailsItem.SourceId == entity.EntityGuid)
					{
						transferDetailsItem.SourceName = entity.Name;
					}
				}
			}
		}

		/// <summary>
		///     Handler for sort timer ticked event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnSortTimerTicked(object sender, EventArgs e)
		{
			// Stopping here makes the timer fire once per start. Updates that arrive while it runs
			// share one refresh.
			m_sortTimer.Stop();

			// The view is re-sorted only when the list is sorted by status, because state updates
			// change that column in place. The default SortDescription has no property name, so
			// nothing refreshes until the user sorts.
			if (m_currentSorting.PropertyName == TransferGroupItem.TransferStatusProperty.Name)
			{
				try
				{
					// A failure from the refresh is ignored. The next batch of updates restarts
					// the timer and retries.
					var view = CollectionViewSource.GetDefaultView(m_lvTransferDetailsItems.ItemsSource);
					if (view != null)
					{
						view.Refresh();
					}
				}
				catch (Exception)
				{
					//Skip.
				}
			}
		}

		/// <summary>
		///     Called when [transfer details state changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnTransferDetailsStateChanged(object sender, TransferStateEventArgs e)
		{
			Action notify = () =>
			{
				// The first details result ends the waiting state, even if it holds no items.
				IsWaitingForResults = false;
				UpdateTransferDetailsItems(e.TransferItemStates);
			};

			// The ObservableCollection and the dependency properties are bound to the UI. The work
			// is therefore queued on the dispatcher, not run on the thread that raised the event.
			Dispatcher.BeginInvoke(notify, DispatcherPriority.Normal);
		}

		/// <summary>
		///     Called when [transfer group state changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnTransferGroupStateChanged(object sender, TransferStateEventArgs e)
		{
			Action notify = () =>
			{
				UpdateTransferGroupState(e.TransferGroupStates, e.RemoveAttachedStates);
			};

			Dispatcher.BeginInvoke(notify, DispatcherPriority.Normal);
		}

		#endregion

		#region Properties

		/// <summary>
		///     True if the owners of the items to transfer are offline; False otherwise.
		/// </summary>
		public bool AreOwnersOffline
		{
			get => (bool)GetValue(AreOwnersOfflineProperty);
			set => SetValue(AreOwnersOfflineProperty, value);
		}

		/// <summary>
		///     True if the window is waiting for results from the server.
		/// </summary>
		public bool IsWaitingForResults
		{
			get => (bool)GetValue(IsWaitingForResultsProperty);
			set => SetValue(IsWaitingForResultsProperty, value);
		}

		/// <summary>
		///     Gets or sets if the file name column is visible.
		/// </summary>
		public bool IsFileNameColumnVisible
		{
			get => (bool)GetValue(IsFileNameColumnVisibleProperty);
			set => SetValue(IsFileNameColumnVisibleProperty, value);
		}

		/// <summary>
		///     Gets the type of the transfer group.
		/// </summary>
		/// <value>
		///     The type of the transfer group.
		/// </value>
		public TransferGroupType TransferType
		{
			get => (TransferGroupType)GetValue(TransferTypeProperty);
			set => SetValue(TransferTypeProperty, value);
		}

		/// <summary>
		///     Gets the list of transfer details items.
		/// </summary>
		/// <value>
		///     The list of transfer details items.
		/// </value>
		public ReadOnlyObservableCollection<TransferDetailsItem> TransferDetailsItems
		{
			// Each read returns a new read-only wrapper over the same collection, so changes to
			// m_transferDetailsItems still reach the list.
			get { return new ReadOnlyObservableCollection<TransferDetailsItem>(m_transferDetailsItems); }
		}

		#endregion

		#region Methods

		/// <inheritdoc />
		protected override void SubscribeProxy()
		{
			base.SubscribeProxy();

			if (Proxy != null)
			{
				// The handler is added after the base subscription and removed before the base
				// unsubscription, so the two steps mirror each other.
				Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
			}
		}

		/// <inheritdoc />
		protected override void UnsubscribeProxy()
		{
			if (Proxy != null)
			{
				Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
			}

			base.UnsubscribeProxy();
		}

		/// <summary>
		///     Gets the item destination identifier.
		/// </summary>
		/// <param name="sourceId">The source identifier.</param>
		/// <param name="archiveSourceGuid">The archive source unique identifier.</param>
		/// <returns>
		///     The destination role ID.
		/// </returns>
		private Guid GetItemDestinationId(Guid sourceId, Guid archiveSourceGuid)
		{
			// The result is Guid.Empty when there is no proxy or the destination cannot be
			// resolved. Callers skip Guid.Empty when querying.
			if (Proxy != null)
			{
				// A group with no proxy entity only has state data. The destination is the role of
				// the source agent, or the archive source id itself when that agent is unknown.
				if (m_transferGroup == null)
				{
					var sourceAgent = Proxy.EntityManager.GetEntity<IBOAgent>(archiveSourceGuid);
					if (sourceAgent != null)
					{
						return sourceAgent.RoleId;
					}
					return archiveSourceGuid;
				}

				switch (m_transferGroup.TransferGroupType)
				{
					case TransferGroupType.RecordingTransfer:
					case TransferGroupType.ArchiveConsolidation:
						var entity = Proxy.EntityManager.GetEntity<IBOEntity>(sourceId);
						if (entity != null)
						{
							return entity.Owners.MasterRole;
						}

						break;
					case TransferGroupType.ArchiveTransfer:
						var archiveAgent = Proxy.EntityManager.GetEntity<IBOAgent>(archiveSourceGuid);
						if (archiveAgent != null)
						{
							return archiveAgent.RoleId;
						}

						break;
					case TransferGroupType.StreamTransfer:
						TransferGroupXml config;
						try
						{
							// A config that fails to parse gives Guid.Empty instead of an
							// exception.
							config = TransferGroupXml.Deserialize(m_transferGroup.Config);
						}
						catch
						{
							break;
						}
						if (config != null)
						{
							return config.Destination;
						}

						break;
				}
			}

			return Guid.Empty;
		}

		/// <summary>
		///     Sets the workspace for the date time string and entity image converters.
		/// </summary>
		private void InitializeConverters()
		{
			var transferEntityDateTimeToStringConverter =
				Resources["TransferEntityDateTimeToStringConverter"] as Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters.TransferEntityDateTimeToStringConverter;

			transferEntityDateTimeToStringConverter?.Initialize(Workspace);

			var entityGuidToImageConverter =
				Resources["EntityGuidToImageConverter"] as Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters.EntityGuidToImageConverter;

			entityGuidToImageConverter?.Initialize(Workspace);
		}

		/// <summary>
		///     Subscribes to archive transfer service events.
		/// </summary>
		private void SubscribeArchiveTransferService()
		{
			if (m_archiveTransferService != null)
			{
				m_archiveTransferService.TransferGroupsStateChanged += OnTransferGroupStateChanged;
				m_archiveTransferService.TransferDetailsStateChanged += OnTransferDetailsStateChanged;
			}
		}

		/// <summary>
		///     Gets the specified transfer details item if exists.
		/// </summary>
		/// <param name="transferItemState">State of the transfer item.</param>
		/// <param name="transferDetailsItem">The transfer details item.</param>
		/// <returns>True if a transfer details item has been found; False otherwise</returns>
		private bool TryGetTransferDetailsItem(TransferItemState transferItemState,
			out TransferDetailsItem transferDetailsItem)
		{
			foreach (var item in m_transferDetailsItems)
			{
				// The first matching item wins. The scan is linear, so each batch costs items
				// times states.
				if (item.IsSameTransferItem(transferItemState))
				{
					transferDetailsItem = item;
					return true;
				}
			}

			transferDetailsItem = null;
			return false;
		}

		/// <summary>
		///     Unsubscribes to archive transfer service events
		/// </summary>
		private void UnsubsribeArchiveTransferService()
		{
			if (m_archiveTransferService != null)
			{
				m_archiveTransferService.TransferGroupsStateChanged -= OnTransferGroupStateChanged;
				m_archiveTransferService.TransferDetailsStateChanged -= OnTransferDetailsStateChanged;
			}
		}

		private void UpdateTransferDetailsItemDestination(Guid destinationGuid)
		{
			List<TransferDetailsItem> transferDetailsItems;
			if (m_transferDetailsItemsDestinations.TryGetValue(destinationGuid, out transferDetailsItems))
			{
				foreach (var item in transferDetailsItems)
				{
					item.UpdateDestination(destinationGuid);
				}
			}
		}

		/// <summary>
		///     Updates the transfer details items.
		/// </summary>
		/// <param name="transferItemStates">The transfer item states.</param>
		private void UpdateTransferDetailsItems(IList<TransferItemState> transferItemStates)
		{
			if (Proxy != null)
			{
				// The ids are collected first and queried in one batch before the items are built.
				// Each state's destination is resolved twice, once for the query and once for the
				// item.
				var camerasGuidToRequest = new HashSet<Guid>();

				var archivesIdToRequest = new HashSet<Guid>();

				foreach (var transferItemState in transferItemStates)
				{
					camerasGuidToRequest.Add(transferItemState.CameraId);

					var destinationId = GetItemDestinationId(transferItemState.CameraId,
						transferItemState.ArchiveSourceId);

					if (destinationId != Guid.Empty)
					{
						archivesIdToRequest.Add(destinationId);
					}
				}

				var entityQuery = new EntityGuidQuery();
				foreach (var cameraGuid in camerasGuidToRequest)
				{
					// Need LocalizedName, Description, Location and Shape.
					entityQuery.AddQuery(cameraGuid,
						EntityType.Camera,
						ValidFlags.Description |
						ValidFlags.LocalizedName |
						ValidFlags.Others |
						ValidFlags.Location);
				}

				foreach (var archiveGuid in archivesIdToRequest)
				{
					entityQuery.AddQuery(archiveGuid, EntityType.Archiver, ValidFlags.LocalizedName | ValidFlags.Others);
				}

				// An empty state list sends no query.
				if (entityQuery.QueryData.Count > 0)
				{
					Proxy.EntityManager.EntityQuery(entityQuery);
				}

				// Add the transfer items
				foreach (var transferItemState in transferItemStates)
				{
					var archiveDestinationId = GetItemDestinationId(transferItemState.CameraId,
						transferItemState.ArchiveSourceId);

					TransferDetailsItem transferItem;
					if (TryGetTransferDetailsItem(transferItemState, out transferItem))
					{
						transferItem.Update(transferItemState, archiveDestinationId);
					}
					else
					{
						transferItem = new TransferDetailsItem(transferItemState, archiveDestinationId, Proxy);
						m_transferDetailsItems.Add(transferItem);

						// Add the destination to the map
						if (m_transferDetailsItemsDestinations.ContainsKey(archiveDestinationId))
						{
							m_transferDetailsItemsDestinations[archiveDestinationId].Add(transferItem);
						}
						else
						{
							m_transferDetailsItemsDestinations.Add(
								archiveDestinationId, new List<TransferDetailsItem> { transferItem });
						}
					}
				}

				// The timer is started only when idle, so the two-second wait is not pushed back
				// by each new update.
				if (!m_sortTimer.IsEnabled)
				{
					m_sortTimer.Start();
				}
			}
		}

		/// <summary>
		///     Updates the transfer state of the group.
		/// </summary>
		/// <param name="states">The transfer groups states.</param>
		/// <param name="removeAttachedState">If true, remove any state linked to the group.</param>
		private void UpdateTransferGroupState(IEnumerable<TransferGroupState> states, bool removeAttachedState = false)
		{
			foreach (var state in states)
			{
				// Only this dialog's group is handled, and the loop stops at the first match.
				if (state.TransferGroupId == m_transferGroupId)
				{
					// Without a proxy entity, the item is built from the first state received and
					// marked temporary and visible. A removal state never creates it.
					if (m_transferGroupItem == null)
					{
						if (!removeAttachedState)
						{
							m_transferGroupItem = new TransferGroupItem(state, Proxy) { IsTemporaryTransfer = true, IsVisibleTransfer = true };
							TransferType = m_transferGroupItem.Type;
							// Only archive backups show file names, and they start sorted by file
							// name ascending.
							IsFileNameColumnVisible = m_transferGroupItem.Type == TransferGroupType.ArchiveBackup; //Display the file names.

							if (IsFileNameColumnVisible)
							{
								m_lvTransferDetailsItems.Sort("FileName", ListSortDirection.Ascending);
							}

						}
					}
					else
					{
						m_transferGroupItem.UpdateState(state, removeAttachedState);
					}

					// After a removal the title is left unchanged.
					if (removeAttachedState)
					{
						break;
					}

					// Without a group entity there is no group name, so the title uses the
					// localized type name. The type name is empty when the type has no attribute.
					if (m_transferGroup == null)
					{
						var transferGroupTypeName = string.Empty;
						var attribute = m_transferGroupItem.Type.GetEnumerationAttribute();
						if (attribute != null)
						{
							transferGroupTypeName = TLanguage.GetString(attribute.ResourceId);
						}

						Title = string.Format(TLanguage.GetString(268435662), transferGroupTypeName);
					}
					else
					{
						Title = string.Format(TLanguage.GetString(268435662), m_transferGroupItem.Name);
					}


					break;
				}
			}
		}

		#endregion
	}
}
