namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Lantedor.Platform.Interfaces.Services.UnitEnrollment;
	using Lantedor.Platform.Windows.Controls;
	using Lantedor.Platform.Windows.Controls.Configurations;
	using Lantedor.Platform.Windows.Controls.Diagnostics;
	using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
	using Lantedor.Synergis.Common.Interfaces.Services;
	using Lantedor.Workspace;
    using Lantedor.Platform.Interfaces.Services;

    /// <summary>
    /// Interaction logic for CamerasSimplePage.xaml.
    /// </summary>
    public partial class CamerasSimplePage : ConfigurationSubPageView
	{
		/// <summary>
		/// Dependency property may be set when this page is used embedded in another form.
		/// </summary>
		public static readonly DependencyProperty CanAddProperty = DependencyProperty.Register("CanAdd", typeof(bool), typeof(CamerasSimplePage), new PropertyMetadata(false));
		/// <summary>
		/// Dependency property may be set when this page is used embedded in another form.
		/// </summary>
		public static readonly DependencyProperty IsMultiSelectionProperty = DependencyProperty.Register("IsMultiSelection", typeof(bool), typeof(CamerasSimplePage), new PropertyMetadata(false));
		/// <summary>
		/// Dependency property may be set when this page is used embedded in another form.
		/// </summary>
		public static readonly DependencyProperty IsReadyProperty = DependencyProperty.Register("IsReady", typeof(bool), typeof(CamerasSimplePage), new PropertyMetadata(false));
		/// <summary>
		/// Dependency property may be set when this page is used embedded in another form.
		/// </summary>
		public static readonly DependencyProperty SelectedUnitProperty = DependencyProperty.Register("SelectedUnit", typeof(DiscoveredUnitItem), typeof(CamerasSimplePage), new PropertyMetadata(null));

		CamerasSimplePagePresenter m_presenter;

		/// <summary>
		/// Gets or sets a value indicating whether this instance can add a unit.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance can add a unit; otherwise, <c>false</c>.
		/// </value>
		public bool CanAdd
		{
			get
			{
				return (bool)GetValue(CanAddProperty);
			}
			set
			{
				SetValue(CanAddProperty, value);
			}
		}
        
		/// <summary>
		/// Gets or sets a value indicating whether more than one unit is selected.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if more than one unit is selected; otherwise, <c>false</c>.
		/// </value>
		public bool IsMultiSelection
		{
			get
			{
				return (bool)GetValue(IsMultiSelectionProperty);
			}
			set
			{
				SetValue(IsMultiSelectionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is ready.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is ready; otherwise, <c>false</c>.
		/// </value>
		public bool IsReady
		{
			get
			{
				return (bool)GetValue(IsReadyProperty);
			}
			set
			{
				SetValue(IsReadyProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the selected unit.
		/// </summary>
		/// <value>The selected unit.</value>
		public DiscoveredUnitItem SelectedUnit
		{
			get
			{
				return (DiscoveredUnitItem)GetValue(SelectedUnitProperty);
			}
			set
			{
				SetValue(SelectedUnitProperty, value);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CamerasSimplePage"/> class.
		/// </summary>
		public CamerasSimplePage()
		{
			this.InitializeComponent();
			// The context menu is not in the page's visual tree, so it would not inherit the
			// page's DataContext; pointing it at the page lets its CanAdd and IsReady bindings
			// resolve.
			m_contextMenu.DataContext = this;
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// Later handlers call m_presenter without a null check, so they rely on Initialize
			// having run first.
			m_presenter = (CamerasSimplePagePresenter)Presenter;
		}

		/// <summary>
		/// Only enrolled VideoUnitItem rows contribute; discovered rows are skipped. An empty or
		/// all-discovered selection yields an empty list, which every caller treats as "do
		/// nothing".
		/// </summary>
		private List<Guid> ExtractSelectedUnits()
		{
			List<Guid> listOfUnits = new List<Guid>();

			foreach (object item in m_lvUnits.SelectedItems)
			{
				var videoUnit = item as VideoUnitItem;
				if (videoUnit != null)
				{
					listOfUnits.Add(videoUnit.Guid);
				}
			}

			return listOfUnits;
		}

		private void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            bool addButtonsIsEnabled = false;
            bool othersButtonsIsEnabled = false;
			// IsMultiSelection is true only for two or more selected rows.
			IsMultiSelection = m_lvUnits.SelectedItems.Count > 1;
			if (m_lvUnits.SelectedItems.Count > 0)
			{
				// Both flags are reassigned on every pass, so after the loop they reflect the last
				// item in SelectedItems order. For example, a selection of one VideoUnitItem
				// followed by one DiscoveredUnitItem ends with IsReady false.
				foreach (object item in m_lvUnits.SelectedItems)
				{
					var discoveredUnit = item as DiscoveredUnitItem;
					if (discoveredUnit != null)
					{
						// Add is offered only for discovered units whose status is Manual.
						addButtonsIsEnabled = discoveredUnit.DiscoveryStatus == DiscoveredUnitItemStatus.Manual;
					}

                    othersButtonsIsEnabled = item is VideoUnitItem;
				}
			}

            CanAdd = addButtonsIsEnabled;
			IsReady = othersButtonsIsEnabled;
		}

        // Manually add a unit with the first unit enroller
        private void OnButtonManualAddUnitClick(object sender, RoutedEventArgs e)
        {
            // Workspace is cast to IWorkspace to reach its service registry. A missing service or
            // an empty enroller list makes the click do nothing.
            IUnitEnrollmentService unitEnrollmentService = ((IWorkspace)Workspace).Services.Get<IUnitEnrollmentService>();
            if (unitEnrollmentService != null)
            {
                IUnitEnroller unitEnroller = unitEnrollmentService.UnitEnrollers.FirstOrDefault();
                if (unitEnroller != null)
                {
                    unitEnroller.ManuallyAddUnit();
                }
            }
        }

        // Add the selected camera
		private void OnButtonAddUnitClick(object sender, RoutedEventArgs e)
		{
            // The button's own row takes precedence over the list selection. This lets the per-row
            // Add, Retry and Add anyway buttons act on the row they sit in, even when another row
            // is selected.
            SelectUnitFromFrameworkElement(sender, e);
            // Not on a unit, revert to selection
            if (SelectedUnit == null)
            {
                SelectedUnit = m_lvUnits.SelectedItem as DiscoveredUnitItem;
            }

            if (SelectedUnit != null)
            {
                m_presenter.AddUnit(SelectedUnit, false);
                // Clearing both the list selection and SelectedUnit stops a later click from
                // adding the same unit again through the fallback above.
                m_lvUnits.SelectedItem = SelectedUnit = null;
            }
		}

        // On Config Selected Unit
		private void OnButtonConfigureUnitClick(object sender, RoutedEventArgs e)
		{
			List<Guid> selectedDevices = ExtractSelectedUnits();
			if (selectedDevices.Count > 0)
			{
				foreach (Guid guid in selectedDevices)
				{
					IBOVideoUnit vUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(guid);
					if (vUnit != null)
					{
						try
						{
							// Process.Start opens the web page with the shell's default handler.
							// If that throws, for example because no handler is registered or the
							// address is malformed, the page opens in the embedded dialog instead.
							Process.Start(vUnit.WebPage);
						}
						catch
						{
							using (WebBrowserDlg dialog = new WebBrowserDlg())
							{
								// The using block disposes the dialog once the modal ShowDialog
								// returns.
								dialog.ShowDialog(null, vUnit.WebPage);
							}
						}
					}
				}
			}
        }

        // Remove the selected unit
		private void OnButtonRemoveUnitClick(object sender, RoutedEventArgs e)
		{
			List<Guid> selectedDevices = ExtractSelectedUnits();

			if (selectedDevices.Count > 0)
			{
				var entityDeleter = new EntityDeleter();
				entityDeleter.Initialize(Workspace);
				// The datastore is refreshed only when DeleteEntities reports success, so a
				// cancelled or failed delete leaves it untouched.
				if (entityDeleter.DeleteEntities(selectedDevices))
				{
					Proxy.EntityManager.UpdateDS();
				}
			}
		}

        // Reboot the Selected unit
		private void OnButtonRebootUnitClick(object sender, RoutedEventArgs e)
		{
			List<Guid> selectedDevices = ExtractSelectedUnits();
			if (selectedDevices.Count > 0)
			{
                foreach (Guid guid in selectedDevices)
				{
					// A GUID with no matching IBOUnit is skipped silently, and the remaining units
					// are still rebooted.
					IBOUnit unit = Proxy.EntityManager.GetEntity<IBOUnit>(guid);
					if (unit != null)
					{
						unit.Reboot();
					}
				}
			}
		}

        // Ping the selected unit
		private void OnButtonPingUnitClick(object sender, RoutedEventArgs e)
		{
			List<Guid> selectedDevices = ExtractSelectedUnits();
			if (selectedDevices.Count > 0)
			{
				IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
				if (unitExtensionService != null)
				{
					unitExtensionService.Ping(selectedDevices);
				}
			}
        }

        // Diagnose the Selected Unit
		private void OnButtonDiagnoseClick(object sender, RoutedEventArgs e)
		{
			var listOfUnits = ExtractSelectedUnits();

			// Diagnosis runs only when exactly one enrolled unit is selected; zero or several
			// selected units do nothing.
			if (listOfUnits.Count == 1)
			{
				var vUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(listOfUnits[0]);
				if (vUnit != null)
				{
					var diag = new EntityDiagnostic();
					// The page's Dispatcher is passed so the diagnostic can reach back to the UI
					// thread.
					diag.Initialize(Workspace, vUnit, Dispatcher);

					using (var dialog = diag.CreateDiagnosticDialogView())
					{
						dialog.ShowDialog();
					}
				}
			}
		}

		private void OnButtonDiscoveryClicked(object sender, RoutedEventArgs e)
		{
			// The same button toggles discovery, and the presenter's IsDiscovering decides which
			// way it goes.
			if (m_presenter.IsDiscovering)
			{
				m_presenter.StopDiscovering();
			}
			else
			{
				m_presenter.StartDiscovering();
			}

		}

		/// <summary>
		/// Resolves the row a button belongs to. It tries the sender itself, then a ListViewItem's
		/// DataContext, then the DataContext of the element that raised the event; the last case
		/// covers buttons inside a cell template. SelectedUnit is left unchanged when nothing
		/// resolves.
		/// </summary>
		private void SelectUnitFromFrameworkElement(object sender, RoutedEventArgs e)
		{
            DiscoveredUnitItem item = sender as DiscoveredUnitItem;
			if (item == null)
			{
				ListViewItem listViewItem = sender as ListViewItem;
				if (listViewItem != null)
					item = listViewItem.DataContext as DiscoveredUnitItem;
				if (item == null)
				{
					var senderFrameworkElement = e.OriginalSource as FrameworkElement;
					if (senderFrameworkElement != null)
						item = senderFrameworkElement.DataContext as DiscoveredUnitItem;
				}
			}
			if (item != null)
			{
				SelectedUnit = item;
			}
		}

		private void OnButtonAddUnitWithCredentialsClick(object sender, RoutedEventArgs e)
		{
            SelectUnitFromFrameworkElement(sender, e);
        }

		private void OnButtonIPClick(object sender, RoutedEventArgs routedEventArgs)
		{
			var frameworkElement = sender as FrameworkElement;

			if (frameworkElement != null)
			{
				// A VideoUnitItem takes precedence. A DiscoveredUnitItem is checked only when the
				// enrolled unit gave no address.
				string ip = null;

				var videoUnit = frameworkElement.DataContext as VideoUnitItem;
				if (videoUnit != null)
				{
					ip = videoUnit.IPAddress;
				}

				if (ip == null)
				{
					var discoveredUnit = frameworkElement.DataContext as DiscoveredUnitItem;
					if (discoveredUnit != null)
					{
						// The discovered address is converted with ToString, unlike the enrolled
						// unit's string address.
						ip = discoveredUnit.IPAddress.ToString();
					}
				}

				if (!string.IsNullOrWhiteSpace(ip))
				{
					string url = "http://" + ip;

					try
					{
						Process.Start(url);
					}
					catch
					{
						using (WebBrowserDlg dialog = new WebBrowserDlg())
						{
							dialog.ShowDialog(null, url);
						}
					}
				}
			}
        }

        private void OnButtonSettingsAndManufacturersClick(object sender, RoutedEventArgs e)
        {
            IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
            if (unitExtensionService != null)
            {
                unitExtensionService.ShowSimpleExtensionSettingsControl();
            }
        }
	}
}
