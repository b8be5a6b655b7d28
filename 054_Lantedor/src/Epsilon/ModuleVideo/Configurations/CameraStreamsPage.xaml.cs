/*
 * Shows a camera's video streams as one tab per stream and moves a single shared StreamPage editor
 * into whichever tab is selected. When the presenter raises DataRefreshed, the tabs are rebuilt
 * from the presenter's stream list in stream-name order, and the tab of the camera's recording
 * stream is preselected. Edits in the stream page reach the presenter as a page modification. The
 * presenter reads the multicast validity flags from here before saving. Initialize must run before
 * the stream page is used, since it gives the page its workspace and hooks its Modified event.
 */
using System.Collections.Generic; 
using System.Windows; 
using System.Windows.Controls; 
using Lantedor.Directory.Proxy.Helpers; 
using Lantedor.Platform.Windows.Controls.Configurations; 
using Lantedor.Sentinel.Resources; 
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;


namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
	/// <summary>
	/// Page representing the camera's streams
	/// </summary>
	public partial class CameraStreamsPage : ConfigurationSubPageView<CameraStreamsPagePresenter>
	{
		#region Properties
		/// <summary>
		/// Comparer for sorting streams in the same order as in role.
		/// </summary>
		public class StreamNameComparer : IComparer<IBOVideoStream>
		{
			/// <inheritdoc/>
			public int Compare(IBOVideoStream x, IBOVideoStream y)
			{
				// Ordering uses Name alone, so two different streams with the same name compare
				// equal and the sorted dictionary treats them as one key.
				return x.Name.CompareTo(y.Name);
			}
		}

		/// <summary>
		/// Forwarded from the shared stream page so the presenter can refuse a save while the
		/// multicast address or port is invalid.
		/// </summary>
		public bool IsMulticastAdressValid
		{
			get { return m_streamPage.IsMulticastAdressValid; }
		}

		public bool IsMulticastPortValid
		{
			get { return m_streamPage.IsMulticastPortValid; }
		}
		#endregion

		#region Members
		/// <summary>
		/// One editor instance serves every tab, and only the selected tab holds it as content.
		/// </summary>
		private StreamPage m_streamPage = new StreamPage();
		/// <summary>
		/// Maps each stream to its tab. Because the keys are sorted by name, enumerating this map
		/// yields the tabs in name order.
		/// </summary>
		private SortedDictionary<IBOVideoStream, TabItem> m_streamTabItems; 
		#endregion

        /// <summary>
        /// Constructor
        /// </summary>
		public CameraStreamsPage()
		{
			// The comparer is supplied here because a SortedDictionary's ordering is fixed at
			// construction.
			m_streamTabItems = new SortedDictionary<IBOVideoStream, TabItem>(new StreamNameComparer());
			InitializeComponent();
		}
        /// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handler is removed before the page is disposed, so the page keeps no
				// reference back to this view.
				UnsubscribeStreamPage();

				if (m_streamPage != null)
				{
					m_streamPage.Dispose();
					m_streamPage = null;
				}

				if (m_streamTabItems != null)
				{
					m_streamTabItems.Clear();
					m_streamTabItems = null;
				}
			}

			base.Dispose(disposing);
		}
		#region Event handlers
		private void OnDataRefreshed(object sender, System.EventArgs e)
		{
			CreateStreamTabs();
		}

		private void OnStreamPageModified(object sender, System.EventArgs e)
		{
			Presenter.NotifyPageModified();
		}

		private void OnTabControlStreamsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The deselected tab's content is cleared so the shared stream page has no parent when
			// it is attached to the newly selected tab.
			if (e.RemovedItems.Count == 1)
			{
				// Detach content from removed element
				var removedTab = e.RemovedItems[0] as TabItem;
				if (removedTab != null)
				{
					removedTab.Content = null;
				}
			}

			if (e.AddedItems.Count == 1)
			{
				// Attach stream page content to selected tab
				var addedTab = e.AddedItems[0] as TabItem;
				if (m_streamPage != null && addedTab != null)
				{
					// A WPF element can have only one logical parent, so the page is detached from
					// any content control still holding it before it is assigned to the new tab.
					if (m_streamPage.Parent != null)
					{
						var parent = m_streamPage.Parent as ContentControl;
						if (parent != null)
						{
							// Disconnect stream page from old parent
							parent.Content = null;
						}
					}

					// Finds the selected tab's stream by comparing tab references, and sets the
					// page's Stream before showing it. Example: selecting the tab mapped to stream
					// "B" loads B into the editor.
					foreach (var tab in m_streamTabItems)
					{
						if (tab.Value == addedTab)
						{
							m_streamPage.Stream = tab.Key;
							addedTab.Content = m_streamPage;
							break;
						}
					}
				}
			}
		}
		#endregion
		#region Protected methods
		/// <inheritdoc/>
		protected override void Initialize()
		{
			base.Initialize();

			// This must come before subscribing and before any tab is selected, because the page
			// needs the workspace before it can display a stream.
			m_streamPage.Initialize(Workspace);
			SubscribeStreamPage();
		}
		#endregion

		#region Private methods
		private void CreateStreamTabs()
		{
			// Both the tab control and the map are emptied, so a refresh never leaves tabs for
			// streams that were removed.
			m_tabControlStreams.Items.Clear();
			m_streamTabItems.Clear();

			List<System.Guid> streamGuids = Presenter.Streams;
			// Loads all the streams in one batch before the per-guid lookups below.
			PrefetchHelper.PrefetchEntitiesStandard(Proxy, streamGuids, Lantedor.Synergis.Common.Enumerations.ValidFlags.WindowsConfigurationTask);

			foreach (System.Guid streamGuid in streamGuids)
			{
				var stream = Proxy.EntityManager.GetEntity<IBOVideoStream>(streamGuid);

				// Streams that can't be resolved or aren't present get no tab.
				if (stream != null && stream.IsPresent)
				{
					var tab = new TabItem()
					{
						Tag = stream.Name
					};

					// With name-based keys, a stream that shares its name with one already added
					// is skipped instead of making Add throw.
					if (!m_streamTabItems.ContainsKey(stream))
					{
						m_streamTabItems.Add(stream, tab);
					}
				}
			}

			var camera = Presenter.Entity as IBOCamera;

			// Iterates in name order, so tabs are added sorted, and the tab whose stream is the
			// camera's recording stream becomes selected. Example: streams named A, B and C, with
			// B used for recording, give tabs A, B, C with B selected.
			foreach (var spair in m_streamTabItems)
			{
				m_tabControlStreams.Items.Add(spair.Value);

				if (camera != null)
				{
					var videoGuid = System.Guid.Empty;

					if (camera.StreamUsages.TryGetValue(Lantedor.Synergis.Common.Enumerations.StreamUsage.Recording, out videoGuid))
					{
						if (videoGuid == spair.Key.EntityGuid)
						{
							m_tabControlStreams.SelectedItem = spair.Value;
						}
					}
				}
			}

			// When no tab matches the recording stream, or the entity isn't a camera, the first
			// tab by name is selected. That selection attaches the stream page through the
			// selection handler.
			if ((m_tabControlStreams.SelectedItem == null) && (m_tabControlStreams.Items.Count > 0))
			{
				// Make sure we always have a stream selected
				m_tabControlStreams.SelectedIndex = 0;
			}
		}

		/// <inheritdoc/>
		protected override void SubscribePresenter()
		{
			base.SubscribePresenter();

			if (Presenter != null)
			{
				// Every data refresh in the presenter rebuilds the tabs.
				Presenter.DataRefreshed += OnDataRefreshed;
			}
		}

		private void SubscribeStreamPage()
		{
			if (m_streamPage != null)
			{
				m_streamPage.Modified += new System.EventHandler(OnStreamPageModified);
			}
		}

		/// <inheritdoc/>
		protected override void UnsubscribePresenter()
		{
			base.UnsubscribePresenter();

			if (Presenter != null)
			{
				Presenter.DataRefreshed -= OnDataRefreshed;
			}
		}

		private void UnsubscribeStreamPage()
		{
			if (m_streamPage != null)
			{
				// A new delegate over the same method and target compares equal to the one added,
				// so this removes the handler added in SubscribeStreamPage.
				m_streamPage.Modified -= new System.EventHandler(OnStreamPageModified);
			}
		}
		#endregion
	}
}	
