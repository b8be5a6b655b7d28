/*
 * Fills an entity browser's context menu. After Initialize stores the workspace and its proxy,
 * AddMenuItems appends items in a fixed order: contextual items and an optional secure-entity
 * toggle from AddCustomMenuItems, a Display command in touch mode, sort choices, an
 * offline-entities toggle, Refresh, and Locate on map. Most items bind their checked state or
 * visibility to the target element, so the menu follows the browser's current state. The
 * secure-entity toggle moves one entity between the root partition and the restricted partition
 * through OnMenuCovertClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Windows.Controls.Taskbar;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents the provider that creates entity browser's pop-up menu items
    /// </summary>
    public class EntityBrowserDefaultMenuProvider : IEntityBrowserMenuProvider
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowserDefaultMenuProvider"/> class
        /// </summary>
        public EntityBrowserDefaultMenuProvider()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Must run before AddMenuItems or AddCustomMenuItems, which read Workspace.Services and
        /// Proxy. Until then both properties are null.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Populate the context menu items
        /// </summary>
        /// <param name="items">list of menu items for the context menu</param>
        /// <param name="selectedEntities">Can be the selected entity in browser or tile(s) in content tile view</param>
        /// <param name="target">the parent EntityBrowser</param>
        /// <param name="supportSorting">specifies if sorting should be supported</param>
        /// <param name="addCustom">specifies if it is required to add custom entity menus</param>
        public virtual void AddMenuItems(IList items, IList<Guid> selectedEntities, UIElement target, bool supportSorting, bool addCustom)
        {
            //add custom entity menu
            bool customMenusAdded = addCustom && AddCustomMenuItems(items, selectedEntities, target);

            //add common entity browser management menu
            if(customMenusAdded)
            {
                // The separator follows custom items only when at least one of them is visible,
                // because AddCustomMenuItems reports visibility, not mere presence. With addCustom
                // false that call is skipped entirely.
                var separator = new Separator()
                {
                    Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"]
                };
                items.Add(separator);
            }

            // add Display secondary content / Locate on map menu commands
            IContent content = null;
            Guid sourceEntity = Guid.Empty;
            // Content for Display and the entity for Locate on map are taken only when the content
            // builder service exists and the target is an EntityBrowser. Otherwise content stays
            // null and sourceEntity stays Guid.Empty, which later drops the Locate on map item.
            ITileContentBuilderService contentBuilderService = this.Workspace.Services.Get<ITileContentBuilderService>();
            if (contentBuilderService != null)
            {
                EntityBrowser entityBrowser = target as EntityBrowser;

                if (entityBrowser != null)
                {
                    sourceEntity = entityBrowser.SelectedEntity;
                    content = contentBuilderService.Build(entityBrowser.SelectedEntity);
                }
            }

            if (ApplicationSettings.SecuritySuite.Settings.Presentation.UseTouchOptimization)
            {
                var displayContent = new WorkspaceCommandMenuItem();
                displayContent.Initialize(Workspace);
                displayContent.Header = TLanguage.GetString("Display");
                displayContent.CommandId = WorkspaceCommands.DisplayContent;

                bool addSeparator = false;
                // The Display item is added even without content, just without a parameter. Its
                // trailing separator appears only when content was built.
                if (content != null)
                {
                    displayContent.Parameter = content;
                    addSeparator = true;
                }

                items.Add(displayContent);

                if (addSeparator)
                {
                    var separatorSorting = new Separator();
                    separatorSorting.Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"];
                    items.Add(separatorSorting);
                }
            }

            //add sorting entity browser management menu
            if (supportSorting)
            {
                var sortMenu = new MenuItem();
                sortMenu.Header = TLanguage.GetString("SortBy");
                items.Add(sortMenu);

                // Each sort choice binds its check mark two-way to the target's Sorting property
                // through SortingConverter. The sorting value that item stands for is passed as
                // the converter parameter.
                var nameMenuItemBinding = new Binding
                {
                    Converter = new SortingConverter(),
                    ConverterParameter = EntityBrowserSorting.Name,
                    Source = target, //may be null at design-time, in which case the menu will not be visible!
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath("Sorting")
                };

                var sortNameSubMenu = new MenuItem();
                sortNameSubMenu.Header = TLanguage.GetString("Name");
                sortNameSubMenu.IsCheckable = true;
                sortNameSubMenu.SetBinding(MenuItem.IsCheckedProperty, nameMenuItemBinding);
                sortMenu.Items.Add(sortNameSubMenu);

                var entityTypeMenuItemBinding = new Binding
                {
                    Converter = new SortingConverter(),
                    ConverterParameter = EntityBrowserSorting.Type,
                    Source = target, //may be null at design-time, in which case the menu will not be visible!
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath("Sorting")
                };

                var sortTypeSubMenu = new MenuItem();
                sortTypeSubMenu.Header = TLanguage.GetString("Type");
                sortTypeSubMenu.IsCheckable = true;
                sortTypeSubMenu.SetBinding(MenuItem.IsCheckedProperty, entityTypeMenuItemBinding);
                sortMenu.Items.Add(sortTypeSubMenu);
            }

            //Option to show/hide offline entities
            //Not shown for SCCE
            if (!FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                // The check mark follows the target's AreOfflineEntitiesShown two-way. Its
                // visibility follows CanFilterOfflineEntities, so the toggle is hidden when the
                // browser can't filter offline entities.
                MenuItem displayOfflineEntities = new MenuItem();
                displayOfflineEntities.Header = TLanguage.GetString("DisplayOfflineEntities");
                displayOfflineEntities.IsCheckable = true;

                var offlineBinding = new Binding()
                {
                    Source = target, //may be null at design-time, in which case the menu will not be visible!
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath(EntityBrowser.AreOfflineEntitiesShownProperty.Name)
                };
                displayOfflineEntities.SetBinding(MenuItem.IsCheckedProperty, offlineBinding);

                var canFilterOfflineBinding = new Binding()
                {
                    Source = target,
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(EntityBrowser.CanFilterOfflineEntitiesProperty.Name),
                    Converter = new BooleanToVisibilityConverter()
                };
                displayOfflineEntities.SetBinding(FrameworkElement.VisibilityProperty, canFilterOfflineBinding);

                items.Add(displayOfflineEntities);

                var separatorOffline = new Separator();
                separatorOffline.Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"];
                // The separator reuses the toggle's visibility binding, so both disappear together
                // and no lone separator is left behind.
                separatorOffline.SetBinding(FrameworkElement.VisibilityProperty, canFilterOfflineBinding);

                items.Add(separatorOffline);
            }

            // adding refresh
            var refreshMenu = new MenuItem();
            // Refresh is raised as the routed NavigationCommands.Refresh command with the target
            // as command target. The command therefore goes to the browser rather than to
            // whichever element has focus.
            refreshMenu.Header = TLanguage.GetString("Refresh");
            refreshMenu.Command = NavigationCommands.Refresh;
            refreshMenu.CommandTarget = target;
            items.Add(refreshMenu);


            var separatorLocateOnMap = new Separator();
            separatorLocateOnMap.Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"];

            // Binds the Locate on map item's visibility to its own IsEnabled, so the item is
            // hidden instead of greyed out whenever it is disabled.
            var visibilityBinding = new Binding()
            {
                RelativeSource = RelativeSource.Self,
                Path = new PropertyPath("IsEnabled"),
                Converter = new BooleanToVisibilityConverter()
            };

            var locateMeAllEntities = new WorkspaceCommandMenuItem();
            locateMeAllEntities.Initialize(Workspace);
            locateMeAllEntities.Header = TLanguage.GetString("LocateOnmap");
            locateMeAllEntities.CommandId = WorkspaceCommands.LocateMe;
            locateMeAllEntities.SetBinding(MenuItem.VisibilityProperty, visibilityBinding);

            // Locate on map and its separator are added only when an entity was read from an
            // EntityBrowser target. The separator's visibility tracks the item's IsEnabled, so it
            // vanishes along with the item.
            if (sourceEntity != Guid.Empty)
            {
                locateMeAllEntities.Parameter = sourceEntity;
                var menuEnabedBinding = new Binding()
                {
                    Source = locateMeAllEntities,
                    Path = new PropertyPath("IsEnabled"),
                    Converter = new BooleanToVisibilityConverter()
                };

                separatorLocateOnMap.SetBinding(FrameworkElement.VisibilityProperty, menuEnabedBinding);
                items.Add(separatorLocateOnMap);

                items.Add(locateMeAllEntities);
            }
        }

        /// <summary>
        /// Populate the context menu items with entity specific menu
        /// </summary>
        /// <param name="items">list of menu items for the context menu</param>
        /// <param name="selectedEntities">Can be the selected entity in browser or tile(s) in content tile view</param>
        /// <param name="target">the parent EntityBrowser</param>
        /// <returns>a bool to identify if a custom entity menu was added</returns>
        public virtual bool AddCustomMenuItems(IList items, IList<Guid> selectedEntities, UIElement target)
        {
            //regular menu items
            bool menuVisible = false;
            List<MenuItem> customMenuItems = new List<MenuItem>();

            //plugins contextual menus
            var service = Workspace.Services.Get<IContextualActionsService>();

            // Every contextual item from the service is appended, including hidden ones. The
            // return value becomes true as soon as any of them is Visible.
            if (service != null)
            {
                var contextualActionContext = new ContextualActions.EntityBrowserContextualActionContext(target, selectedEntities);
                var contextualMenuItems = service.BuildMenuItems(contextualActionContext);

                foreach (var menuItem in contextualMenuItems)
                {
                    items.Add(menuItem);
                    customMenuItems.Add(menuItem);
                    menuVisible |= menuItem.Visibility == Visibility.Visible;
                }
            }

            #region Add secret menuItem
            // The secure-entity item is offered only to administrators, only when
            // IsSecurityCenterCompact is true, and only for exactly one selected entity. In every
            // other case only the contextual items' visibility is returned.
            if (!Proxy.IsAdministrator || !FeatureAvailabilityManager.IsSecurityCenterCompact || selectedEntities.Count != 1)
            {
                return menuVisible;
            }

            var entityGuid = selectedEntities[0];
            var bOEntity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (bOEntity == null)
            {
                return menuVisible;
            }

            // Both partitions must load; if either is missing, the item is skipped because its
            // checked state can't be computed.
            var rootPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
            var cCRestrictedPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.SCCompactRestrictedPartition);
            if (rootPartition == null || cCRestrictedPartition == null)
            {
                return menuVisible;
            }

            // The entity counts as secured only when it is a child of the restricted partition and
            // not of the root partition. If it is in both, or in neither, the item shows
            // unchecked.
            var isInDefaultRootPartition = ((IBOEntity)rootPartition).Children.Contains(entityGuid);
            var isInHiddenRootPartition = ((IBOEntity)cCRestrictedPartition).Children.Contains(entityGuid);
            var isConvert = !isInDefaultRootPartition && isInHiddenRootPartition; //default is "deny"

            var menuItemCovert = new MenuItem();
            menuItemCovert.Header = TLanguage.GetString("SecureEntity");
            menuItemCovert.IsChecked = isConvert;
            // The click handler reads the Guid from Tag. The item is not checkable, so IsChecked
            // only displays the state and a click does not toggle it.
            menuItemCovert.Tag = selectedEntities[0];
            menuItemCovert.Click += OnMenuCovertClick;

            items.Add(menuItemCovert);
            menuVisible |= menuItemCovert.Visibility == Visibility.Visible;
            #endregion
            return menuVisible;
        }
        #endregion

        #region Private Methods
        private void OnMenuCovertClick(object sender, RoutedEventArgs e)
        {
            // State is recomputed from partition membership at click time rather than read from
            // the check mark, so the move follows what the partitions hold now.
            Guid entityGuid = (Guid)((MenuItem)sender).Tag;
            var rootPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
            var cCRestrictedPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.SCCompactRestrictedPartition);
            if (rootPartition == null || cCRestrictedPartition == null)
            {
                return;
            }

            var isInDefaultRootPartition = ((IBOEntity)rootPartition).Children.Contains(entityGuid);
            var isInHiddenRootPartition = ((IBOEntity)cCRestrictedPartition).Children.Contains(entityGuid);
            var isConvert = !isInDefaultRootPartition && isInHiddenRootPartition; //default is "deny"

            // Example: an entity only in the root partition gives isConvert false, so it is
            // removed from root and added to the restricted partition. A second click then finds
            // it only in the restricted partition and moves it back. An entity in both partitions
            // also takes the else branch.
            if (isConvert)
            {
                ((IBOEntity)rootPartition).AddChild(entityGuid);
                ((IBOEntity)cCRestrictedPartition).RemoveChild(entityGuid);
            }
            else
            {
                ((IBOEntity)rootPartition).RemoveChild(entityGuid);
                ((IBOEntity)cCRestrictedPartition).AddChild(entityGuid);
            }

            // UpdateDS is called once, after both partition changes have been made on the entity
            // objects.
            Proxy.EntityManager.UpdateDS();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets Data Access Proxy
        /// </summary>
        public IDatastoreProxy Proxy
        {
            // Set only by Initialize.
            get;
            private set;
        }

        /// <summary>
        /// Gets current Workspace
        /// </summary>
        public IWorkspace Workspace
        {
            // Set only by Initialize, together with Proxy.
            get;
            private set;
        }

        #endregion
    }
}
