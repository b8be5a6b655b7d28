/*
 * Lets the user pick an access manager role and then a unit type that role supports, and shows
 * that type's manual enrollment control inside the page. The constructor fills the role browser
 * with access manager roles, leaving out those whose current server's major version differs from
 * the application version. A change of the AccessManager property rebuilds the unit type list from
 * the role's XML. A change of UnitType swaps in the matching enrollment control and tells the
 * state machine to re-check IsStateValid. An input state blob given through ProcessInputState can
 * preset the access manager, preselect a unit type and its IP address, and lock the unit type
 * combo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Wizards;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Define = Lantedor.Sentinel.Common.Config.Define;
using IDeviceExtensionDescriptor = Lantedor.Sentinel.Common.Interfaces.DeviceExtension.IDeviceExtensionDescriptor;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.AccessControlUnit
{
	// ReSharper disable once ClassNeverInstantiated.Global
	/// <summary>
	/// Initial access control unit page of the wizard
	/// </summary>
	[SuppressMessage("ReSharper", "RedundantToStringCallForValueType")]
	public partial class UnitInfoPage
	{
		/// <summary>
		/// Owning state machine, kept after the constructor's type check; BeforeShowing reads its
		/// ParentEntity and Proxy to suggest a default access manager.
		/// </summary>
		private readonly AddEntityWizardStateMachine m_oWSM;
		private readonly IDeviceExtensionManager m_deviceExtensionManager;
		/// <summary>
		/// Kept so that InitializeUnitTypes, which runs whenever AccessManager changes, can
		/// preselect the requested unit type and IP address.
		/// </summary>
		private InputStateBlob m_inputStateBlob;

		#region Nested classes

		/// <summary>
		/// Represent a combo item for a unit type
		/// </summary>
		public sealed class UnitTypeComboItem
		{
			private readonly IDeviceExtensionDescriptor m_oDeviceExtensionDescriptor;
			/// <summary>
			/// Fetched once per item, so the StateChanged handler added in InitializeUnitTypes and
			/// removed in Dispose is bound to the same instance; null when the extension offers no
			/// manual enrollment.
			/// </summary>
			private readonly Sentinel.Common.Interfaces.DeviceExtension.IManualEnrollmentControl m_manualEnrollmentControl;

			/// <summary>
			/// Get the device extension descriptor.
			/// </summary>
			public IDeviceExtensionDescriptor DeviceExtensionDescriptor
			{
				get { return m_oDeviceExtensionDescriptor; }
			}

			/// <summary>
			/// Get the manual enrollment control.
			/// </summary>
			public Sentinel.Common.Interfaces.DeviceExtension.IManualEnrollmentControl ManualEnrollmentControl
			{
				get { return m_manualEnrollmentControl; }
			}
			
			/// <summary>
			/// Initialize a new instance of the UnitTypeComboItem class.
			/// </summary>
			/// <param name="deviceExtensionDescriptor">A device extension descriptor for the unit.</param>
			/// <param name="deviceExtensionManager">The device extension manager.</param>
			public UnitTypeComboItem(IDeviceExtensionDescriptor deviceExtensionDescriptor, IDeviceExtensionManager deviceExtensionManager)
			{
				m_oDeviceExtensionDescriptor = deviceExtensionDescriptor;
				m_manualEnrollmentControl = deviceExtensionManager.GetManualEnrollmentControl(deviceExtensionDescriptor);
			}

            /// <summary>
            /// Description of the instance
            /// </summary>
            /// <returns>Device extension descriptor as string</returns>
            public override string ToString()
            {
	            return m_oDeviceExtensionDescriptor.ToString();
            }
		}
		#endregion Nested classes

		#region Static

		/// <summary>
		/// Defaults to Guid.Empty, which IsStateValid treats as no access manager chosen; every
		/// change rebuilds the unit type list.
		/// </summary>
		public static readonly DependencyProperty AccessManagerProperty =
			DependencyProperty.Register("AccessManager", typeof(Guid), typeof(UnitInfoPage), new PropertyMetadata(Guid.Empty, OnPropertyAccessManagerChanged));
		
		/// <summary>
		/// No default value, so UnitType starts as null and the page stays invalid until a type is
		/// selected.
		/// </summary>
		public static readonly DependencyProperty UnitTypeProperty =
			DependencyProperty.Register("UnitType", typeof(UnitTypeComboItem), typeof(UnitInfoPage), new PropertyMetadata(OnPropertyUnitTypeChanged));

		/// <summary>
		/// Holds the enrollment control currently shown for the selected unit type; null when that
		/// type has none.
		/// </summary>
		public static readonly DependencyProperty UnitManualEnrollmentProperty =
			DependencyProperty.Register("UnitManualEnrollment", typeof(UserControl), typeof(UnitInfoPage), new PropertyMetadata(null));

		/// <summary>
		/// The static callbacks forward to the instance; the `as` cast makes any other owner a
		/// no-op.
		/// </summary>
		private static void OnPropertyAccessManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UnitInfoPage page = d as UnitInfoPage;
			page?.OnAccessManagerChanged();
		}

		private static void OnPropertyUnitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UnitInfoPage page = d as UnitInfoPage;
			page?.OnUnitTypeChanged();
		}

		#endregion Static
		
		#region Properties

		public UserControl UnitManualEnrollment
		{
			get { return (UserControl)GetValue(UnitManualEnrollmentProperty); }
			set { SetValue(UnitManualEnrollmentProperty, value); }
		}

		/// <summary>
		/// Get or set the access manager.
		/// </summary>
		public Guid AccessManager
		{
			get { return (Guid)GetValue(AccessManagerProperty); }
			set { SetValue(AccessManagerProperty, value); }
		}

		/// <summary>
		/// Get the guid of the unit single role (application)
		/// </summary>
		public Guid ApplicationGuid
		{
			get { return AccessManager; }
		}

		
		/// <summary>
		/// Get a boolean value that indicates that the user input is valid and that the wizard can process to the next page.
		/// </summary>
        public override bool IsStateValid
	    {
		    get
		    {
				// The page is valid only with a unit type, a non-empty access manager and, where
				// the type has an enrollment control, that control valid. For example, a type
				// whose control reports IsStateValid false keeps Next blocked even with a role
				// selected.
				if (UnitType == null)
				{
					return false;
				}
			    if (AccessManager == Guid.Empty)
			    {
				    return false;
			    }
			    return UnitType.ManualEnrollmentControl == null || UnitType.ManualEnrollmentControl.IsStateValid;
		    }
	    }

		/// <summary>
		/// Get the Manual Enrollment Information.
		/// </summary>
		public ManualEnrollmentInfoBase ManualEnrollmentInfo
		{
			get
			{
				// Null when no type is selected or the type has no enrollment control; the wizard
				// passes EnrollmentInfo from this value as its creation parameter, so it can be
				// null as well.
				return UnitType != null && UnitType.ManualEnrollmentControl != null ? UnitType.ManualEnrollmentControl.EnrollmentInfo : null;
			}
		}
		
		/// <summary>
        /// Page title
        /// </summary>
        public override string StepTitle => TLanguage.GetString(532);
		
		/// <summary>
		/// Get or set the type of the selected access control unit.
		/// </summary>
		public UnitTypeComboItem UnitType
		{
		    get { return (UnitTypeComboItem)GetValue(UnitTypeProperty); }
            set { SetValue(UnitTypeProperty, value); }
		}

		public ReadOnlyObservableCollection<UnitTypeComboItem> UnitTypes
		{
		    // Each read wraps the live list in a new read-only view, so later changes to
		    // m_unitTypes are seen through it.
		    get { return new ReadOnlyObservableCollection<UnitTypeComboItem>(m_unitTypes); }
		}
		#endregion Properties

		private readonly ObservableCollection<UnitTypeComboItem> m_unitTypes = new ObservableCollection<UnitTypeComboItem>();

		/// <summary>
		/// Initialize a new instance of the UnitInfoPage class.
		/// </summary>
		/// <param name="wizardStateMachine">State machine for this wizard.</param>
		/// <param name="backPage">Method returning the reference to the previous page in the wizard.</param>
		/// <param name="nextPage">Method returning the reference to the next page in the wizard.</param>
		/// <param name="deviceExtensionManager">The device extension manager.</param>
		// ReSharper disable once TooManyDependencies
		public UnitInfoPage(Lantedor.Windows.Controls.Wizards.WizardStateMachine wizardStateMachine, Lantedor.Windows.Controls.Wizards.GetPageDelegate backPage, Lantedor.Windows.Controls.Wizards.GetPageDelegate nextPage, IDeviceExtensionManager deviceExtensionManager)
            : base(wizardStateMachine, backPage, nextPage)
		{
			m_deviceExtensionManager = deviceExtensionManager;
			InitializeComponent();

			// Any state machine that is not an AddEntityWizardStateMachine is rejected with
			// ArgumentException, because BeforeShowing needs its ParentEntity.
			m_oWSM = wizardStateMachine as AddEntityWizardStateMachine;
			if (m_oWSM == null)
			{
				throw new ArgumentException();
			}

			InitializeAccessManagerCombo();
		}

		/// <summary>
		/// Cleanup unmanaged resources and clean up event handler
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removes the handlers added in InitializeUnitTypes before the list is emptied.
				foreach (UnitTypeComboItem unitType in m_unitTypes)
				{
					if (unitType.ManualEnrollmentControl != null)
					{
						unitType.ManualEnrollmentControl.StateChanged -= OnManualEnrollmentControlStateChanged;
					}
				}

				m_unitTypes.Clear();

				// Nulled after disposal so a second Dispose call skips the browser.
				if (m_accessManagerBrowser != null)
				{
					m_accessManagerBrowser.Dispose();
					m_accessManagerBrowser = null;
				}
			}

			base.Dispose(disposing);
		}
		#region Methods

		private void OnAccessManagerChanged()
		{
			InitializeUnitTypes();
		}

	    private void OnManualEnrollmentControlStateChanged(object sender, EventArgs e)
	    {
			// Relays enrollment control changes so the wizard re-reads IsStateValid for this page.
			base.StateMachine.StateChanged(Identifier);
	    }

		private void OnUnitTypeChanged()
		{
			// A null selection, such as after the list is cleared, leaves the displayed control as
			// it was.
			if (UnitType == null)
			{
				return;
			}

			// Cleared first so that a type without an enrollment control shows nothing.
			UnitManualEnrollment = null;

			if (UnitType.ManualEnrollmentControl != null)
			{
				UnitType.ManualEnrollmentControl.SetInitialFocus();
				UnitManualEnrollment = (UserControl)UnitType.ManualEnrollmentControl;
			}

			base.StateMachine.StateChanged(Identifier);
		}
        /// <summary>
        /// Execute before showing the page.
        /// </summary>
        public override void BeforeShowing()
        {
            base.BeforeShowing();

			// Suggests a default only when the browser has no selection: first the parent entity,
			// if it is an activated access manager role not in ExcludedEntities.
			if (m_accessManagerBrowser.SelectedEntity == Guid.Empty)
			{
				if (AccessManager == Guid.Empty && m_oWSM.ParentEntity != Guid.Empty)
				{ 
					var role = m_oWSM.Proxy.EntityManager.GetEntity<IBORole>(m_oWSM.ParentEntity);
					if (role != null && role.RoleType == Sentinel.Common.Config.Define.RoleGuids.AccessManager && role.RunningState != RunningState.NotActivated)
					{ 
						if (m_accessManagerBrowser.ExcludedEntities == null || !m_accessManagerBrowser.ExcludedEntities.Contains(m_oWSM.ParentEntity))
						{ 
							m_accessManagerBrowser.SelectEntity(m_oWSM.ParentEntity);
							return;
						}
					}
				}
					
				// As a fallback, an entity is selected only when the query finds exactly one
				// SynergisIPVA external system and it is activated and not excluded; zero or
				// several results leave the selection empty.
				if (m_accessManagerBrowser.SelectedEntity == Guid.Empty)
				{ 
					ExternalSystemPageQuery pageQuery = new ExternalSystemPageQuery();
					pageQuery.EntityExternalSystemTypes.Add(ExternalSystemType.SynergisIPVA);
					var wfEntityQueryResult = base.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
					if (wfEntityQueryResult.ResultCount == 1)
					{ 
						IBOEntity boEntity = base.Proxy.EntityManager.GetEntity<IBOEntity>(wfEntityQueryResult.Results[0]);
						if (boEntity != null && boEntity.RunningState != RunningState.NotActivated)
						{ 
							if (m_accessManagerBrowser.ExcludedEntities == null || !m_accessManagerBrowser.ExcludedEntities.Contains(boEntity.EntityGuid))
							{ 
								m_accessManagerBrowser.SelectEntity(boEntity.EntityGuid);
							}
						}
					}
				}
			}
        }

		public void ProcessInputState(InputStateBlob inputStateBlob)
		{
			// The blob is stored before AccessManager is set, because setting it fires
			// OnAccessManagerChanged, and InitializeUnitTypes reads the stored blob.
			m_inputStateBlob = inputStateBlob;
			if (inputStateBlob != null)
				AccessManager = inputStateBlob.AccessManager;
		}

		/// <summary>
		/// Initialize the combobox containing the list of available access manager.
		/// </summary>
		private void InitializeAccessManagerCombo()
		{
			// Collects access manager roles whose current server's MajorVersion differs from the
			// application Version, e.g. a server at 5 against an application at 6.
			List<Guid> incompatibleAccessManagers = new List<Guid>();
			if (Proxy != null)
			{
				// The lock is held while the role list is read, prefetched and walked.
				lock (Proxy.EntityManager.SyncRoot)
				{
					var roleList = Proxy.EntityManager.GetEntityList(EntityType.Role);
					if (roleList != null && roleList.Any())
					{
						// Prefetching fills the cache so the per-role GetEntity calls in the loop
						// below find the roles there.
						PrefetchHelper.PrefetchEntitiesStandard(Proxy, roleList, EntityType.Role, ValidFlags.Cached, SortingOption.Unsorted);
						var application = Proxy.EntityManager.GetEntity<IBOApplication>(Proxy.ApplicationGuid);

						if (application != null)
						{
							foreach (var role in roleList)
							{
								var bORole = Proxy.EntityManager.GetEntity<IBORole>(role);
								if (bORole != null && bORole.RoleType == Sentinel.Common.Config.Define.RoleGuids.AccessManager)
								{
									var server = Proxy.EntityManager.GetEntity<IBOServer>(bORole.CurrentServer);
									if (server != null && server.MajorVersion != application.Version)
									{
										incompatibleAccessManagers.Add(role);
									}
								}
							}
						}
					}
				}
			}

			if (m_accessManagerBrowser != null)
			{
				m_accessManagerBrowser.Initialize(Workspace);
				m_accessManagerBrowser.ViewType = typeof(EntityBrowserFlatView);
				m_accessManagerBrowser.ClearFilter();
				m_accessManagerBrowser.EntityTypes.Clear();
				m_accessManagerBrowser.SelectableEntityTypes.Clear();
				m_accessManagerBrowser.EntityTypes.Add(EntityType.Role);
				m_accessManagerBrowser.SelectableEntityTypes.Add(EntityType.Role);
				m_accessManagerBrowser.AreOfflineEntitiesShown = false;
				// ExcludedEntities is assigned only when something is excluded and otherwise stays
				// as it was, which is why BeforeShowing checks it for null.
				if (incompatibleAccessManagers.Any())
					m_accessManagerBrowser.ExcludedEntities = new List<Guid>(incompatibleAccessManagers);
				// Only roles of the access manager type are listed, and offline entities are
				// hidden.
				m_accessManagerBrowser.RoleTypes = new List<Guid>() { Define.RoleGuids.AccessManager };
				m_accessManagerBrowser.AllowSynchronizedEntities = true;
				m_accessManagerBrowser.Refresh();
			}
		}

		/// <summary>
		/// Initialize the 'UnitType' combobox.
		/// </summary>
		private void InitializeUnitTypes()
		{
			// The list is rebuilt from scratch on every access manager change.
			m_unitTypes.Clear();

			bool disableComboBox = false;
			// For Guid.Empty or an unknown role, GetEntity gives null, so the list stays empty and
			// the combo stays enabled.
			var accessManager = Proxy.EntityManager.GetEntity<IBORole>(AccessManager);
			if (accessManager != null)
			{
				var oAccessManager = XmlAccessManager.Deserialize(accessManager.SpecificXml);
				if (oAccessManager != null)
				{
					foreach (var extensionInfo in oAccessManager.SupportedExtensions)
					{
						// Each supported extension is mapped to a unit ID and then to a
						// descriptor; extensions with no descriptor are skipped.
						var nUnitID = Define.AccessControlExtensionGuids.GetType(extensionInfo.ExtensionType);
						var deviceExtensionDescriptor = ((IUnitDescriptorDeserializer)m_deviceExtensionManager).GetUnitDescriptor(nUnitID);
						if (deviceExtensionDescriptor != null)
						{
							var comboItem = new UnitTypeComboItem(deviceExtensionDescriptor, m_deviceExtensionManager);
							if (comboItem.ManualEnrollmentControl != null)
							{
								comboItem.ManualEnrollmentControl.StateChanged += OnManualEnrollmentControlStateChanged;
							}

							m_unitTypes.Add(comboItem);
						}
					}
				}

				if (m_unitTypes.Count > 0)
				{
					var selectedIndex = 0;
					// A blob with ExtensionType.AccessControl counts as no specific type, so the
					// first item is selected. With a specific type, only a matching item is
					// selected; if none matches, nothing is selected and the combo stays enabled.
					if (m_inputStateBlob != null && m_inputStateBlob.ExtensionType != ExtensionType.AccessControl)
					{
						foreach (var combo in m_unitTypes)
						{
							if (combo.DeviceExtensionDescriptor.ExtensionType == m_inputStateBlob.ExtensionType)
							{
								UnitType = combo;
								if (UnitType.ManualEnrollmentControl != null)
								{
									// Presets the enrollment control with the IP address carried
									// by the blob.
									UnitType.ManualEnrollmentControl.SetIPAddress(m_inputStateBlob.UnitIPAddress);
								}
								disableComboBox = true;
								break;
							}
						}
					}
					else
					{
						m_cbUnitType.SelectedIndex = selectedIndex;
					}
				}
			}

			// The combo is locked only when the blob's unit type was found and selected.
			m_cbUnitType.IsEnabled = !disableComboBox;
		}
		
		#endregion Methods
	}
}
