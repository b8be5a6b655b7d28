/*
 * Builds and drives the header row of one access control unit in the entity configuration browser.
 * The constructor lays out the grid columns from the static column list. The load handler takes
 * the unit item from the data context, keeps its workspace and starts its update. The click
 * handlers rely on that stored item and workspace: they open a door association popup, a
 * diagnostic dialog or the commands menu, send a reset to the unit, or delete it. Opening the
 * commands menu refreshes the item's command and delete state first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Diagnostics;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Unit
{
    /// <summary>
    /// Interaction logic for UnitConfigHeader.xaml
    /// </summary>
    public partial class UnitConfigHeader
    {
        #region Static properties

        /// <summary>
        /// Gets the columns defintion
        /// </summary>
        /// <value>
        /// The columns.
        /// </value>
        public static List<EntityConfigColumn> Columns
        {
            get
            {
                // Each read builds a new list of six new column definitions, so every header gets
                // its own objects; a WPF ColumnDefinition can belong to only one grid. The unit
                // name and door association columns stretch (star width, at least 250 pixels), the
                // IP, MAC and status columns are 100 pixels and the last is 25.
                return new List<EntityConfigColumn>()
                {
                    new EntityConfigColumn("Unit", "Name", new ColumnDefinition(){Width = new GridLength(1, GridUnitType.Star), MinWidth = 250.0}),
                    new EntityConfigColumn("IP", "Ip", new ColumnDefinition(){Width = new GridLength(100, GridUnitType.Pixel)}),
                    new EntityConfigColumn("MAC", "", new ColumnDefinition(){Width = new GridLength(100, GridUnitType.Pixel)}),
                    new EntityConfigColumn("Door association", "", new ColumnDefinition(){Width = new GridLength(1, GridUnitType.Star), MinWidth = 250.0}),
                    new EntityConfigColumn("Status", "RunningState", new ColumnDefinition(){Width = new GridLength(100, GridUnitType.Pixel)}),
                    new EntityConfigColumn("", "", new ColumnDefinition(){Width = new GridLength(25, GridUnitType.Pixel)}),
                };
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the entity item.
        /// </summary>
        /// <value>
        /// The entity item.
        /// </value>
        public UnitItem UnitItem { get; private set; }

        public IWorkspace Workspace { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitConfigHeader"/> class.
        /// </summary>
        public UnitConfigHeader()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates m_mainGrid.
            InitializeColumns();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Only the first load binds the item. Later loads keep it and do not call Update
            // again.
            if (UnitItem == null)
            {
                UnitItem = this.DataContext as UnitItem;
                if (UnitItem != null)
                {
                    Workspace = UnitItem.Workspace;
                    UnitItem.Update();
                }
            }

            // Gives the commands menu the header's data context, so its bindings resolve against
            // the same item.
            m_menuCommands.DataContext = DataContext;
        }

        private void OnAssociateDoorClick(object sender, RoutedEventArgs e)
        {
            if (UnitItem == null) return;

            var popup = new ConfigurationPopup();
            popup.Initialize(Workspace, EntityType.Door);
            popup.AdditionalActionText = TLanguage.GetString(67108988);
            // On a successful save, the popup clears its entity and resets the name to the default
            // door name, so the user can create another door without reopening it.
            popup.AdditionalAction = () =>
            {
                if (popup.Save())
                {
                    popup.Entity = null;
                    popup.NameText = Sentinel.DSProxy.Helpers.TEntityHelper.GetEntityDefaultName(EntityType.Door);
                }
            };
            // Links new doors to this unit through its Guid. If the presenter is another type, no
            // unit is preset.
            var presenter = popup.Presenter as DoorConfigurationCtlPresenter;
            if (presenter != null)
            {
                presenter.UnitOrInterface = UnitItem.Guid;
            }

            popup.Show();
            // Marks the click handled so it does not bubble to parent elements.
            e.Handled = true;
        }

        private void OnButtonDiagnoseClick(object sender, RoutedEventArgs e)
        {
            var diagnostic = new EntityDiagnostic();
            diagnostic.Initialize(Workspace, UnitItem.Entity, Dispatcher);
            using (var diagnosticDlg = diagnostic.CreateDiagnosticDialogView())
            {
                diagnosticDlg.ShowDialog();
            }
        }

        private void OnButtonRebootClick(object sender, RoutedEventArgs e)
        {
            var accessControlUnit = UnitItem.Entity as IBOAccessControlUnit;
            if (accessControlUnit != null)
            {
                // The reset is sent between the begin and end calls of one event transaction,
                // using the id the begin call returns.
                var eventTransactionId = Workspace.Proxy.EventManager.BeginEventTransaction();
                accessControlUnit.ThrowResetAction(eventTransactionId);
                Workspace.Proxy.EventManager.EndEventTransaction(eventTransactionId);
            }
        }

        private void OnButtonDeleteClick(object sender, RoutedEventArgs e)
        {
            UnitItem.EntityDeleter.DeleteEntities(new List<EntityItem>() { UnitItem }, false);
        }

        private void OnButtonCommandsClick(object sender, RoutedEventArgs e)
        {
            m_menuCommands.PlacementTarget = sender as UIElement;
            m_menuCommands.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            m_menuCommands.IsOpen = true;
        }

        private void OnMenuCommandsOpened(object sender, RoutedEventArgs e)
        {
            // Refreshing on open makes CanReboot and the delete state reflect the current
            // privileges and running state.
            UnitItem.RefreshCommands();
            UnitItem.RefreshCanDelete();
        }


        private void InitializeColumns()
        {
            // Reads Columns once, so the grid receives definitions that belong to no other grid.
            foreach (var column in Columns)
            {
                m_mainGrid.ColumnDefinitions.Add(column.Definition);
            }
        }
    }
}
