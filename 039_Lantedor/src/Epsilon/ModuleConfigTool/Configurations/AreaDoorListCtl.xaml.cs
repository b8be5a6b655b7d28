/*
 * Shows the children of one area through an AreaDoorListPresenter and lets the user add entities
 * from a search dialog, remove selected ones, open a selected entity's page, or swap the sides of
 * a selected perimeter door. Initialize must run before the command handlers, since it supplies
 * the Workspace and Proxy they use, and Area must be set before Refresh loads the list. Changes
 * reported by the presenter and by the add and delete handlers go through OnModified, which marks
 * the control dirty and raises Modified. Dispose unsubscribes from the presenter, disposes it, and
 * leaves the control with no presenter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls.Search;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Themes;
using Lantedor.Windows.Controls;
using EntityImage = Lantedor.Platform.Common.Core.EntityImage;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    #region -- Class AreaDoorListCtl --

    /// <summary>
    /// Interaction logic for AreaDoorListCtl.xaml
    /// </summary>
    public partial class AreaDoorListCtl : UserControl, IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs when the content of this control has been modified
        /// </summary>
        public event EventHandler Modified;

        #endregion Events

        #region Data Members

        /// <summary>
        /// Entity types passed to the search dialog as filters; the constructor adds only Area, and
        /// EntityTypes hands out this same list, so changes made by callers apply to the next Add.
        /// </summary>
        private readonly List<EntityType> m_entityTypes = new List<EntityType>();
        /// <summary>
        /// Rebuilt by each GetFilteredEntities call and read right afterwards by the add handler to
        /// warn about entities it refused.
        /// </summary>
        private readonly IList<IBOEntity> m_rejectedEntities = new List<IBOEntity>();
        /// <summary>
        /// Not readonly because Dispose sets it to null, which is how a second Dispose call is
        /// detected.
        /// </summary>
        private AreaDoorListPresenter m_presenter = new AreaDoorListPresenter();

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaDoorListCtl"/> class.
        /// </summary>
        public AreaDoorListCtl()
        {
            InitializeComponent();

            m_entityTypes.Add(EntityType.Area);
            // The view is bound before Initialize, so it stays empty until Refresh loads an area.
            m_lvItems.ItemsSource = m_presenter.View;
            // Relays the presenter's Modified event to this control's OnModified, so
            // presenter-side edits also set IsDirty.
            SubscribeDataProvider();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <value>The area.</value>
        public Guid Area { get; set; }

        /// <summary>
        /// Gets the entity types.
        /// </summary>
        /// <value>The entity types.</value>
        public List<EntityType> EntityTypes
        {
            get
            {
                return m_entityTypes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </value>
        public bool IsDirty { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Null until Initialize copies it from the workspace; GetFilteredEntities needs it.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // A second call finds a null presenter and does nothing; unsubscribing must come
            // before nulling, because UnsubscribeDataProvider skips a null presenter.
            if (m_presenter != null)
            {
                UnsubscribeDataProvider();
                m_presenter.Dispose();
                m_presenter = null;
            }
        }

        #endregion IDisposable Members

        #region Methods

        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            using (SearchDlg dlg = new SearchDlg(Workspace))
            {
                dlg.AddEntityTypeToFilters(m_entityTypes, true);

                List<Guid> excludedItems = new List<Guid>();
                // Items already listed and the area itself are excluded, so the dialog cannot
                // offer duplicates or the area as its own child.
                foreach (AreaChildItem item in m_presenter.View)
                {
                    excludedItems.Add(item.EntityGuid);
                }

                // Do not show our selft
                excludedItems.Add(m_presenter.Area);

                dlg.SetExcludedItems(excludedItems);

                bool? result = dlg.ShowDialog();

                // ShowDialog returns a nullable bool; a false or null result, as on cancel, skips
                // all handling.
                if (result == true)
                {
                    // This call also refills m_rejectedEntities, so the warning below covers only
                    // the current selection.
                    List<Guid> list = GetFilteredEntities(dlg.SelectedGuidItems);
                    if (list.Count > 0)
                    {
                        m_presenter.AddChildren(list);
                        OnModified();
                    }

                    if (m_rejectedEntities.Count > 0)
                    {
                        // Build list of rejected entity types
                        IList<EntityType> rejectedEntityTypes = new List<EntityType>();
                        // Collapses rejected entities to their distinct types; for example
                        // rejected entities of types Door, Door and Camera give the list Door,
                        // Camera.
                        foreach (IBOEntity entity in m_rejectedEntities)
                        {
                            if (!rejectedEntityTypes.Contains(entity.Type))
                            {
                                rejectedEntityTypes.Add(entity.Type);
                            }
                        }

                        // Build an entity list
                        StringBuilder sb = new StringBuilder();
                        foreach (EntityType entityType in rejectedEntityTypes)
                        {
                            // The first type is appended bare and every later one after ", ", so
                            // Door and Camera become "Door, Camera".
                            if (string.IsNullOrEmpty(sb.ToString()))
                            {
                                sb.Append(entityType);
                            }
                            else
                            {
                                sb.Append(", ");
                                sb.Append(entityType);
                            }
                        }

                        // Show message box
                        string message = string.Format(TLanguage.GetString(5225), sb);
                        EmoMessageBox.Show(TLanguage.GetString(3405), message, TLanguage.GetString(19), EmoMessageBoxImage.Exclamation, null);
                    }
                }
            }

            // Marked handled whether or not the dialog was confirmed.
            e.Handled = true;
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute stays false until the control is loaded; after that, deletion needs an
            // editable control and at least one selected item.
            if (IsLoaded)
            {
                bool isReadOnly = ControlBehavior.GetIsReadOnly(this);
                e.CanExecute = !isReadOnly && m_lvItems.SelectedItems.Count > 0;
            }

            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<Guid> list = new List<Guid>();
            foreach (AreaChildItem item in m_lvItems.SelectedItems)
            {
                list.Add(item.EntityGuid);
            }

            // All selected items are removed in one call by their entity Guids.
            m_presenter.RemoveChildren(list);
            OnModified();

            e.Handled = true;
        }

        private void OnCommandGoToPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Opening a page needs exactly one selected item.
                e.CanExecute = (m_lvItems.SelectedItems.Count == 1);
            }

            e.Handled = true;
        }

        private void OnCommandGoToPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AreaChildItem item = m_lvItems.SelectedItem as AreaChildItem;
            if (item != null)
            {
                var service = Workspace.Services.Get<Lantedor.Synergis.Windows.Data.Interfaces.IConfigurationService>();
                // When the workspace has no configuration service, the command does nothing.
                if (service != null)
                {
                    service.DisplayEntity(item.EntityGuid);
                }
            }

            e.Handled = true;
        }

        private void OnCommandSwapDoorSidesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Swapping is enabled only for a single selected DoorItem on the perimeter; captive
            // doors and other item types leave CanExecute false.
            if (m_lvItems != null && m_lvItems.SelectedItems != null && m_lvItems.SelectedItems.Count == 1)
            {
                DoorItem item = m_lvItems.SelectedItems[0] as DoorItem;
                if (item != null)
                {
                    e.CanExecute = item.IsPerimeter;
                }
            }

            e.Handled = true;
        }

        private void OnCommandSwapDoorSidesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The same conditions are checked again here, so executing the command while they do
            // not hold is ignored; this handler does not call OnModified itself.
            if (m_lvItems != null && m_lvItems.SelectedItems != null && m_lvItems.SelectedItems.Count == 1)
            {
                DoorItem item = m_lvItems.SelectedItems[0] as DoorItem;
                if (item != null && item.IsPerimeter)
                {
                    item.SwapSides();
                }
            }

            e.Handled = true;
        }

        private void OnDataProviderModified(object sender, EventArgs e)
        {
            OnModified();
        }

        private void OnModified()
        {
            // IsDirty has a private setter and this class only ever sets it to true.
            IsDirty = true;

            if (Modified != null)
            {
                Modified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Initializes the specified configuration.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                // Thrown without a parameter name.
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;
            // The presenter gets the proxy before any Refresh; without it the presenter has no
            // proxy to load area children.
            m_presenter.Initialize(Proxy);
            // If the resource is missing or of another type, the converter is left uninitialized;
            // it returns an empty string whenever its Proxy is null.
            AccessPointSideToStringConverter converter = Resources["AccessPointSideToStringConverter"] as AccessPointSideToStringConverter;

            if (converter != null)
            {
                converter.Initialize(workspace);
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // Uses the current Area, which defaults to Guid.Empty if never set.
            m_presenter.Refresh(Area);
        }

        /// <summary>
        /// Updates the size of the perimeters columns.
        /// </summary>
        public void UpdatePerimetersColumnsSize()
        {
            if (m_perimetersGridView != null)
            {
                foreach (GridViewColumn column in m_perimetersGridView.Columns)
                {
                    // HACK: force update of given size
                    if (double.IsNaN(column.Width))
                    {
                        column.Width = column.ActualWidth;
                    }

                    column.Width = double.NaN;
                }
            }
        }

        /// <summary>
        /// Returns the selected Guids this control accepts and records the refused entities in
        /// m_rejectedEntities, which is cleared first.
        /// </summary>
        private List<Guid> GetFilteredEntities(IEnumerable<Guid> entities)
        {
            List<Guid> guidList = new List<Guid>();

            m_rejectedEntities.Clear();
            foreach (Guid guidEntity in entities)
            {
                IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
                // Guids the proxy cannot resolve are dropped without being added to either list.
                if (boEntity != null)
                {
                    // Only filter entities that are synchronized; others are accepted as is
                    if (boEntity.Synchronised)
                    {
                        // Do not accept Area that is not from a Federation
                        if (boEntity is IBOArea)
                        {
                            // A synchronised area is accepted only when it is a federated
                            // directory; otherwise it is rejected.
                            if ((boEntity as Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOArea).IsFederatedDirectory)
                            {
                                guidList.Add(guidEntity);
                            }
                            else
                            {
                                m_rejectedEntities.Add(boEntity);
                            }
                        }
                        else if (boEntity is IBOCamera || boEntity is IBOCashRegister || boEntity is IBOIntrusionArea)
                        {
                            guidList.Add(guidEntity);
                        }
                        else
                        {
                            m_rejectedEntities.Add(boEntity);
                        }
                    }
                    else
                    {
                        // Unsynchronised entities are accepted whatever their type, for example a
                        // local door would be added.
                        guidList.Add(guidEntity);
                    }
                }
            }

            return guidList;
        }

        private void SubscribeDataProvider()
        {
            // The null check lets this run safely from the constructor and skips it once Dispose
            // has cleared the presenter.
            if (m_presenter != null)
            {
                m_presenter.Modified += OnDataProviderModified;
            }
        }

        private void UnsubscribeDataProvider()
        {
            // Matches SubscribeDataProvider so the presenter no longer holds this control's
            // handler; Dispose calls it before releasing the presenter.
            if (m_presenter != null)
            {
                m_presenter.Modified -= OnDataProviderModified;
            }
        }

        #endregion Methods
    }

    #endregion -- Class AreaDoorListCtl --
}
