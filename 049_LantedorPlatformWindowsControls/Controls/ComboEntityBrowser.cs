// Written from its users in 054 (the camera, monitor, archiver, server and device pickers of its dialogs and tabs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Picks one entity: a button that shows the chosen entity's name and opens an entity browser of the types
    /// listed; choosing an entity of a selectable type there selects it and closes the browser.
    /// </summary>
    public class ComboEntityBrowser : UserControl, IDisposable, IEntityBrowser
    {
        public static readonly DependencyProperty SelectedEntityProperty = DependencyProperty.Register("SelectedEntity", typeof(Guid), typeof(ComboEntityBrowser),
            new FrameworkPropertyMetadata(Guid.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ComboEntityBrowser)d).OnSelectedEntityChanged()));

        private readonly EntityBrowser m_browser = new EntityBrowser();
        private readonly ToggleButton m_button = new ToggleButton { HorizontalContentAlignment = HorizontalAlignment.Left };
        private readonly Popup m_popup = new Popup { StaysOpen = false, MaxHeight = 400, MinWidth = 250 };
        private IWorkspace m_workspace;
        private bool m_isDisposed;

        public ComboEntityBrowser()
        {
            m_popup.Child = new Border { Child = m_browser, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
            m_popup.PlacementTarget = m_button;
            m_button.Checked += (sender, e) => m_popup.IsOpen = true;
            m_popup.Closed += (sender, e) => m_button.IsChecked = false;
            m_browser.SelectionChanged += OnBrowserSelectionChanged;
            var panel = new Grid();
            panel.Children.Add(m_button);
            panel.Children.Add(m_popup);
            Content = panel;
            ShowSelection();
        }

        /// <summary>Raised when another entity is chosen.</summary>
        public event EventHandler SelectionChanged;

        /// <summary>Raised after the browser's list was filled again.</summary>
        public event EventHandler Refreshed;

        /// <summary>Raised with the query of the browser's search before it is sent, so that it can be constrained.</summary>
        public event EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        /// <summary>Gets the entity types browsed.</summary>
        public EntityTypeCollection EntityTypes => m_browser.EntityTypes;

        /// <summary>Gets the entity types that may be chosen (the others only lead to them).</summary>
        public ObservableCollection<EntityType> SelectableEntityTypes => m_browser.SelectableEntityTypes;

        public Type ViewType
        {
            get { return m_browser.ViewType; }
            set { m_browser.ViewType = value; }
        }

        /// <summary>Gets the sub-types (device kinds, input functions) that may be chosen among the selectable types.</summary>
        public ObservableCollection<byte> SelectableEntitySubTypes => m_browser.SelectableEntitySubTypes;

        /// <summary>Gets the view the browser shows its entities in.</summary>
        public EntityBrowserView Provider => m_browser.Provider;

        /// <summary>Gets or sets whether the user may search the entities by name.</summary>
        public bool IsSearchAllowed { get; set; } = true;

        /// <summary>Entities the browser lists that may not be chosen (039's unit enroller excludes the roles that cannot take a unit).</summary>
        public List<Guid> ExcludedEntities { get; set; } = new List<Guid>();

        public void ClearFilter()
        {
            m_browser.ClearFilter();
        }

        public Guid SelectedEntity
        {
            get { return (Guid)GetValue(SelectedEntityProperty); }
            set { SetValue(SelectedEntityProperty, value); }
        }

        /// <summary>Gets or sets whether no entity is a valid choice.</summary>
        public bool IsEmptyGuidAllowed { get; set; }

        /// <summary>Identifies <see cref="EmptySelectionMessage"/> (039's hardware pages restore its default from its metadata).</summary>
        public static readonly DependencyProperty EmptySelectionMessageProperty = DependencyProperty.Register("EmptySelectionMessage", typeof(string), typeof(ComboEntityBrowser),
            new PropertyMetadata(null, (d, e) => ((ComboEntityBrowser)d).ShowSelection()));

        /// <summary>Gets or sets what the button shows while no entity is chosen.</summary>
        public string EmptySelectionMessage
        {
            get { return (string)GetValue(EmptySelectionMessageProperty); }
            set { SetValue(EmptySelectionMessageProperty, value); }
        }

        /// <summary>Gets or sets whether entities synchronized from another system may be chosen.</summary>
        public bool AllowSynchronizedEntities { get; set; } = true;

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            m_browser.Initialize(workspace);
            ShowSelection();
        }

        public void Refresh()
        {
            m_browser.AutoDetermineMode();
            m_browser.Refresh();
            OnBrowserRefreshed(null);
        }

        /// <summary>Called when the browser's list was filled again.</summary>
        protected virtual void OnBrowserRefreshed(IAsyncResult ar)
        {
            Refreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called when the user cleared the browser's selection.</summary>
        protected virtual void OnBrowserSelectionCleared(object sender, EventArgs e)
        {
        }

        /// <summary>Called when the selected entity changed, before <see cref="SelectionChanged"/> is raised.</summary>
        protected virtual void OnSelectionChanged()
        {
        }

        /// <summary>Lists these entities (those the Directory knows) instead of what a query finds.</summary>
        public void InsertEntities(System.Collections.Generic.IEnumerable<Guid> entities)
        {
            m_browser.InsertEntities(entities);
        }

        /// <summary>Fills the list again and selects this entity.</summary>
        public void Refresh(Guid entity)
        {
            Refresh();
            SelectEntity(entity);
        }

        /// <summary>Chooses the entity; true when it is chosen (039's cardholder group wizard falls back to another when not).</summary>
        public bool SelectEntity(Guid entity)
        {
            SelectedEntity = entity;
            return SelectedEntity == entity;
        }

        /// <summary>Chooses the entity as listed under the partition (039's cardholder wizard gives the one desired partition);
        /// this list shows each entity once, so the entity is chosen wherever it is listed.</summary>
        public bool SelectEntity(Guid entity, Guid partition)
        {
            return SelectEntity(entity);
        }

        /// <summary>Chooses the first entity of the selectable types that the Directory holds.</summary>
        public void SelectFirstEntity()
        {
            var manager = m_workspace?.Proxy?.EntityManager;
            if (manager == null)
                return;
            var types = SelectableEntityTypes.Count > 0 ? SelectableEntityTypes.ToList() : EntityTypes.ToList();
            foreach (EntityType type in types)
            {
                var first = manager.GetEntityList(type).FirstOrDefault();
                if (first != Guid.Empty)
                {
                    SelectedEntity = first;
                    return;
                }
            }
        }

        private void OnBrowserSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Guid chosen = m_browser.SelectedEntity;
            if (chosen == Guid.Empty)
                OnBrowserSelectionCleared(sender, EventArgs.Empty);
            if (chosen == Guid.Empty && !IsEmptyGuidAllowed)
                return;
            if (ExcludedEntities != null && ExcludedEntities.Contains(chosen))
                return;
            if (!AllowSharedEntities && chosen != Guid.Empty && m_workspace?.Proxy?.EntityManager?.GetEntity<IBOEntity>(chosen)?.Shared == true)
                return;
            SelectedEntity = chosen;
            m_popup.IsOpen = false;
        }

        private void OnSelectedEntityChanged()
        {
            ShowSelection();
            OnSelectionChanged();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ShowSelection()
        {
            var manager = m_workspace?.Proxy?.EntityManager;
            IBOEntity entity = manager != null && SelectedEntity != Guid.Empty ? manager.GetEntity<IBOEntity>(SelectedEntity) : null;
            m_button.Content = entity != null ? entity.Name + ExtraTextTag : EmptySelectionMessage;
        }

        public void Dispose()
        {
            if (m_isDisposed)
                return;
            m_isDisposed = true;
            m_browser.SelectionChanged -= OnBrowserSelectionChanged;
            m_browser.Dispose();
        }

        private string m_extraTextTag = string.Empty;

        /// <summary>Text shown after the selected entity's name (039 names a camera's PTZ preset there).</summary>
        public string ExtraTextTag
        {
            get { return m_extraTextTag; }
            set { m_extraTextTag = value ?? string.Empty; ShowSelection(); }
        }

        // Called by 039's cardholder creator, credential wizard and action controls.
        /// <summary>Raised as the list drops down (the cardholder creator fills it again then).</summary>
        public event EventHandler DropDownOpened
        {
            add { m_popup.Opened += value; }
            remove { m_popup.Opened -= value; }
        }

        /// <summary>Gets or sets whether an entity shared with other systems may be chosen.</summary>
        public bool AllowSharedEntities { get; set; } = true;

        /// <summary>Lets the browser choose its view (partitions, tree or flat list) from the entity types it browses.</summary>
        public void AutoDetermineMode()
        {
            m_browser.AutoDetermineMode();
        }

        /// <summary>The loaded items of the drop-down list that show this entity (039's hardware pickers expand them).</summary>
        public IList<BrowserItem> GetItem(Guid entityGuid)
        {
            return m_browser.GetItem(entityGuid);
        }

        /// <summary>The roles whose entities the list browses (039's door control limits it to access managers).</summary>
        public List<Guid> RoleTypes
        {
            get { return m_browser.RoleTypes; }
            // 039's unit wizard gives the list whole.
            set
            {
                m_browser.RoleTypes.Clear();
                if (value != null)
                    m_browser.RoleTypes.AddRange(value);
            }
        }

        /// <summary>Clears the choice (039's remove buttons); the selection events follow as for a user's choice.</summary>
        public void ClearValue()
        {
            SelectedEntity = Guid.Empty;
        }

        /// <summary>Whether the chosen entity may be opened for configuration from the list (039's access rule dialog sets it);
        /// kept only: the list offers no configure command in the checkout.</summary>
        public bool CanConfigure { get; set; }

        /// <summary>The workspace given to <see cref="Initialize"/> (039's camera control prefetches through its proxy).</summary>
        public IWorkspace Workspace => m_workspace;

        /// <summary>The Directory proxy of that workspace (039's interface module pickers look their entities up with it).</summary>
        protected Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => m_workspace?.Proxy;

        // Called by 039's wizards, unit wizard and access troubleshooter.
        /// <summary>The list's item of the chosen entity: the one the user picked, else the first loaded item showing it; null for none.</summary>
        public BrowserItem SelectedItem
        {
            get
            {
                Guid selected = SelectedEntity;
                if (selected == Guid.Empty)
                    return null;
                BrowserItem picked = m_browser.SelectedItems.FirstOrDefault();
                if (picked != null && picked.Guid == selected)
                    return picked;
                return GetItem(selected)?.FirstOrDefault();
            }
        }

        /// <summary>Gets or sets whether the list shows the entities that are offline.</summary>
        public bool AreOfflineEntitiesShown
        {
            get { return m_browser.AreOfflineEntitiesShown; }
            set { m_browser.AreOfflineEntitiesShown = value; }
        }

        /// <summary>Whether the user may narrow the list with a filter of their own (039's access troubleshooter sets it);
        /// kept only: the list offers no such filter in the checkout.</summary>
        public bool IsCustomFilterEnabled { get; set; }
    }
}
