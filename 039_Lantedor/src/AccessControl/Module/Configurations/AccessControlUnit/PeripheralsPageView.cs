using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.Configuration;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Unit;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit;

public class PeripheralsPageView : ConfigurationSubPageView<PeripheralsPagePresenter>, IComponentConnector
{
	public static readonly DependencyProperty AutoExpandProperty = DependencyProperty.Register("AutoExpand", typeof(bool), typeof(PeripheralsPageView), new PropertyMetadata(false));

	public static RoutedUICommand TriggerOutputCommand = new RoutedUICommand("TriggerOutputCommand", "TriggerOutputCommand", typeof(PeripheralsPageView));

	public static RoutedUICommand TriggerInterfaceDiscovery = new RoutedUICommand("TriggerInterfaceDiscovery", "TriggerInterfaceDiscovery", typeof(PeripheralsPageView));

	internal PeripheralsPageView ctl;

	internal SortableTreeListView m_lstInterfaceModules;

	internal ContextMenu m_ctxMenuInterfaceModules;

	internal SortableGridViewColumn m_colType;

	internal SortableGridViewColumn m_colState;

	internal SortableGridViewColumn m_colDescription;

	internal SortableGridViewColumn m_colAssociatedTo;

	internal SortableGridViewColumn m_colPhysicalName;

	internal SortableGridViewColumn m_colLogicalId;

	internal IconButton m_btnTriggerOutput;

	internal IconButton m_btnTriggerInterfaceDiscovery;

	internal IconButton m_btnChangeView;

	private bool _contentLoaded;

	public bool AutoExpand
	{
		get
		{
			return (bool)GetValue(AutoExpandProperty);
		}
		set
		{
			SetValue(AutoExpandProperty, value);
		}
	}

	public PeripheralsPageView()
	{
		InitializeComponent();
		NameScope.SetNameScope(m_btnChangeView.ContextMenu, NameScope.GetNameScope(this));
		NameScope.SetNameScope(m_ctxMenuInterfaceModules, NameScope.GetNameScope(this));
	}

	private static int GetMaximumSupportedInterface()
	{
		return GlobalConfigurationManager.GetConfigurationSection<MercuryConfig>("MercuryConfig").MaximumSupportedInterface;
	}

	private void OnChangeViewClick(object sender, RoutedEventArgs e)
	{
		m_btnChangeView.ContextMenu.IsOpen = true;
		e.Handled = true;
	}

