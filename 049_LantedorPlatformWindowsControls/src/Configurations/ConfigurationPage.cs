/*
 * Provides the base WPF page for configuration tasks. It builds navigation bar items from the
 * ConfigurationPageAttribute on the concrete type and tracks the selected navigation item, custom
 * sub-item, tab page and displayed entity. It also keeps the active browser view type in step with
 * the partition toggle. Selection flows from SetSelectedItems to DisplayEntity and into the
 * DisplayedEntity dependency property, whose callback may switch the navigation item, raise
 * DisplayedEntityChanged, reset dirty state and refresh the preview control. Every change of
 * NavigationBarItem passes through a coerce callback that calls EndModifications, so unsaved edits
 * must be saved or discarded, or the change is refused. Initialize subscribes to proxy log-off
 * events and builds the items, Dispose unhooks them, and two flags keep these paths from
 * re-entering each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Windows.Controls;
using Lantedor.RoleManagement;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Synergis.Windows.Data.Pages;
using Lantedor.VideoSurveillance.Interfaces.Controls;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Forms;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Define = Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
	/// <summary>
	/// Concrete subclasses are read by reflection for a single ConfigurationPageAttribute. If it is
	/// absent or appears more than once, the supported entity and role types are empty and
	/// BuildNavigationBarItems adds nothing from it.
	/// </summary>
	[SupportedApplicationType(ApplicationType.SentinelWorkspace)]
	public abstract class ConfigurationPage : PageLayoutBase, IConfigurationPage, Lantedor.Sentinel.Common.Interfaces.Pages.IUserTaskPage, Lantedor.Epsilon.Common.Interfaces.Pages.IPage, Lantedor.Workspace.Pages.IPage, Lantedor.Workspace.IWorkspaceExtension, Lantedor.Workspace.Commands.ICommandThunk, IDisposable
	{
		/// <summary>
		/// Created on first use through the Deleter property. Its two event handlers are removed
		/// and it is disposed in Dispose.
		/// </summary>
		private EntityDeleter m_entityDeleter;

		/// <summary>
		/// True only while InternallySelectNavigationBarItem is assigning NavigationBarItem.
		/// OnDisplayedEntityChanged and SetSelectedItems read it so that the side effects of that
		/// assignment do not select a navigation item again or redisplay an entity.
		/// </summary>
		private bool m_isSelectingNavigationBarItem;

		/// <summary>
		/// Filled from serialized data by ApplySerializationData and read once by
		/// BuildNavigationBarItems, which then clears it. It only has an effect if it is applied
		/// before BuildNavigationBarItems runs.
		/// </summary>
		private object m_taskToSelect;

		/// <summary>
		/// Built once by CreateView. Its concrete type follows
		/// FeatureAvailabilityManager.IsSecurityCenterCompact, and Dispose casts it back by the
		/// same flag.
		/// </summary>
		private UserControl m_view;

		/// <summary>
		/// Captured in ApplyDefaultResources. When it is non-empty, OnNameCoerceValue forces every
		/// proposed name back to this value.
		/// </summary>
		private string m_defaultName;

		/// <summary>
		/// Re-entrancy guard for DisplayEntity. Setting DisplayedEntity can lead back to
		/// DisplayEntity through selection changes, and those nested calls are ignored.
		/// </summary>
		private bool m_isUpadatingDisplayedEntity;

		/// <summary>
		/// Sub-items of the selected navigation item. OnNavigationBarItemChanged clears and refills
		/// it on every navigation change.
		/// </summary>
		protected readonly ObservableCollection<Lantedor.Windows.Controls.NavigationBarItem> m_customItems;

		/// <summary>
		/// All navigation items of the page, filled by the AddNavigationBarItem overloads and
		/// searched by the GetNavigationBarItem overloads.
		/// </summary>
		protected readonly ObservableCollection<ConfigToolNavigationBarItem> m_navigationItems;

		/// <summary>
		/// Entity types of the selected navigation item, not of the whole page.
		/// CanDeleteSelectedEntities checks this collection for Door.
		/// </summary>
		private readonly EntityTypeCollection m_entityTypes;

		/// <summary>
		/// Role type guids of the selected navigation item. OnNavigationBarItemChanged clears it
		/// even when the new item is null.
		/// </summary>
		private readonly List<Guid> m_roleTypes;

		/// <summary>
		/// Kept parallel to m_selectedItems by SetSelectedItems: one guid per item, in the same
		/// order.
		/// </summary>
		private readonly List<Guid> m_selectedEntities;

		private readonly List<BrowserItem> m_selectedItems;

		/// <summary>
		/// Read-only registrations. Only this class and its subclasses can set the value, through
		/// the protected setters that use the key.
		/// </summary>
		private static readonly DependencyPropertyKey ActiveViewTypePropertyKey;

		public static readonly DependencyProperty CurrentTabPageProperty;

		public static readonly DependencyProperty CustomItemProperty;

		private static readonly DependencyPropertyKey DefaultViewTypePropertyKey;

		/// <summary>
		/// Guid.Empty means no entity is displayed. Its default is Guid.Empty because the metadata
		/// supplies only a change callback.
		/// </summary>
		public static readonly DependencyProperty DisplayedEntityProperty;

		public static readonly DependencyProperty EntityBrowserContextMenuProviderProperty;

		public static readonly DependencyProperty IsShowPartitionsEnabledProperty;

		/// <summary>
		/// Registered with a coerce callback, so assigning it can silently keep the previous item
		/// when the user does not resolve pending edits.
		/// </summary>
		public static readonly DependencyProperty NavigationBarItemProperty;

		private static readonly DependencyPropertyKey PartitionViewTypePropertyKey;

		public static readonly DependencyProperty PreviewControlProperty;

		public Type ActiveViewType
		{
			get
			{
				return (Type)GetValue(ActiveViewTypePropertyKey.DependencyProperty);
			}
			protected set
			{
				SetValue(ActiveViewTypePropertyKey, value);
			}
		}

		public virtual bool AutoSelectFirstEntity => false;

		public bool CanExecuteSaveAsTask => false;

		public IConfigurationTabPage CurrentTabPage
		{
			get
			{
				return (IConfigurationTabPage)GetValue(CurrentTabPageProperty);
			}
			set
			{
				SetValue(CurrentTabPageProperty, value);
			}
		}

		public Lantedor.Windows.Controls.NavigationBarItem CustomItem
		{
			get
			{
				return (Lantedor.Windows.Controls.NavigationBarItem)GetValue(CustomItemProperty);
			}
			set
			{
				SetValue(CustomItemProperty, value);
			}
		}

		/// <summary>
		/// Each access wraps the live collection in a new read-only view, so changes made by the
		/// page show through it.
		/// </summary>
		public ReadOnlyObservableCollection<Lantedor.Windows.Controls.NavigationBarItem> CustomItems => new ReadOnlyObservableCollection<Lantedor.Windows.Controls.NavigationBarItem>(m_customItems);

		public Type DefaultViewType
		{
			get
			{
				return (Type)GetValue(DefaultViewTypePropertyKey.DependencyProperty);
			}
			protected set
			{
				SetValue(DefaultViewTypePropertyKey, value);
			}
		}

		public Guid DisplayedEntity
		{
			get
			{
				return (Guid)GetValue(DisplayedEntityProperty);
			}
			set
			{
				SetValue(DisplayedEntityProperty, value);
			}
		}

		public IEntityBrowserMenuProvider EntityBrowserContextMenuProvider
		{
			get
			{
				return (IEntityBrowserMenuProvider)GetValue(EntityBrowserContextMenuProviderProperty);
			}
			set
			{
				SetValue(EntityBrowserContextMenuProviderProperty, value);
			}
		}

		public IEntityTypeCollection EntityTypes => m_entityTypes;

		/// <summary>
		/// A plain auto-property with no change notification. The Commit and Rollback evaluators
		/// read it, and OnDisplayedEntityChanged invalidates those commands after resetting it.
		/// </summary>
		public bool IsConfigurationDirty
		{
			get;
			set;
		}

		public bool IsDeleting
		{
			get;
			private set;
		}

		public override bool IsRenamable => false;

		public override bool IsSerializable => true;

		public bool IsShowPartitionsEnabled
		{
			get
			{
				return (bool)GetValue(IsShowPartitionsEnabledProperty);
			}
			set
			{
				SetValue(IsShowPartitionsEnabledProperty, value);
			}
		}

		public ConfigToolNavigationBarItem NavigationBarItem
		{
			get
			{
				return (ConfigToolNavigationBarItem)GetValue(NavigationBarItemProperty);
			}
			set
			{
				SetValue(NavigationBarItemProperty, value);
			}
		}

		public ReadOnlyObservableCollection<ConfigToolNavigationBarItem> NavigationBarItems => new ReadOnlyObservableCollection<ConfigToolNavigationBarItem>(m_navigationItems);

		public Type PartitionViewType
		{
			get
			{
				return (Type)GetValue(PartitionViewTypePropertyKey.DependencyProperty);
			}
			protected set
			{
				SetValue(PartitionViewTypePropertyKey, value);
			}
		}

		public IEntityPreviewControl PreviewControl
		{
			get
			{
				return (IEntityPreviewControl)GetValue(PreviewControlProperty);
			}
			set
			{
				SetValue(PreviewControlProperty, value);
			}
		}

		public IDatastoreProxy Proxy => Workspace.Proxy;

		public IList<Guid> RoleTypes => m_roleTypes;

		public IList<Guid> SelectedEntities => m_selectedEntities;

		/// <summary>
		/// The getter returns the internal list itself. The setter replaces both selection lists
		/// and updates the displayed entity through SetSelectedItems.
		/// </summary>
		public IList<BrowserItem> SelectedItems
		{
			get
			{
				return m_selectedItems;
			}
			set
			{
				SetSelectedItems(value);
			}
		}

		/// <summary>
		/// True when either the default or the partition view type is EntityBrowserPartitionView or
		/// a subclass of it. A null type counts as unsupported.
		/// </summary>
		public bool SupportsPartitions
		{
			get
			{
				if (DefaultViewType != null && (DefaultViewType.IsSubclassOf(typeof(EntityBrowserPartitionView)) || DefaultViewType == typeof(EntityBrowserPartitionView)))
				{
					return true;
				}
				if (PartitionViewType != null)
				{
					if (!PartitionViewType.IsSubclassOf(typeof(EntityBrowserPartitionView)))
					{
						return PartitionViewType == typeof(EntityBrowserPartitionView);
					}
					return true;
				}
				return false;
			}
		}

		public Type TaskType => GetType();

		public Guid UserTask
		{
			get;
			set;
		}

		protected virtual bool ShowTopPane => true;

		/// <summary>
		/// Builds a new collection from the class attribute on each call. Unlike EntityTypes, it
		/// does not depend on the selected navigation item, and it is empty when the attribute is
		/// missing.
		/// </summary>
		protected IEntityTypeCollection SupportedEntityTypes
		{
			get
			{
				ConfigurationPageAttribute configurationPageAttribute = GetConfigurationPageAttribute();
				if (configurationPageAttribute != null)
				{
					return new EntityTypeCollection(configurationPageAttribute.SupportedEntityTypes);
				}
				return new EntityTypeCollection();
			}
		}

		/// <summary>
		/// Also rebuilt from the attribute on each call. IsEntitySupported and IsRoleTypeSupported
		/// check roles against this list.
		/// </summary>
		protected IList<ExternalSystemType> SupportedRoleTypes
		{
			get
			{
				ConfigurationPageAttribute configurationPageAttribute = GetConfigurationPageAttribute();
				if (configurationPageAttribute != null)
				{
					return new List<ExternalSystemType>(configurationPageAttribute.SupportedRoleTypes);
				}
				return new List<ExternalSystemType>();
			}
		}

		/// <summary>
		/// Values that are not IConfigurationTabPage become null through the as cast, which clears
		/// the current tab page.
		/// </summary>
		object IConfigurationPage.CurrentTabPage
		{
			get
			{
				return CurrentTabPage;
			}
			set
			{
				CurrentTabPage = (value as IConfigurationTabPage);
			}
		}

		IList IConfigurationPage.CustomItems => CustomItems;

		/// <summary>
		/// Lazy creation. The deleter is initialized with the workspace and subscribed before it is
		/// first returned.
		/// </summary>
		private EntityDeleter Deleter
		{
			get
			{
				if (m_entityDeleter == null)
				{
					m_entityDeleter = new EntityDeleter();
					m_entityDeleter.Initialize(Workspace);
					m_entityDeleter.DeleteCompleted += OnDeleteCompleted;
					m_entityDeleter.ProxyEntityUpdateFailed += OnDeleterUpdateFailed;
				}
				return m_entityDeleter;
			}
		}

		IList IConfigurationPage.NavigationBarItems => NavigationBarItems;

		/// <summary>
		/// A value that is not an IList&lt;BrowserItem&gt; becomes null, which clears the selection
		/// and displays no entity.
		/// </summary>
		IEnumerable IConfigurationPage.SelectedItems
		{
			get
			{
				return SelectedItems;
			}
			set
			{
				SetSelectedItems(value as IList<BrowserItem>);
			}
		}

		public virtual bool HidePartitionCreation => true;

		public event EventHandler ActiveViewTypeChanged;

		public event EventHandler<CurrentTabPageChangedEventArgs> CurrentTabPageChanged;

		public event EventHandler<CurrentTabPageChangedEventArgs> CurrentCustomItemTabPageChanged;

		public event EventHandler<DeleteCompletedEventArgs> DeleteCompleted;

		public event EventHandler DisplayedEntityChanged;

		public event EventHandler<LoadConfigurationEventArgs> LoadConfiguration;

		public event EventHandler<RefreshRequiredEventArgs> RefreshRequired;

		public event EventHandler RenameSelectedEntityRequested;

		public event EventHandler SelectedEntitiesChanged;

		public event EventHandler IsShowPartitionsEnabledChanged;

		/// <summary>
		/// Each change callback is static and forwards to an instance method on the page whose
		/// value changed.
		/// </summary>
		static ConfigurationPage()
		{
			ActiveViewTypePropertyKey = DependencyProperty.RegisterReadOnly("ActiveViewType", typeof(Type), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyActiveViewTypeChanged));
			CurrentTabPageProperty = DependencyProperty.Register("CurrentTabPage", typeof(IConfigurationTabPage), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyCurrentTabPageChanged));
			CustomItemProperty = DependencyProperty.Register("CustomItem", typeof(Lantedor.Windows.Controls.NavigationBarItem), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyCustomItemChanged));
			DefaultViewTypePropertyKey = DependencyProperty.RegisterReadOnly("DefaultViewType", typeof(Type), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyDefaultViewTypeChanged));
			// Only a callback is given here, so the default is default(Guid), which is Guid.Empty.
			DisplayedEntityProperty = DependencyProperty.Register("DisplayedEntity", typeof(Guid), typeof(ConfigurationPage), new PropertyMetadata(OnPropertyDisplayedEntityChanged));
			EntityBrowserContextMenuProviderProperty = DependencyProperty.Register("EntityBrowserContextMenuProvider", typeof(IEntityBrowserMenuProvider), typeof(ConfigurationPage), new PropertyMetadata(null));
			IsShowPartitionsEnabledProperty = DependencyProperty.Register("IsShowPartitionsEnabled", typeof(bool), typeof(ConfigurationPage), new PropertyMetadata(false, OnPropertyIsShowPartitionsEnabledChanged));
			// The third argument is the coerce callback that consults EndModifications before a
			// new navigation item is accepted.
			NavigationBarItemProperty = DependencyProperty.Register("NavigationBarItem", typeof(ConfigToolNavigationBarItem), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyNavigationBarItemChanged, OnPropertyNavigationBarItemCoerceValue));
			PartitionViewTypePropertyKey = DependencyProperty.RegisterReadOnly("PartitionViewType", typeof(Type), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyPartitionViewTypeChanged));
			PreviewControlProperty = DependencyProperty.Register("PreviewControl", typeof(IEntityPreviewControl), typeof(ConfigurationPage), new PropertyMetadata(null));
		}

		/// <summary>
		/// Only the collections are created here. Navigation items are built later, in Initialize.
		/// </summary>
		protected ConfigurationPage()
		{
			m_entityTypes = new EntityTypeCollection();
			m_roleTypes = new List<Guid>();
			m_selectedEntities = new List<Guid>();
			m_selectedItems = new List<BrowserItem>();
			m_customItems = new ObservableCollection<Lantedor.Windows.Controls.NavigationBarItem>();
			m_navigationItems = new ObservableCollection<ConfigToolNavigationBarItem>();
		}

		/// <summary>
		/// Proxy handlers are removed first, then the cached view and the deleter are released.
		/// Each is set to null so a second call skips them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnsubscribeProxy();
				if (m_view != null)
				{
					// Casts the view to the same type CreateView chose, using the same feature
					// flag.
					if (FeatureAvailabilityManager.IsSecurityCenterCompact)
					{
						((SimpleConfigurationPageView)m_view).Dispose(true);
					}
					else
					{
						((ConfigurationPageView)m_view).Dispose(true);
					}
					m_view = null;
				}
				if (m_entityDeleter != null)
				{
					m_entityDeleter.DeleteCompleted -= OnDeleteCompleted;
					m_entityDeleter.ProxyEntityUpdateFailed -= OnDeleterUpdateFailed;
					m_entityDeleter.Dispose();
					m_entityDeleter = null;
				}
			}
			base.Dispose(disposing);
		}

		private static void OnPropertyActiveViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnActiveViewTypeChanged();
			}
		}

		private static void OnPropertyCurrentTabPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnCurrentTabPageChanged(e.OldValue, e.NewValue);
			}
		}

		private static void OnPropertyCustomItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnCurrentCustomItemTabPageChanged(e.OldValue, e.NewValue);
			}
		}

		private static void OnPropertyDefaultViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnDefaultViewTypeChanged();
			}
		}

		private static void OnPropertyDisplayedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnDisplayedEntityChanged();
			}
		}

		private static void OnPropertyIsShowPartitionsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnIsShowPartitionsEnabledChanged();
			}
		}

		private static void OnPropertyNavigationBarItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnNavigationBarItemChanged();
			}
		}

		/// <summary>
		/// Only ConfigToolNavigationBarItem values are checked against pending edits. Null passes
		/// unchanged, so clearing the item never prompts the user.
		/// </summary>
		private static object OnPropertyNavigationBarItemCoerceValue(DependencyObject d, object baseValue)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null && baseValue is ConfigToolNavigationBarItem)
			{
				return configurationPage.OnNavigationBarItemCoerceValue((ConfigToolNavigationBarItem)baseValue);
			}
			return baseValue;
		}

		private static void OnPropertyPartitionViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConfigurationPage configurationPage = d as ConfigurationPage;
			if (configurationPage != null)
			{
				configurationPage.OnPartitionViewTypeChanged();
			}
		}

		private void OnActiveViewTypeChanged()
		{
			if (this.ActiveViewTypeChanged != null)
			{
				this.ActiveViewTypeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises CurrentTabPageChanged with the old and new values taken from the property change.
		/// </summary>
		protected virtual void OnCurrentTabPageChanged(object oldPage, object newPage)
		{
			if (this.CurrentTabPageChanged != null)
			{
				this.CurrentTabPageChanged(this, new CurrentTabPageChangedEventArgs(oldPage, newPage));
			}
		}

		protected virtual void OnCurrentCustomItemTabPageChanged(object oldPage, object newPage)
		{
			if (this.CurrentCustomItemTabPageChanged != null)
			{
				this.CurrentCustomItemTabPageChanged(this, new CurrentTabPageChangedEventArgs(oldPage, newPage));
			}
		}

		/// <summary>
		/// Runs after every change of DisplayedEntity. It keeps the navigation item, the listeners,
		/// the dirty flag and the preview control in step with the new entity.
		/// </summary>
		protected virtual void OnDisplayedEntityChanged()
		{
			// When the change does not come from a navigation selection, the navigation item
			// owning the entity's type is selected. The coerce callback can still refuse that
			// switch.
			if (!m_isSelectingNavigationBarItem)
			{
				IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(DisplayedEntity);
				if (entity != null)
				{
					ConfigToolNavigationBarItem navigationBarItem = GetNavigationBarItem(entity.Type);
					if (navigationBarItem != null)
					{
						InternallySelectNavigationBarItem(navigationBarItem);
					}
				}
			}
			// During an internal navigation selection, listeners are notified only when the
			// display is cleared to Guid.Empty.
			if (!m_isSelectingNavigationBarItem || DisplayedEntity == Guid.Empty)
			{
				if (this.DisplayedEntityChanged != null)
				{
					this.DisplayedEntityChanged(null, EventArgs.Empty);
				}
			}
			// Clearing the display drops the dirty state. The three commands are invalidated
			// because their evaluators read IsConfigurationDirty or DisplayedEntity.
			if (DisplayedEntity == Guid.Empty && IsConfigurationDirty)
			{
				IsConfigurationDirty = false;
				base.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Commit);
				base.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Rollback);
				base.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ShowVideoPreview);
			}
			// The preview follows the new entity, and the preview control is closed and released
			// when it cannot show that entity.
			if (PreviewControl != null)
			{
				if (PreviewControl.CanPreview(DisplayedEntity))
				{
					PreviewControl.Preview(DisplayedEntity);
				}
				else
				{
					ClosePreviewControl();
				}
			}
		}

		/// <summary>
		/// While partitions are shown, the partition view stays active and a new default view type
		/// is only stored.
		/// </summary>
		private void OnDefaultViewTypeChanged()
		{
			if (!IsShowPartitionsEnabled)
			{
				ActiveViewType = DefaultViewType;
			}
		}

		/// <summary>
		/// Passes the page's activation state on to the current tab page.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			if (CurrentTabPage != null)
			{
				CurrentTabPage.IsActive = base.IsActive;
			}
		}

		private void OnIsShowPartitionsEnabledChanged()
		{
			if (IsShowPartitionsEnabledChanged != null)
			{
				IsShowPartitionsEnabledChanged(this, EventArgs.Empty);
			}
			// The event is raised first, then the view type is chosen. For example, enabling
			// partitions makes PartitionViewType active, which may be null.
			ActiveViewType = ((!IsShowPartitionsEnabled) ? DefaultViewType : PartitionViewType);
		}

		/// <summary>
		/// Resets the custom items and role types on every change. Entity types and view types are
		/// replaced only when the new item is non-null, so a null item keeps the previous ones.
		/// </summary>
		protected virtual void OnNavigationBarItemChanged()
		{
			CustomItem = null;
			m_customItems.Clear();
			RoleTypes.Clear();
			ConfigToolNavigationBarItem navigationBarItem = NavigationBarItem;
			if (navigationBarItem != null)
			{
				m_entityTypes.Clear();
				if (navigationBarItem.EntityTypes != null)
				{
					m_entityTypes.AddRange(navigationBarItem.EntityTypes);
				}
				if (navigationBarItem.SubItems != null)
				{
					foreach (Lantedor.Windows.Controls.NavigationBarItem subItem in navigationBarItem.SubItems)
					{
						m_customItems.Add(subItem);
					}
				}
				m_roleTypes.Clear();
				if (navigationBarItem.Roles != null)
				{
					m_roleTypes.AddRange(navigationBarItem.Roles);
				}
				// Setting the view types triggers their change callbacks, which may update
				// ActiveViewType depending on IsShowPartitionsEnabled.
				DefaultViewType = navigationBarItem.DefaultViewType;
				PartitionViewType = navigationBarItem.PartitionViewType;
				// Requests an asynchronous refresh that clears both the selection and the filter.
				RefreshBrowser();
				// A lone sub-item is selected automatically. With zero or several sub-items, none
				// is selected.
				if (m_customItems.Count == 1)
				{
					CustomItem = m_customItems[0];
				}
				// The active monitor is flagged dirty only once the page is initialized and the
				// workspace has an active monitor.
				if (base.IsInitialized && base.Workspace != null && base.Workspace.ActiveMonitor != null)
				{
					base.Workspace.ActiveMonitor.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Mirror of OnDefaultViewTypeChanged: a new partition view type becomes active only while
		/// partitions are shown.
		/// </summary>
		private void OnPartitionViewTypeChanged()
		{
			if (IsShowPartitionsEnabled)
			{
				ActiveViewType = PartitionViewType;
			}
		}

		protected void OnRefreshRequired(RefreshRequiredEventArgs e)
		{
			if (RefreshRequired != null)
			{
				RefreshRequired(this, e);
			}
		}

		/// <summary>
		/// Enables Commit exactly while the page is dirty. Handled stops other handlers from
		/// deciding.
		/// </summary>
		private void OnCommitCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
		{
			args.CanExecute = IsConfigurationDirty;
			args.Handled = true;
		}

		private void OnCommitCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
		{
			Commit();
			args.Handled = true;
		}

		/// <summary>
		/// Forwards the deleter's result with the page as sender.
		/// </summary>
		private void OnDeleteCompleted(object sender, DeleteCompletedEventArgs e)
		{
			if (this.DeleteCompleted != null)
			{
				this.DeleteCompleted(this, e);
			}
		}

		/// <summary>
		/// After a failed proxy update during deletion, the display is cleared, pending tab page
		/// edits are rolled back and selection listeners are told, with null event args.
		/// </summary>
		private void OnDeleterUpdateFailed(object sender, EventArgs e)
		{
			DisplayEntity(Guid.Empty);
			Rollback();
			if (this.SelectedEntitiesChanged != null)
			{
				this.SelectedEntitiesChanged(this, null);
			}
		}

		/// <summary>
		/// Keeps a cancel set by another listener. Otherwise the log-off is cancelled unless
		/// EndModifications returns true, so cancel (null) or a failed save (false) both block it.
		/// </summary>
		private void OnProxyLoggingOff(object sender, LoggingOffEventArgs e)
		{
			if (!e.Cancel)
			{
				e.Cancel = !EndModifications().GetValueOrDefault();
			}
		}

		/// <summary>
		/// The clear is queued on the page's Dispatcher, so it runs on that thread after this
		/// handler returns.
		/// </summary>
		private void OnProxyLogOff(object sender, LoggedOffEventArgs e)
		{
			Action method = delegate
			{
				DisplayEntity(Guid.Empty);
			};
			base.Dispatcher.BeginInvoke(method);
		}

		/// <summary>
		/// Only enables the command for a displayed camera when the Diagnostic option
		/// ShowCameraPreview is true and the user has AllowVideo on it. In every other case the
		/// args stay unhandled.
		/// </summary>
		private void OnCommandShowVideoEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
		{
			Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera entity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(DisplayedEntity);
			if (entity != null)
			{
				// A missing Diagnostic container counts as disabled. The ShowCameraPreview value
				// is cast directly to bool.
				bool isPreviewEnabled = base.Workspace.Options["Diagnostic"] != null && (bool)((IDependencyPropertyContainer)base.Workspace.Options["Diagnostic"])["ShowCameraPreview"];
				bool hasVideoPrivilege = base.Workspace.Privileges.HasPrivilege(DisplayedEntity, Privilege.AllowVideo);
				if (isPreviewEnabled && hasVideoPrivilege)
				{
					args.CanExecute = true;
					args.Handled = true;
				}
			}
		}

		private void OnPreviewControlClosed(object sender, EventArgs e)
		{
			ClosePreviewControl();
		}

		/// <summary>
		/// Creates the preview control lazily from IVideoService. Bottom-right alignment with a
		/// 42-unit bottom margin places it above the page's lower edge.
		/// </summary>
		private void OnCommandShowVideoExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
		{
			bool isPreviewEnabled = base.Workspace.Options["Diagnostic"] != null && (bool)((IDependencyPropertyContainer)base.Workspace.Options["Diagnostic"])["ShowCameraPreview"];
			if (isPreviewEnabled)
			{
				Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera entity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(DisplayedEntity);
				if (entity != null)
				{
					if (PreviewControl == null)
					{
						IVideoService service = base.Workspace.Services.Get<IVideoService>();
						if (service != null)
						{
							FrameworkElement frameworkElement = service.GetPreviewControl() as FrameworkElement;
							if (frameworkElement != null)
							{
								frameworkElement.VerticalAlignment = VerticalAlignment.Bottom;
								frameworkElement.HorizontalAlignment = HorizontalAlignment.Right;
								frameworkElement.Margin = new Thickness(0.0, 0.0, 0.0, 42.0);
								// The element returned by the service must implement
								// IEntityPreviewControl, or this cast throws.
								PreviewControl = (IEntityPreviewControl)frameworkElement;
								PreviewControl.Initialize(base.Workspace);
								PreviewControl.Closed += OnPreviewControlClosed;
							}
						}
					}
					if (PreviewControl != null)
					{
						PreviewControl.Preview(DisplayedEntity);
					}
					// Marked handled for any displayed camera, even when no preview control could
					// be created.
					args.Handled = true;
				}
			}
		}

		private void OnRollbackCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
		{
			args.CanExecute = IsConfigurationDirty;
			args.Handled = true;
		}

		private void OnRollbackCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
		{
			Rollback();
			args.Handled = true;
		}

		/// <summary>
		/// Adds a checkable toggle bound two-way to IsShowPartitionsEnabled, followed by a
		/// separator. It adds them only when the selected item has a partition view type, at least
		/// one root partition exists and the listed feature is available.
		/// </summary>
		public void BuildConfigurationPageContextMenu(IList items, IList<Guid> selectedEntities)
		{
			if (PartitionViewType != null)
			{
				bool isPartitionAvailable = Proxy.EntityManager.SystemConfiguration.RootPartitions.Count > 0 && FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" });
				if (isPartitionAvailable)
				{
					MenuItem menuItem = new MenuItem();
					menuItem.Header = TLanguage.GetString(10864);
					menuItem.IsCheckable = true;
					// InputGestureText is display text on a WPF MenuItem and binds no key by
					// itself.
					menuItem.InputGestureText = "F4";
					Binding binding = new Binding
					{
						Source = this,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath(IsShowPartitionsEnabledProperty.Name, new object[0])
					};
					menuItem.SetBinding(MenuItem.IsCheckedProperty, binding);
					items.Add(menuItem);
					Separator separator = new Separator();
					separator.Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"];
					items.Add(separator);
				}
			}
		}

		/// <summary>
		/// Returns true without prompting for an empty list. The first entity without Operate
		/// access shows a denial and returns false, and a shared partition asks for confirmation
		/// once per call.
		/// </summary>
		public bool CanAlterEntitiesInPartition(Guid currentUserGuid, IList<IBOEntity> entities, IBOPartition partition, bool insert)
		{
			bool sharedPartitionConfirmed = false;
			foreach (IBOEntity entity in entities)
			{
				if (Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Operate, entity.EntityGuid))
				{
					if (partition.Shared && !sharedPartitionConfirmed)
					{
						string message = TLanguage.GetString(7819);
						if (insert)
						{
							// On insert, a camera gets a different confirmation text from other
							// types. The text is chosen by the first entity that triggers the
							// prompt.
							message = TLanguage.GetString(entity.Type == EntityType.Camera ? 10827 : 7818);
						}
						string yesText = TLanguage.GetString(3381);
						// Yes is the default button. Only an explicit No aborts, and any other
						// result counts as confirmation.
						EmoMessageBoxResult emoMessageBoxResult = EmoMessageBox.Show(message, string.Empty, yesText, TLanguage.GetString(18), EmoMessageBoxImage.Question, EmoMessageBoxInput.Yes);
						EmoMessageBoxInput input = emoMessageBoxResult.Input;
						if (input == EmoMessageBoxInput.No)
						{
							return false;
						}
						sharedPartitionConfirmed = true;
					}
					continue;
				}
				string deniedMessage = TLanguage.GetString(2338);
				string caption = TLanguage.GetString(19);
				EmoMessageBox.Show(deniedMessage, string.Empty, caption, EmoMessageBoxImage.Exclamation);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Requires a logged-on proxy. Pages whose selected navigation item includes doors allow
		/// deletion only for administrators, and the deleter decides the rest.
		/// </summary>
		public bool CanDeleteSelectedEntities()
		{
			if (Proxy != null && ((IConnectionHandler)Proxy).IsLoggedOn)
			{
				bool isAdministrator = Proxy.IsAdministrator;
				if (m_entityTypes.Contains(EntityType.Door) && !isAdministrator)
				{
					return false;
				}
				// The selection is copied so the deleter works on a snapshot that later selection
				// changes do not alter.
				return Deleter.CanDeleteEntities(new List<EntityItem>(SelectedItems), IsShowPartitionsEnabled);
			}
			return false;
		}

		/// <summary>
		/// Commits through the current tab page. Proxy errors go to EntityConfigurationHelper, and
		/// any other error is shown in a message box.
		/// </summary>
		public void Commit()
		{
			IConfigurationTabPage currentTabPage = CurrentTabPage;
			if (currentTabPage != null)
			{
				try
				{
					((ICommittableControl)currentTabPage).CommitConfiguration();
				}
				catch (DirectoryProxyException ex)
				{
					EntityConfigurationHelper.HandleProxyException(ex, currentTabPage);
				}
				catch (Exception exception)
				{
					EmoMessageBox.Show(exception.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
				}
			}
		}

		/// <summary>
		/// Searches the sub-items of every navigation item. Each sub-item's Content is cast to
		/// TaskCustomItem, so content of another type throws.
		/// </summary>
		public bool ContainsCustomItem(Lantedor.Synergis.Common.Interfaces.Pages.TaskCustomItem customItem)
		{
			foreach (ConfigToolNavigationBarItem navigationBarItem in NavigationBarItems)
			{
				if (navigationBarItem.SubItems != null)
				{
					foreach (Lantedor.Windows.Controls.NavigationBarItem subItem in navigationBarItem.SubItems)
					{
						if ((Lantedor.Synergis.Common.Interfaces.Pages.TaskCustomItem)subItem.Content == customItem)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Deletion only proceeds once pending edits end with true. Cancel (null) or a failed save
		/// returns false.
		/// </summary>
		public bool DeleteSelectedEntities()
		{
			if (SelectedItems != null && EndModifications() == true)
			{
				return Deleter.DeleteEntities(new List<EntityItem>(SelectedItems), IsShowPartitionsEnabled);
			}
			return false;
		}

		/// <summary>
		/// Clears CustomItem first, so it stays null when no sub-item matches. The first match
		/// selects its parent navigation item and then the sub-item.
		/// </summary>
		public void DisplayCustomItem(Lantedor.Synergis.Common.Interfaces.Pages.TaskCustomItem customItem)
		{
			CustomItem = null;
			foreach (ConfigToolNavigationBarItem navigationBarItem in NavigationBarItems)
			{
				if (navigationBarItem.SubItems == null)
				{
					continue;
				}
				foreach (Lantedor.Windows.Controls.NavigationBarItem subItem in navigationBarItem.SubItems)
				{
					if ((Lantedor.Synergis.Common.Interfaces.Pages.TaskCustomItem)subItem.Content == customItem)
					{
						NavigationBarItem = navigationBarItem;
						CustomItem = subItem;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Ignores nested calls while an update is in progress. A partition entity switches to the
		/// partition view before DisplayedEntity is set, so the browser can show it.
		/// </summary>
		public virtual void DisplayEntity(Guid entity)
		{
			if (!m_isUpadatingDisplayedEntity)
			{
				m_isUpadatingDisplayedEntity = true;
				try
				{
					IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(entity);
					if (partition != null)
					{
						SwitchToPartitionView();
					}
					DisplayedEntity = entity;
				}
				finally
				{
					m_isUpadatingDisplayedEntity = false;
				}
			}
		}

		/// <summary>
		/// Returns true when nothing is pending or the tab page entity is null or deleted. Save
		/// returns the commit result, Discard returns the rollback result, and Cancel focuses the
		/// tab page and returns null. Callers treat null as an explicit cancel.
		/// </summary>
		public virtual bool? EndModifications()
		{
			IConfigurationTabPage currentTabPage = CurrentTabPage;
			if (currentTabPage != null && ((ICommittableControl)currentTabPage).HasConfigurationChanged)
			{
				IBOEntity entity = currentTabPage.Entity;
				if (entity != null && !entity.Deleted)
				{
					string arg = (currentTabPage.Entity == null) ? string.Empty : currentTabPage.Entity.Name;
					string message = string.Format(TLanguage.GetString(200), arg);
					string saveText = TLanguage.GetString(17);
					string discardText = TLanguage.GetString(3380);
					string cancelText = TLanguage.GetString(18);
					EmoMessageBoxResult emoMessageBoxResult = EmoMessageBox.Show(message, string.Empty, saveText, discardText, cancelText, EmoMessageBoxImage.Warning, EmoMessageBoxInput.Yes);
					// If the session ended while the dialog was open, nothing is saved or
					// discarded and false is returned.
					if (currentTabPage == null || !((IConnectionHandler)Proxy).IsLoggedOn)
					{
						return false;
					}
					switch (emoMessageBoxResult.Input)
					{
					case EmoMessageBoxInput.Yes:
						try
						{
							// Commit failures fall through to the return false below, so callers
							// keep their current state.
							return ((ICommittableControl)currentTabPage).CommitConfiguration(true);
						}
						catch (DirectoryProxyException ex)
						{
							EntityConfigurationHelper.HandleProxyException(ex, currentTabPage);
						}
						catch (Exception ex)
						{
							// Any other commit failure is shown to the user and the method falls
							// through to return false, so callers keep the current state.
							string errorMessage = $"Exception occured while commiting the changes: {ex.Message}";
							EmoMessageBox.Show(ex.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
						}
						return false;
					case EmoMessageBoxInput.No:
						return ((ICommittableControl)currentTabPage).RollbackConfiguration();
					default:
						currentTabPage.BringToFocus();
						return null;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Prefers the selected item when it matches. An Area matches any item that supports
		/// partitions, so an Area reselects the current item first if it qualifies.
		/// </summary>
		public ConfigToolNavigationBarItem GetNavigationBarItem(EntityType entityType)
		{
			if (NavigationBarItem != null)
			{
				if (((ICollection<EntityType>)NavigationBarItem.EntityTypes).Contains(entityType) || (entityType == EntityType.Area && NavigationBarItem.SupportsPartitions))
				{
					return NavigationBarItem;
				}
			}
			foreach (ConfigToolNavigationBarItem navigationItem in m_navigationItems)
			{
				if (((ICollection<EntityType>)navigationItem.EntityTypes).Contains(entityType) || (entityType == EntityType.Area && navigationItem.SupportsPartitions))
				{
					return navigationItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first item whose SubTask equals the given value, or null when none does.
		/// </summary>
		public ConfigToolNavigationBarItem GetNavigationBarItem(SubTask subTask)
		{
			ConfigToolNavigationBarItem result = null;
			foreach (ConfigToolNavigationBarItem navigationItem in m_navigationItems)
			{
				if (navigationItem.SubTask is SubTask && (SubTask)navigationItem.SubTask == subTask)
				{
					result = navigationItem;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Proxy handlers are attached before navigation items are built. Building the items
		/// assigns NavigationBarItem and runs its change callbacks.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			SubscribeProxy();
			BuildNavigationBarItems();
		}

		public bool IsEntitySupported(Guid entityGuid)
		{
			return IsEntitySupported(Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid));
		}

		/// <summary>
		/// Checks run in order: Area with partition support, then roles by master role type, then
		/// the attribute. A role outside SupportedRoleTypes is rejected even if the attribute would
		/// accept it.
		/// </summary>
		public bool IsEntitySupported(IBOEntity entity)
		{
			if (entity != null)
			{
				if (entity.Type == EntityType.Area && SupportsPartitions)
				{
					return true;
				}
				if (entity.Type == EntityType.Role)
				{
					if (SupportedRoleTypes.Contains(entity.Owners.MasterRoleType))
					{
						return true;
					}
					return false;
				}
				ConfigurationPageAttribute configurationPageAttribute = GetConfigurationPageAttribute();
				if (configurationPageAttribute != null)
				{
					return configurationPageAttribute.Supports(entity);
				}
			}
			return false;
		}

		/// <summary>
		/// Area is also accepted when partitions are supported, even if it is missing from the
		/// attribute's entity types.
		/// </summary>
		public bool IsEntityTypeSupported(EntityType entityType)
		{
			if (!((ICollection<EntityType>)SupportedEntityTypes).Contains(entityType))
			{
				if (entityType == EntityType.Area)
				{
					return SupportsPartitions;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps the role guid to its ExternalSystemType before checking it against the attribute's
		/// role list.
		/// </summary>
		public bool IsRoleTypeSupported(Guid roleType)
		{
			ExternalSystemType externalSystemType = Define.RoleGuids.GetExternalSystemType(roleType);
			return SupportedRoleTypes.Contains(externalSystemType);
		}

		public void RefreshBrowser()
		{
			RefreshBrowser(true, true, true);
		}

		public void RefreshBrowser(bool async, bool clearSelection, bool clearFilter)
		{
			OnRefreshRequired(new RefreshRequiredEventArgs(async, clearSelection, clearFilter));
		}

		/// <summary>
		/// Raises LoadConfiguration for the current DisplayedEntity, which may be Guid.Empty.
		/// </summary>
		public void ReloadEntity()
		{
			LoadConfig(DisplayedEntity);
		}

		public void RenameSelectedEntity()
		{
			if (RenameSelectedEntityRequested != null)
			{
				RenameSelectedEntityRequested(this, new EventArgs());
			}
		}

		public void Rollback()
		{
			IConfigurationTabPage currentTabPage = CurrentTabPage;
			if (currentTabPage != null)
			{
				try
				{
					((ICommittableControl)currentTabPage).RollbackConfiguration();
				}
				catch (Exception ex)
				{
					string errorMessage = $"Exception occured while reverting the changes: {ex.Message}";
				}
			}
		}

		/// <summary>
		/// All SelectSubTask overloads go through InternallySelectNavigationBarItem, so the
		/// resulting selection changes do not reselect a navigation item. Unknown types or
		/// sub-tasks are ignored.
		/// </summary>
		public void SelectSubTask(EntityType entityType)
		{
			ConfigToolNavigationBarItem navigationBarItem = GetNavigationBarItem(entityType);
			if (navigationBarItem != null)
			{
				InternallySelectNavigationBarItem(navigationBarItem);
			}
		}

		public void SelectSubTask(Lantedor.Synergis.Common.Interfaces.Tasks.SubTask subTask)
		{
			ConfigToolNavigationBarItem navigationBarItem = GetNavigationBarItem(subTask);
			if (navigationBarItem != null)
			{
				InternallySelectNavigationBarItem(navigationBarItem);
			}
		}

		/// <summary>
		/// A Tag that is neither a SubTask nor an EntityType does nothing.
		/// </summary>
		public void SelectSubTask(ISubTaskExtension subTaskExtension)
		{
			if (subTaskExtension.Tag is SubTask)
			{
				SelectSubTask((SubTask)subTaskExtension.Tag);
			}
			else if (subTaskExtension.Tag is EntityType)
			{
				SelectSubTask((EntityType)subTaskExtension.Tag);
			}
		}

		/// <summary>
		/// Registers evaluate and execute handlers for the three workspace commands handled by this
		/// page.
		/// </summary>
		protected override void AddCommandHandlers()
		{
			AddCommandHandler(WorkspaceCommands.Commit, OnCommitCommandEvaluated, OnCommitCommandExecuted);
			AddCommandHandler(WorkspaceCommands.Rollback, OnRollbackCommandEvaluated, OnRollbackCommandExecuted);
			AddCommandHandler(WorkspaceCommands.ShowVideoPreview, OnCommandShowVideoEvaluated, OnCommandShowVideoExecuted);
		}

		protected void AddNavigationBarItem(ConfigToolNavigationBarItem item)
		{
			m_navigationItems.Add(item);
		}

		protected ConfigToolNavigationBarItem AddNavigationBarItem(EntityType entityType)
		{
			ConfigToolNavigationBarItem configToolNavigationBarItem = new ConfigToolNavigationBarItem(entityType);
			m_navigationItems.Add(configToolNavigationBarItem);
			return configToolNavigationBarItem;
		}

		/// <summary>
		/// Expects PreviewControl to be non-null. It unhooks the Closed handler before disposing so
		/// the handler cannot run on a disposed control.
		/// </summary>
		private void ClosePreviewControl()
		{
			PreviewControl.Closed -= OnPreviewControlClosed;
			PreviewControl.Dispose();
			PreviewControl = null;
		}

		/// <summary>
		/// Chooses the item kind in order: exactly one entity attribute gives an entity or role
		/// item, exactly one custom-item attribute gives a custom item list, and otherwise a role
		/// item is built from the page attribute. The result is always added.
		/// </summary>
		protected ConfigToolNavigationBarItem AddNavigationBarItem(ConfigurationPageAttribute configPageAttribute, SubTask subTask)
		{
			ConfigToolNavigationBarItem configToolNavigationBarItem = null;
			SubTaskEntitiesAttribute[] entitiesAttributes = subTask.GetFieldAttributes<SubTaskEntitiesAttribute>();
			if (entitiesAttributes.Count() == 1)
			{
				SubTaskEntitiesAttribute subTaskEntitiesAttribute = entitiesAttributes.Single();
				// Role attributes convert each ExternalSystemType to its role guid and use the
				// role browser and role partition views.
				if (subTaskEntitiesAttribute is SubTaskRoleAttribute)
				{
					SubTaskRoleAttribute subTaskRoleAttribute = (SubTaskRoleAttribute)subTaskEntitiesAttribute;
					List<Guid> list = new List<Guid>();
					foreach (ExternalSystemType roleType in subTaskRoleAttribute.RoleTypes)
					{
						list.Add(Define.RoleGuids.GetRoleType(roleType));
					}
					configToolNavigationBarItem = new ConfigToolNavigationBarItem((IEntityTypeCollection)new EntityTypeCollection(subTaskEntitiesAttribute.EntityTypes), list, typeof(EntityBrowserRoleView), typeof(EntityBrowserRolePartitionView), subTask);
				}
				else
				{
					// Other entity attributes get their view types from the virtual
					// GetDefaultViewType and GetPartitionViewType hooks, which return null unless
					// a subclass overrides them.
					configToolNavigationBarItem = new ConfigToolNavigationBarItem(subTaskEntitiesAttribute.EntityTypes, GetDefaultViewType(subTask), GetPartitionViewType(subTask), subTask);
				}
			}
			if (configToolNavigationBarItem == null)
			{
				SubTaskCustomItemAttribute[] customItemAttributes = subTask.GetFieldAttributes<SubTaskCustomItemAttribute>();
				if (customItemAttributes.Count() == 1)
				{
					IList<Lantedor.Windows.Controls.NavigationBarItem> subItems = new List<Lantedor.Windows.Controls.NavigationBarItem>();
					SubTaskCustomItemAttribute customItemAttribute = customItemAttributes.Single();
					foreach (Lantedor.Synergis.Common.Interfaces.Pages.TaskCustomItem customItem in customItemAttribute.CustomItems)
					{
						// Every custom item is visible by default. An admin attribute limits it to
						// administrators, or to partition administrators when
						// AccessAllowedToPartitionAdmin is set.
						bool flag = true;
						AccessReservedToAdminAttribute[] adminAttributes = customItem.GetFieldAttributes<AccessReservedToAdminAttribute>();
						if (adminAttributes.Count() == 1)
						{
							AccessReservedToAdminAttribute adminAttribute = adminAttributes.Single();
							flag = (adminAttribute.AccessAllowedToPartitionAdmin ? ((IBOPrivilegedEntity)Proxy.EntityManager.CurrentUser).IsPartitionAdmin() : Proxy.IsAdministrator);
						}
						if (flag)
						{
							// Each feature attribute must be available. The first unavailable one
							// hides the item.
							FeatureAvailabilityAttribute[] featureAttributes = customItem.GetFieldAttributes<FeatureAvailabilityAttribute>();
							foreach (FeatureAvailabilityAttribute featureAvailabilityAttribute in featureAttributes)
							{
								if (!FeatureAvailabilityManager.Instance.IsAvailable(featureAvailabilityAttribute.Features))
								{
									flag = false;
									break;
								}
							}
						}
						if (flag)
						{
							subItems.Add(new ConfigToolNavigationBarItem(customItem));
						}
					}
					// Created even when every custom item was filtered out, which gives a
					// navigation item with an empty sub-item list.
					configToolNavigationBarItem = new ConfigToolNavigationBarItem(subTask, subItems);
				}
			}
			if (configToolNavigationBarItem == null)
			{
				List<Guid> roleGuids = new List<Guid>();
				foreach (ExternalSystemType supportedRoleType in configPageAttribute.SupportedRoleTypes)
				{
					roleGuids.Add(Define.RoleGuids.GetRoleType(supportedRoleType));
				}
				configToolNavigationBarItem = new ConfigToolNavigationBarItem(configPageAttribute.SupportedEntityTypes, roleGuids, typeof(EntityBrowserRoleView), typeof(EntityBrowserRolePartitionView), subTask);
			}
			AddNavigationBarItem(configToolNavigationBarItem);
			return configToolNavigationBarItem;
		}

		/// <summary>
		/// The default name is captured after the base resources are applied, so it is the resolved
		/// resource name.
		/// </summary>
		protected override void ApplyDefaultResources()
		{
			base.ApplyDefaultResources();
			m_defaultName = base.Name;
		}

		/// <summary>
		/// Only stores the sub-task. Selection happens later, in BuildNavigationBarItems.
		/// </summary>
		protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
		{
			base.ApplySerializationData(data);
			ConfigurationPageSerializationData configurationPageSerializationData = data as ConfigurationPageSerializationData;
			if (configurationPageSerializationData != null)
			{
				m_taskToSelect = configurationPageSerializationData.SelectedSubTask;
			}
		}

		/// <summary>
		/// Each SubTask item is selected as soon as it is added, so the last one stays selected
		/// unless the restored task matches an item or nothing was restored. In the second case the
		/// first item is selected instead.
		/// </summary>
		protected virtual void BuildNavigationBarItems()
		{
			object[] customAttributes = GetType().GetCustomAttributes(typeof(ConfigurationPageAttribute), true);
			if (customAttributes.Length == 1)
			{
				ConfigurationPageAttribute configurationPageAttribute = customAttributes[0] as ConfigurationPageAttribute;
				if (configurationPageAttribute != null)
				{
					IList<object> availableSubTasks = configurationPageAttribute.GetAvailableSubTasks();
					foreach (object item in availableSubTasks)
					{
						if (item is EntityType)
						{
							EntityType entityType = (EntityType)item;
							// The Role type gets a dedicated item holding all roles from
							// RolesProvider with the virtual and partition member views.
							if (entityType == EntityType.Role)
							{
								ConfigToolNavigationBarItem roleItem = new ConfigToolNavigationBarItem((IEnumerable<EntityType>)new List<EntityType>
								{
									EntityType.Role
								}, Lantedor.RoleManagement.RolesProvider.Roles, typeof(EntityBrowserVirtualView), typeof(EntityBrowserPartitionMembersView), EntityType.Role);
								AddNavigationBarItem(roleItem);
							}
							else
							{
								AddNavigationBarItem(entityType);
							}
						}
						else if (item is SubTask)
						{
							SubTask subTask = (SubTask)item;
							NavigationBarItem = AddNavigationBarItem(configurationPageAttribute, subTask);
						}
					}
				}
			}
			// With no items nothing is selected, and m_taskToSelect is left as it was.
			if (NavigationBarItems.Count <= 0)
			{
				return;
			}
			if (m_taskToSelect != null)
			{
				if (m_taskToSelect is EntityType)
				{
					SelectSubTask((EntityType)m_taskToSelect);
				}
				else if (m_taskToSelect is SubTask)
				{
					SelectSubTask((SubTask)m_taskToSelect);
				}
				m_taskToSelect = null;
			}
			else
			{
				NavigationBarItem = NavigationBarItems[0];
			}
		}

		/// <summary>
		/// Builds a plain sub-item with the given content, header text and image.
		/// </summary>
		protected Lantedor.Windows.Controls.NavigationBarItem CreateNavigationBarItem(object content, ImageSource image, string text)
		{
			return new Lantedor.Windows.Controls.NavigationBarItem
			{
				Content = content,
				Header = text,
				Image = image
			};
		}

		/// <summary>
		/// Returns the cached view when it exists. Otherwise it builds the view type matching the
		/// feature flag and passes it this page and ShowTopPane.
		/// </summary>
		protected override UIElement CreateView()
		{
			if (m_view != null)
			{
				return m_view;
			}
			if (FeatureAvailabilityManager.IsSecurityCenterCompact)
			{
				m_view = new SimpleConfigurationPageView();
				((SimpleConfigurationPageView)m_view).Initialize(base.Workspace, this);
				((SimpleConfigurationPageView)m_view).ShowTopPane = ShowTopPane;
			}
			else
			{
				m_view = new ConfigurationPageView();
				((ConfigurationPageView)m_view).Initialize(base.Workspace, this);
				((ConfigurationPageView)m_view).ShowTopPane = ShowTopPane;
			}
			return m_view;
		}

		/// <summary>
		/// Saves the selected item's SubTask, which may be an EntityType or a SubTask, as the
		/// KnownType attributes below allow.
		/// </summary>
		protected override void FillSerializationData(PageLayoutBaseSerializationData data)
		{
			base.FillSerializationData(data);
			ConfigurationPageSerializationData configurationPageSerializationData = data as ConfigurationPageSerializationData;
			if (configurationPageSerializationData != null && NavigationBarItem != null)
			{
				configurationPageSerializationData.SelectedSubTask = NavigationBarItem.SubTask;
			}
		}

		/// <summary>
		/// Returns null when the enum value has no EnumerationAttribute.
		/// </summary>
		protected BitmapImage GetEntityTypeImage(EntityType type)
		{
			EnumerationAttribute enumerationAttribute = type.GetEnumerationAttribute();
			if (enumerationAttribute != null)
			{
				return ImageProvider.GetImageSource(enumerationAttribute.LargeImage);
			}
			return null;
		}

		protected string GetEntityTypeText(EntityType type)
		{
			return TLanguage.GetString(Define.GlobalTypes.GetEntityDefinition(type).PluralNameUpperCaseResourceID);
		}

		protected virtual Type GetDefaultViewType(SubTask subTask)
		{
			return null;
		}

		protected virtual Type GetPartitionViewType(SubTask subTask)
		{
			return null;
		}

		/// <summary>
		/// Returns true only when the user chose Cancel in EndModifications. A failed save, which
		/// returns false, still returns false here.
		/// </summary>
		protected override bool OnClosing()
		{
			return !EndModifications().HasValue;
		}

		/// <summary>
		/// Once a default name is known, every proposed name is replaced by it.
		/// </summary>
		protected override string OnNameCoerceValue(string proposedName)
		{
			if (!string.IsNullOrEmpty(m_defaultName))
			{
				return m_defaultName;
			}
			return proposedName;
		}

		protected bool RemoveNavigationBarItem(ConfigToolNavigationBarItem item)
		{
			return m_navigationItems.Remove(item);
		}

		/// <summary>
		/// Removes the first item whose entity types include the given type. Returns false when no
		/// item matches.
		/// </summary>
		protected bool RemoveNavigationBarItem(EntityType entityType)
		{
			ConfigToolNavigationBarItem item = null;
			foreach (ConfigToolNavigationBarItem navigationItem in m_navigationItems)
			{
				foreach (EntityType itemEntityType in navigationItem.EntityTypes)
				{
					if (itemEntityType == entityType)
					{
						item = navigationItem;
						break;
					}
				}
				if (item != null)
				{
					break;
				}
			}
			return item != null && m_navigationItems.Remove(item);
		}

		/// <summary>
		/// Returns null when the attribute is missing or appears more than once.
		/// </summary>
		private ConfigurationPageAttribute GetConfigurationPageAttribute()
		{
			object[] customAttributes = GetType().GetCustomAttributes(typeof(ConfigurationPageAttribute), true);
			if (customAttributes.Length == 1)
			{
				return customAttributes[0] as ConfigurationPageAttribute;
			}
			return null;
		}

		/// <summary>
		/// The finally block resets the flag even if the assignment or its callbacks throw.
		/// </summary>
		private void InternallySelectNavigationBarItem(ConfigToolNavigationBarItem item)
		{
			try
			{
				m_isSelectingNavigationBarItem = true;
				NavigationBarItem = item;
			}
			finally
			{
				m_isSelectingNavigationBarItem = false;
			}
		}

		private void LoadConfig(Guid entity)
		{
			if (LoadConfiguration != null)
			{
				LoadConfiguration(this, new LoadConfigurationEventArgs(entity));
			}
		}

		/// <summary>
		/// Keeps the current item when the user cancels or a save fails. In that case assigning
		/// NavigationBarItem leaves it unchanged.
		/// </summary>
		private ConfigToolNavigationBarItem OnNavigationBarItemCoerceValue(ConfigToolNavigationBarItem newValue)
		{
			if (!EndModifications().GetValueOrDefault())
			{
				return NavigationBarItem;
			}
			return newValue;
		}

		/// <summary>
		/// Replaces both selection lists and notifies listeners before the display is updated.
		/// </summary>
		private void SetSelectedItems(IEnumerable<BrowserItem> items)
		{
			m_selectedEntities.Clear();
			m_selectedItems.Clear();
			if (items != null)
			{
				foreach (BrowserItem item in items)
				{
					m_selectedEntities.Add(item.Guid);
					m_selectedItems.Add(item);
				}
			}
			if (SelectedEntitiesChanged != null)
			{
				SelectedEntitiesChanged(this, EventArgs.Empty);
			}
			// During an internal navigation selection, the display is only cleared when the new
			// selection is empty, and it is otherwise left as it is.
			if (m_isSelectingNavigationBarItem)
			{
				if (items == null || items.Count() == 0)
				{
					DisplayEntity(Guid.Empty);
				}
				return;
			}
			// Displays the shared guid of the selection. For example, [A, A] displays A, while [A,
			// B] or an empty selection displays Guid.Empty.
			Guid guid = Guid.Empty;
			foreach (Guid selectedEntity in m_selectedEntities)
			{
				if (guid == Guid.Empty)
				{
					guid = selectedEntity;
				}
				else if (selectedEntity != guid)
				{
					guid = Guid.Empty;
					break;
				}
			}
			DisplayEntity(guid);
		}

		/// <summary>
		/// Paired with UnsubscribeProxy in Dispose. Both do nothing when the workspace has no
		/// proxy.
		/// </summary>
		private void SubscribeProxy()
		{
			if (Proxy != null)
			{
				((ITodoRemoveFromProxy)Proxy).LoggingOff += OnProxyLoggingOff;
				((ITodoRemoveFromProxy)Proxy).LoggedOff += OnProxyLogOff;
			}
		}

		/// <summary>
		/// Expects DefaultViewType to be non-null when partitions are off. It turns partitions on
		/// only when the default view cannot already show partitions.
		/// </summary>
		private void SwitchToPartitionView()
		{
			if (!IsShowPartitionsEnabled && (!DefaultViewType.IsSubclassOf(typeof(EntityBrowserPartitionView)) && !(DefaultViewType == typeof(EntityBrowserPartitionView))))
			{
				IsShowPartitionsEnabled = true;
			}
		}

		private void UnsubscribeProxy()
		{
			if (Proxy != null)
			{
				((ITodoRemoveFromProxy)Proxy).LoggingOff -= OnProxyLoggingOff;
				((ITodoRemoveFromProxy)Proxy).LoggedOff -= OnProxyLogOff;
			}
		}

		/// <summary>
		/// Serialized layout data for this page. The KnownType attributes let the data contract
		/// serializer round-trip the two SelectedSubTask types.
		/// </summary>
		[DataContract(Name = "ConfigurationPageSerializationData")]
		[KnownType(typeof(EntityType))]
		[KnownType(typeof(SubTask))]
		protected class ConfigurationPageSerializationData : PageLayoutBaseSerializationData
		{
			[DataMember(Name = "SelectedSubTask")]
			public object SelectedSubTask
			{
				get;
				set;
			}
		}
	}
}
