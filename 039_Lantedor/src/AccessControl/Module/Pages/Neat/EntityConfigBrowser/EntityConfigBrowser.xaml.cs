/*
 * Lists the entities of one type (unit, door or cardholder) under a header row of columns. It
 * builds a configuration control only when a row's expander is opened, and passes search,
 * selection, delete, "show more" and sort actions to a presenter. Initialize must be called after
 * construction. It stores the workspace and proxy, sets up the presenter with the entity type,
 * then builds the header from the matching header type's column list and picks the first sortable
 * column as the initial sort. Config controls built on expansion are kept so that Dispose can
 * release them together with the presenter. EntityConfigColumn pairs a header text with an
 * optional sort property and a grid column definition.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Unit;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Workspace.Commands;
using Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Door;
using Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Cardholder;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
    /// <summary>
    /// A column for the entity config browser.
    /// </summary>
    public class EntityConfigColumn
    {
        /// <summary>
        /// The header displayed for this column
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// The property that will be used to sort entities when this column is selected. Can be null if the column is not sortable.
        /// </summary>
        public string SortingProperty { get; private set; }

        /// <summary>
        /// The column definition that will be added to the config browser row
        /// </summary>
        public ColumnDefinition Definition { get; private set; }

        /// <summary>
        /// EntityConfigColumn
        /// </summary>
        public EntityConfigColumn(string displayName, string sortingProperty, ColumnDefinition definition)
        {
            DisplayName = displayName;
            // A null or empty sorting property keeps the column out of SortableColumns when
            // InitializeColumns runs.
            SortingProperty = sortingProperty;
            // InitializeColumns adds this exact definition to the header grid, at the same index
            // as the column's header text.
            Definition = definition;
        }
    }

    /// <summary>
    /// EntityConfigBrowser
    /// </summary>
    public partial class EntityConfigBrowser : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="SortedColumn"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortedColumnProperty =
            DependencyProperty.Register("SortedColumn", typeof(EntityConfigColumn), typeof(EntityConfigBrowser), new PropertyMetadata(null));

        #endregion

        #region Properties

        /// <summary>
        /// Sorted column
        /// </summary>
        public EntityConfigColumn SortedColumn
        {
            // InitializeColumns sets this to the first sortable column, and
            // OnSortByComboSelectionChanged reads it to choose the sort property.
            get { return (EntityConfigColumn)GetValue(SortedColumnProperty); }
            set { SetValue(SortedColumnProperty, value); }
        }

        /// <summary>
        /// Presenter
        /// </summary>
        public EntityConfigBrowserPresenter Presenter { get; private set; }

        /// <summary>
        /// Datastore proxy
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Workspace
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// List of columns the user can sort by
        /// </summary>
        public ObservableCollection<EntityConfigColumn> SortableColumns { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Holds every config control built in OnExpanderExpanded. Controls detached when
        /// OnExpanderLoaded clears an expander stay in this list until Dispose releases them.
        /// </summary>
        List<EntityConfigControl> m_configControlList = new List<EntityConfigControl>();

        #endregion

        #region Constructor

        /// <summary>
        /// EntityConfigBrowser
        /// </summary>
        public EntityConfigBrowser()
        {
            // The presenter is created before InitializeComponent, so Presenter is non-null while
            // the XAML loads, even though it gets its workspace only later in Initialize.
            Presenter = new EntityConfigBrowserPresenter();
            SortableColumns = new ObservableCollection<EntityConfigColumn>();
            InitializeComponent();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // After the first call the list is empty and Presenter is null, so a repeated Dispose
            // does nothing more.
            foreach (EntityConfigControl configControl in m_configControlList)
            {
                configControl.Dispose();
            }
            m_configControlList.Clear();

            if (Presenter != null)
            {
                Presenter.Dispose();
                Presenter = null;
            }
        }

        #endregion

        #region UI Events

        /// <summary>
        /// OnExpanderExpanded
        /// </summary>
        void OnExpanderExpanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used rather than sender, so the handler works on the expander that
            // actually raised Expanded.
            var expander = e.OriginalSource as Expander;
            // Sometimes expander is null (not a framework element)
            if (expander != null && expander.Content == null)
            {
                // Content is null only on first expansion or after OnExpanderLoaded cleared it. A
                // row that is expanded again keeps and reuses its existing control.
                var item = expander.DataContext as EntityConfigItem;
                if (item != null)
                {
                    try
                    {
                        // The AppStarting cursor is shown while the control is built and
                        // initialized on the UI thread.
                        Mouse.SetCursor(Cursors.AppStarting);

                        var configControl = new EntityConfigControl();
                        // This needs Workspace and Presenter.EntityType, so this browser's
                        // Initialize must already have run.
                        configControl.Initialize(Workspace, Presenter.EntityType, item.Entity);
                        // The control is tracked here so that Dispose can release it even after it
                        // leaves the expander.
                        m_configControlList.Add(configControl);
                        expander.Content = configControl;
                    }
                    finally
                    {
                        // The arrow cursor comes back through the dispatcher at Loaded priority,
                        // after pending render work for the new content. Because it sits in the
                        // finally block, it is queued even if Initialize throws.
                        Dispatcher.BeginInvoke(new Action(() => { Mouse.SetCursor(Cursors.Arrow); }), DispatcherPriority.Loaded);
                    }
                }
            }
        }

        /// <summary>
        /// OnExpanderLoaded
        /// </summary>
        void OnExpanderLoaded(object sender, RoutedEventArgs e)
        {
            // An expander that loads while expanded is collapsed and emptied. Its next expansion
            // then passes the Content == null check and builds a control for its current
            // DataContext.
            var expander = e.OriginalSource as Expander;
            // Sometimes expander is null (not a framework element)
            if (expander != null && expander.IsExpanded)
            {
                // Contract expander whenever loaded
                expander.IsExpanded = false;

                // Clear content
                expander.Content = null;
            }
        }

        /// <summary>
        /// OnSearchRequested
        /// </summary>
        void OnSearchRequested(object sender, EventArgs e)
        {
            // Search, selection and list actions go to the presenter; this control keeps no entity
            // list of its own.
            Presenter.RefreshSearch();
        }

        /// <summary>
        /// OnCheckBoxChecked
        /// </summary>
        void OnCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // Each check refreshes the presenter's command state.
            Presenter.RefreshCommands();
        }

        /// <summary>
        /// OnDeleteClick
        /// </summary>
        void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            Presenter.DeleteSelectedEntities();
        }

        /// <summary>
        /// OnShowMoreClick
        /// </summary>
        void OnShowMoreClick(object sender, RoutedEventArgs e)
        {
            Presenter.ShowMore();
        }

        /// <summary>
        /// OnAddClick
        /// </summary>
        void OnAddClick(object sender, RoutedEventArgs e)
        {
            // Cardholders are created through the configuration service's wizard in a modal
            // dialog. Every other type opens a ConfigurationPopup initialized with a null entity.
            if (Presenter.EntityType == EntityType.Cardholder)
            {
                // The cast requires Workspace to also implement Lantedor.Workspace.IWorkspace. If
                // the service is not found, nothing opens.
                var configurationService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IConfigurationService>();
                if (configurationService != null)
                {
                    // Launch dialog
                    using (var dialog = new WizardDialog(configurationService.CreateEntityWizard(EntityType.Cardholder)))
                    {
                        // The dialog is initialized with the workspace before ShowDialog and is
                        // disposed by the using block once it closes.
                        dialog.Initialize(Workspace);
                        ((Lantedor.Platform.Windows.Controls.Wizards.WizardDialog)dialog).ShowDialog();
                    }
                }
            }
            else
            {
                ConfigurationPopup wizard = new ConfigurationPopup();
                wizard.CloseOnBorderClick = false;
                // The popup gets the presenter's entity type, so it opens for the same type this
                // browser lists.
                wizard.Initialize(this.Workspace, Presenter.EntityType, null);
                ((Lantedor.Windows.Controls.ModalPopup)wizard).Show();
            }
        }

        /// <summary>
        /// OnDiscoverClick
        /// </summary>
        void OnDiscoverClick(object sender, RoutedEventArgs e)
        {
            ((Lantedor.Workspace.Commands.ICommandManager)Workspace.CommandManager).ExecuteCommand(WorkspaceCommands.LaunchUnitDiscoveryTool);
        }

        /// <summary>
        /// OnImportClick
        /// </summary>
        void OnImportClick(object sender, RoutedEventArgs e)
        {
            ((Lantedor.Workspace.Commands.ICommandManager)Workspace.CommandManager).ExecuteCommand(WorkspaceCommands.LaunchImportTool);
        }

        /// <summary>
        /// OnSortByComboSelectionChanged
        /// </summary>
        void OnSortByComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is sorted while no column is selected, for example when the entity type had
            // no sortable column.
            if (SortedColumn != null)
            {
                Presenter.Sort(SortedColumn.SortingProperty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize(IWorkspace workspace, EntityType entityType)
        {
            // This must run once before the handlers are used, since they read Workspace and
            // Presenter.EntityType.
            Workspace = workspace;
            Proxy = Workspace.Proxy;

            // The presenter must be initialized before InitializeColumns, which switches on
            // Presenter.EntityType and calls Sort.
            Presenter.Initialize(workspace, entityType);

            InitializeColumns();
        }

        #endregion

        #region Private methods

        void InitializeColumns()
        {
            // Any entity type other than the three handled keeps this empty list, so no header,
            // sortable column or sort is set up.
            var columns = new List<EntityConfigColumn>();
            switch (Presenter.EntityType)
            {
                case EntityType.Unit:
                    columns = UnitConfigHeader.Columns;
                    break;

                case EntityType.Door:
                    columns = DoorConfigHeader.Columns;
                    break;

                case EntityType.Cardholder:
                    columns = CardholderConfigHeader.Columns;
                    break;
            }

            // columnIndex places each header text in the grid column whose definition was just
            // added.
            int columnIndex = 0;
            foreach (var column in columns)
            {
                m_gridHeader.ColumnDefinitions.Add(column.Definition);

                var text = new TextBlock
                {
                    Text = column.DisplayName
                };
                // Each header text takes the index of its own definition; for example, the third
                // column's text goes into grid column 2.
                text.SetValue(Grid.ColumnProperty, columnIndex);
                text.HorizontalAlignment = HorizontalAlignment.Left;
                text.VerticalAlignment = VerticalAlignment.Center;
                // Only the first header is indented, 4 units from the left edge.
                text.Margin = columnIndex == 0 ? new Thickness(4, 0, 0, 0) : new Thickness(0);
                m_gridHeader.Children.Add(text);

                ++columnIndex;

                // Columns without a sorting property still get a header but are left out of the
                // sort choices.
                if (!string.IsNullOrEmpty(column.SortingProperty))
                {
                    SortableColumns.Add(column);
                }
            }

            // The first sortable column becomes the initial sort. For example, with columns A, B
            // and C where only A and C are sortable, A is selected and the presenter sorts by A's
            // property.
            if (SortableColumns.Count > 0)
            {
                SortedColumn = SortableColumns[0];
                Presenter.Sort(SortedColumn.SortingProperty);
            }
        }

        #endregion
    }
}