	private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		bool canAdd = base.Workspace.Privileges.HasPrivilege(base.Presenter.EntityGuid, Privilege.AddAccessControlUnits);
		e.CanExecute = canAdd && base.Presenter.SupportsInterfaceModuleConfiguration;
		e.Handled = true;
	}

	private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (!(base.Presenter.Entity is IBOAccessControlUnit boAccessControlUnit))
		{
			return;
		}
		if (IsMaximumSupportedInterfaceReached(boAccessControlUnit, base.Proxy))
		{
			EmoMessageBox.Show(string.Format(TLanguage.GetString(12423), GetMaximumSupportedInterface()), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
			return;
		}
		using AddInterfacesDlg addInterfacesDlg = new AddInterfacesDlg();
		addInterfacesDlg.Owner = base.Workspace.ActiveMonitor.Window;
		addInterfacesDlg.Initialize(base.Workspace, boAccessControlUnit);
		if (addInterfacesDlg.ShowDialog() == true)
		{
			base.Presenter.ApplyConfiguration(addInterfacesDlg.SelectedInterface, addInterfacesDlg.InterfaceConfiguration as InterfaceModuleConfiguration);
		}
		e.Handled = true;
	}

	private void OnCommandEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = false;
		e.Handled = true;
		if (!(m_lstInterfaceModules.SelectedItem is InterfaceModuleItem interfaceModuleItem))
		{
			e.CanExecute = m_lstInterfaceModules.SelectedItem != null;
		}
		else if (base.Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleItem.Guid) != null)
		{
			e.CanExecute = true;
		}
	}

	private void OnCommandEditExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		IBOAccessControlUnit boAccessControlUnit = base.Presenter.Entity as IBOAccessControlUnit;
		if (boAccessControlUnit == null)
		{
			return;
		}
		bool inBackwardCompatibilityMode = base.Presenter.InBackwardCompatibilityMode(boAccessControlUnit.Owners.MasterRole);
		bool canModify = base.Workspace.Privileges.HasPrivilege(base.Presenter.EntityGuid, Privilege.ModifyAccessControlUnits) && !inBackwardCompatibilityMode;
		if (m_lstInterfaceModules.SelectedItem is InterfaceModuleItem interfaceModuleItem)
		{
			IBOInterfaceModule entity = base.Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleItem.Guid);
			if (entity == null)
			{
				e.Handled = true;
				return;
			}
			bool useEntityEditor = true;
			InterfaceModuleXml interfaceModuleXml = InterfaceModuleXml.Deserialize(entity.XmlInfo);
			if (interfaceModuleXml != null && base.Presenter.SupportsInterfaceModuleConfiguration && interfaceModuleXml.SecurityCenterHasOwnership && !interfaceModuleXml.ToBeDeleted)
			{
				useEntityEditor = false;
			}
			if (!useEntityEditor)
			{
				using AddInterfacesDlg addInterfacesDlg = new AddInterfacesDlg();
				addInterfacesDlg.Owner = base.Workspace.ActiveMonitor.Window;
				addInterfacesDlg.Initialize(base.Workspace, entity);
				addInterfacesDlg.IsReadOnly = !canModify;
				if (addInterfacesDlg.ShowDialog() == true)
				{
					base.Presenter.ApplyConfiguration(addInterfacesDlg.SelectedInterface, addInterfacesDlg.InterfaceConfiguration as InterfaceModuleConfiguration);
				}
				e.Handled = true;
				return;
			}
			using EntityEditorDlg entityEditorDlg = new EntityEditorDlg(entity);
			entityEditorDlg.Initialize(base.Workspace);
			entityEditorDlg.Owner = base.Workspace.ActiveMonitor.Window;
			entityEditorDlg.IsReadOnly = !canModify;
			if (entityEditorDlg.ShowDialog() == true)
			{
				base.Presenter.FireConfigurationChanged();
			}
			e.Handled = true;
			return;
		}
		if (!(m_lstInterfaceModules.SelectedItem is DeviceItem deviceItem))
		{
			e.Handled = true;
			return;
		}
		IBODevice device = base.Proxy.EntityManager.GetEntity<IBODevice>(deviceItem.Guid);
		if (device != null)
		{
			DeviceConfigurationManager deviceConfigurationManager = new DeviceConfigurationManager(base.Workspace, device.EntityGuid);
			deviceConfigurationManager.OpenConfigurationEditor(canModify);
		}
		e.Handled = true;
	}

	private void OnCommandGoToPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		bool canExecute = false;
		if (m_lstInterfaceModules.SelectedItem != null)
		{
			DeviceItem deviceItem = m_lstInterfaceModules.SelectedItem as DeviceItem;
			if (deviceItem != null && deviceItem.AssociatedTo != null && deviceItem.AssociatedTo.Count == 1)
			{
				canExecute = true;
			}
		}
		e.CanExecute = canExecute;
	}

	private void OnCommandGoToPageExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (m_lstInterfaceModules.SelectedItem != null)
		{
			DeviceItem deviceItem = m_lstInterfaceModules.SelectedItem as DeviceItem;
			if (deviceItem != null && deviceItem.AssociatedTo != null && deviceItem.AssociatedTo.Count == 1)
			{
				IConfigurationService configurationService = base.Presenter.Workspace.Services.Get<IConfigurationService>();
				configurationService?.DisplayEntity(deviceItem.AssociatedTo[0].Guid);
			}
		}
		e.Handled = true;
	}

	private void OnCommandRemoveCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = false;
		if (!base.Workspace.Privileges.HasPrivilege(base.Presenter.EntityGuid, Privilege.DeleteAccessControlUnits))
		{
			e.CanExecute = false;
			e.Handled = true;
		}
		else if (m_lstInterfaceModules.SelectedItem is InterfaceModuleItem interfaceModuleItem)
		{
			IBOInterfaceModule entity = base.Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleItem.Guid);
			if (entity == null)
			{
				e.Handled = true;
				return;
			}
			if (!CanRemoveInterface(entity))
			{
				e.CanExecute = false;
				e.Handled = true;
				return;
			}
			InterfaceModuleXml interfaceModuleXml = InterfaceModuleXml.Deserialize(entity.XmlInfo);
			if (interfaceModuleXml != null)
			{
				e.CanExecute = base.Presenter.SupportsInterfaceModuleConfiguration && interfaceModuleXml.SecurityCenterHasOwnership && !interfaceModuleXml.ToBeDeleted;
			}
			e.Handled = true;
		}
		else
		{
			e.Handled = true;
		}
	}

	private void OnCommandRemoveExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		bool hasChanged = false;
		if (base.Proxy != null && m_lstInterfaceModules.SelectedItem != null)
		{
			InterfaceModuleItem interfaceModuleItem = m_lstInterfaceModules.SelectedItem as InterfaceModuleItem;
			if (interfaceModuleItem != null && EmoMessageBox.Show(string.Format(TLanguage.GetString(3476), interfaceModuleItem.Name), TLanguage.GetString(11957), TLanguage.GetString(3479), TLanguage.GetString(18), EmoMessageBoxImage.Exclamation, EmoMessageBoxInput.None).Input != EmoMessageBoxInput.None)
			{
				return;
			}
			Stack<object> stack = new Stack<object>();
			stack.Push(m_lstInterfaceModules.SelectedItem);
			while (stack.Count > 0)
			{
				if (stack.Pop() is InterfaceModuleItem moduleItem)
				{
					if (moduleItem.Entity is IBOInterfaceModule iBOInterfaceModule)
					{
						InterfaceModuleXml interfaceModuleXml = InterfaceModuleXml.Deserialize(iBOInterfaceModule.XmlInfo);
						if (interfaceModuleXml != null && !interfaceModuleXml.ToBeDeleted)
						{
							interfaceModuleXml.ToBeDeleted = true;
							iBOInterfaceModule.XmlInfo = ((XmlBusinessObjectBase)interfaceModuleXml).Serialize();
							hasChanged = true;
						}
					}
					foreach (DeviceItem child in moduleItem.Children)
					{
						stack.Push(child);
					}
				}
			}
		}
		if (hasChanged)
		{
			base.Presenter.FireConfigurationChanged();
		}
		e.Handled = true;
	}

	private void OnCommandTriggerOutputCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		bool canExecute = false;
		if (base.Workspace != null && base.Workspace.Privileges.HasPrivilege(Privilege.TriggerOutput) && base.Proxy != null && base.Proxy.IsLoggedOn && m_lstInterfaceModules.SelectedItem is DeviceItem deviceItem)
		{
			IBODevice entity = base.Proxy.EntityManager.GetEntity<IBODevice>(deviceItem.Guid);
			if (entity != null && (entity.DeviceType == DeviceType.Strike || entity.DeviceType == DeviceType.Locker || entity.DeviceType == DeviceType.ElevatorRelay))
			{
				canExecute = true;
			}
		}
		e.CanExecute = canExecute;
		e.Handled = true;
	}

	private void OnCommandTriggerOutputExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		m_btnTriggerOutput.ContextMenu.IsOpen = true;
		e.Handled = true;
	}

	private void OnCommandTriggerInterfaceDiscoveryCanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		if (base.Presenter == null)
		{
			e.CanExecute = false;
			e.Handled = true;
			return;
		}
		if (!(base.Presenter.Entity is IBOAccessControlUnit iBOAccessControlUnit))
		{
			e.CanExecute = false;
			e.Handled = true;
			return;
		}
		if (!iBOAccessControlUnit.Running)
		{
			e.CanExecute = false;
			e.Handled = true;
			return;
		}
		bool flag = iBOAccessControlUnit.ExtensionType == 3;
		if (!flag)
		{
			e.CanExecute = false;
			e.Handled = true;
			return;
		}
		Descriptor descriptor = new Descriptor
		{
			XmlData = iBOAccessControlUnit.SpecificExtensionXml
		};
		e.CanExecute = flag && descriptor.SecureMode;
		e.Handled = true;
	}

	private void OnCommandTriggerInterfaceDiscoveryExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (EmoMessageBox.Show(TLanguage.GetString(13256), string.Empty, TLanguage.GetString(305), TLanguage.GetString(303), EmoMessageBoxImage.Exclamation, EmoMessageBoxInput.None).Input == EmoMessageBoxInput.Yes)
		{
			e.Handled = true;
			return;
		}
		IBOAccessControlUnit iBOAccessControlUnit = base.Presenter.Entity as IBOAccessControlUnit;
		if (iBOAccessControlUnit != null)
		{
			Descriptor descriptor = new Descriptor
			{
				XmlData = iBOAccessControlUnit.SpecificExtensionXml,
				InterfaceDiscoveryRequired = true
			};
			iBOAccessControlUnit.SpecificExtensionXml = descriptor.XmlData;
			base.Presenter.Proxy.EntityManager.SafeUpdateDS();
			iBOAccessControlUnit.Reboot();
		}
		e.Handled = true;
	}

	private void OnPresenterDataRefreshed(object sender, EventArgs e)
	{
		OnPresenterDataRefreshed();
	}

	private void OnTriggerOuputActiveClick(object sender, RoutedEventArgs e)
	{
		if (m_lstInterfaceModules.SelectedItem is DeviceItem deviceItem)
		{
			IBODevice entity = base.Proxy.EntityManager.GetEntity<IBODevice>(deviceItem.Guid);
			if (entity != null && entity.DeviceType == DeviceType.Strike)
			{
				entity.TriggerOutput(Guids.ActiveOutputBehavior);
			}
		}
		e.Handled = true;
	}

	private void OnTriggerOutputNormalClick(object sender, RoutedEventArgs e)
	{
		if (m_lstInterfaceModules.SelectedItem is DeviceItem deviceItem)
		{
			IBODevice entity = base.Proxy.EntityManager.GetEntity<IBODevice>(deviceItem.Guid);
			if (entity != null && entity.DeviceType == DeviceType.Strike)
			{
				entity.TriggerOutput(Guids.NormalOutputBehavior);
			}
		}
		e.Handled = true;
	}

	private void OnTriggerOutputPulseClick(object sender, RoutedEventArgs e)
	{
		OnTriggerOuputActiveClick(sender, e);
		Thread.Sleep(1000);
		OnTriggerOutputNormalClick(sender, e);
	}

	protected override void SubscribePresenter()
	{
		base.SubscribePresenter();
		if (base.Presenter != null)
		{
			base.Presenter.DataRefreshed += OnPresenterDataRefreshed;
		}
	}

	protected override void UnsubscribePresenter()
	{
		base.UnsubscribePresenter();
		if (base.Presenter != null)
		{
			base.Presenter.DataRefreshed -= OnPresenterDataRefreshed;
		}
	}

	private static bool IsMaximumSupportedInterfaceReached(IBOAccessControlUnit boAccessControlUnit, IDatastoreProxy proxy)
	{
		if (boAccessControlUnit == null || proxy == null)
		{
			return false;
		}
		int mercuryInterfaceCount = 0;
		foreach (Guid interfaceModule in boAccessControlUnit.InterfaceModules)
		{
			IBOInterfaceModule entity = proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModule);
			if (entity == null)
			{
				continue;
			}
			if (AccessControlInterfaceTypeHelper.MercuryBusInterfaceTypes.Contains(entity.InterfaceType))
			{
				mercuryInterfaceCount++;
			}
			if (mercuryInterfaceCount >= GetMaximumSupportedInterface())
			{
				return true;
			}
		}
		return false;
	}

	private void OnPresenterDataRefreshed()
	{
		if (base.Presenter == null)
		{
			return;
		}
		if (base.Presenter.SelectedViewMode == ViewMode.Flat)
		{
			ObservableCollection<DeviceItem> observableCollection = new ObservableCollection<DeviceItem>();
			Stack<DeviceItem> stack = new Stack<DeviceItem>(base.Presenter.Devices);
			while (stack.Count > 0)
			{
				DeviceItem deviceItem = stack.Pop();
				if (deviceItem.Type == EntityType.InterfaceModule)
				{
					foreach (DeviceItem child in ((InterfaceModuleItem)deviceItem).Children)
					{
						stack.Push(child);
					}
					continue;
				}
				deviceItem.TrimName = false;
				deviceItem.UpdateStatus();
				observableCollection.Add(deviceItem);
			}
			m_lstInterfaceModules.AllowSorting = true;
			m_lstInterfaceModules.ItemsSource = observableCollection;
		}
		else
		{
			if (base.Presenter.SelectedViewMode != ViewMode.Hierarchical)
			{
				return;
			}
			Stack<DeviceItem> stack = new Stack<DeviceItem>(base.Presenter.Devices);
			while (stack.Count > 0)
			{
				DeviceItem deviceItem = stack.Pop();
				if (deviceItem.Type == EntityType.InterfaceModule)
				{
					foreach (DeviceItem child in ((InterfaceModuleItem)deviceItem).Children)
					{
						stack.Push(child);
					}
					continue;
				}
				deviceItem.TrimName = true;
				deviceItem.UpdateStatus();
			}
			m_lstInterfaceModules.AllowSorting = false;
			m_lstInterfaceModules.ItemsSource = base.Presenter.Devices;
			m_lstInterfaceModules.Sort("SortingName", ListSortDirection.Ascending);
		}
	}

	private bool CanRemoveInterface(IBOInterfaceModule interfaceModule)
	{
		if (interfaceModule == null)
		{
			return false;
		}
		IBOAccessControlUnit entity = base.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(interfaceModule.Unit);
		if (entity == null)
		{
			return false;
		}
		if (AccessControlInterfaceTypeHelper.MercuryBusInterfaceTypes.Contains(interfaceModule.InterfaceType))
		{
			return true;
		}
		if (interfaceModule.InterfaceType == AccessControlInterfaceType.Mobile)
		{
			return false;
		}
		if (interfaceModule.InterfaceType == AccessControlInterfaceType.FiresignSecureView)
		{
			return false;
		}
		if (!entity.Running)
		{
			return false;
		}
		if (interfaceModule.Running)
		{
			return false;
		}
		return true;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/Lantedor.AccessControl.Module;component/configurations/accesscontrolunit/peripheralspageview.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	internal Delegate _CreateDelegate(Type delegateType, string handler)
	{
		return Delegate.CreateDelegate(delegateType, this, handler);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			ctl = (PeripheralsPageView)target;
			break;
		case 2:
			((CommandBinding)target).CanExecute += OnCommandAddCanExecute;
			((CommandBinding)target).Executed += OnCommandAddExecuted;
			break;
		case 3:
			((CommandBinding)target).CanExecute += OnCommandEditCanExecute;
			((CommandBinding)target).Executed += OnCommandEditExecuted;
			break;
		case 4:
			((CommandBinding)target).CanExecute += OnCommandRemoveCanExecute;
			((CommandBinding)target).Executed += OnCommandRemoveExecuted;
			break;
		case 5:
			((CommandBinding)target).CanExecute += OnCommandGoToPageCanExecute;
			((CommandBinding)target).Executed += OnCommandGoToPageExecuted;
			break;
		case 6:
			((CommandBinding)target).CanExecute += OnCommandTriggerOutputCanExecute;
			((CommandBinding)target).Executed += OnCommandTriggerOutputExecuted;
			break;
		case 7:
			((CommandBinding)target).CanExecute += OnCommandTriggerInterfaceDiscoveryCanExecute;
			((CommandBinding)target).Executed += OnCommandTriggerInterfaceDiscoveryExecuted;
			break;
		case 8:
			m_lstInterfaceModules = (SortableTreeListView)target;
			break;
		case 9:
			m_ctxMenuInterfaceModules = (ContextMenu)target;
			break;
		case 10:
			m_colType = (SortableGridViewColumn)target;
			break;
		case 11:
			m_colState = (SortableGridViewColumn)target;
			break;
		case 12:
			m_colDescription = (SortableGridViewColumn)target;
			break;
		case 13:
			m_colAssociatedTo = (SortableGridViewColumn)target;
			break;
		case 14:
			m_colPhysicalName = (SortableGridViewColumn)target;
			break;
		case 15:
			m_colLogicalId = (SortableGridViewColumn)target;
			break;
		case 16:
			m_btnTriggerOutput = (IconButton)target;
			break;
		case 17:
			((MenuItem)target).Click += OnTriggerOuputActiveClick;
			break;
		case 18:
			((MenuItem)target).Click += OnTriggerOutputNormalClick;
			break;
		case 19:
			((MenuItem)target).Click += OnTriggerOutputPulseClick;
			break;
		case 20:
			m_btnTriggerInterfaceDiscovery = (IconButton)target;
			break;
		case 21:
			m_btnChangeView = (IconButton)target;
			m_btnChangeView.Click += OnChangeViewClick;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
