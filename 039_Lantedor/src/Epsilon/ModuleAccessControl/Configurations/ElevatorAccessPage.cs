using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Interaction logic for ElevatorAccessPage.xaml
    /// </summary>
    public partial class ElevatorAccessPage : ConfigurationSubPageView
    {
        #region Fields

        private ElevatorAccessPagePresenter m_presenter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ElevatorAccessPage"/> class.
        /// </summary>
        public ElevatorAccessPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            // The presenter must be cached before the converters are initialized, because they
            // receive it as their source.
            m_presenter = (ElevatorAccessPagePresenter)Presenter;

            InitializeConverters();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initialize Converter
        /// </summary>
        private void InitializeConverters()
        {
            // All three floor converters share one type and differ only by resource key; each must
            // be initialized with the presenter or its bindings have nothing to resolve against.
            var elevatorFloorConverterst = Resources["GuidToElevatorFloorConverter"] as GuidToElevatorFloorConverter;
            if (elevatorFloorConverterst != null)
            {
                elevatorFloorConverterst.Initialize(m_presenter);
            }

            // The key names an icon converter, but the resource is a GuidToElevatorFloorConverter,
            // so the cast matches the declared type.
            var elevatorFloorIconConverter = Resources["GuidToElevatorFloorIconConverter"] as GuidToElevatorFloorConverter;
            if (elevatorFloorIconConverter != null)
            {
                elevatorFloorIconConverter.Initialize(m_presenter);
            }

            var elevatorFloorNameConverter = Resources["GuidToElevatorFloorNameConverter"] as GuidToElevatorFloorConverter;
            if (elevatorFloorNameConverter != null)
            {
                elevatorFloorNameConverter.Initialize(m_presenter);
            }

            // The icon converter takes the workspace rather than the presenter; a missing resource
            // is skipped silently.
            var entityToIconConverter = Resources["EntityToIconConverter"] as WorkspaceConverter;
            entityToIconConverter?.Initialize(Workspace);
        }
        #endregion

        #region Command Handlers

        #region Access Rule

        /// <summary>
        /// Handles the CanExecute event of the AddAccessRuleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandAddAccessRuleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding needs only modify rights on the elevator; no selection is involved.
            e.CanExecute = m_presenter.CanModifyElevator;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the AddAccessRuleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandAddAccessRuleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddAccessRule();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the CanExecute event of the DeleteAccessRuleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteAccessRuleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deleting needs at least one selected rule as well as modify rights, so an empty
            // selection disables the button.
            e.CanExecute = m_listAccessRules.SelectedItems.Count > 0 && m_presenter.CanModifyElevator;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the DeleteAccessRuleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteAccessRuleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Copy the selection first: DeleteAccessRule changes the bound collection, and
            // iterating SelectedItems directly while items leave the list would modify it
            // mid-enumeration and throw or skip entries.
            var itemsToDelete = new List<ElevatorAccessRule>();

            foreach (ElevatorAccessRule item in m_listAccessRules.SelectedItems)
            {
                itemsToDelete.Add(item);
            }

            foreach (ElevatorAccessRule item in itemsToDelete)
            {
                m_presenter.DeleteAccessRule(item);
            }
            e.Handled = true;
        }

        #endregion

        #region Unlock Schedule

        /// <summary>
        /// Handles the CanExecute event of the AddUnlockScheduleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandAddUnlockScheduleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.CanModifyElevator;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the AddUnlockScheduleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandAddUnlockScheduleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddUnlockSchedule();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the CanExecute event of the DeleteUnlockScheduleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteUnlockScheduleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as access rules: at least one selected schedule and modify rights on the
            // elevator.
            e.CanExecute = m_listUnlockSchedules.SelectedItems.Count > 0 && m_presenter.CanModifyElevator;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the DeleteUnlockScheduleCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteUnlockScheduleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Snapshot the selection before deleting for the same reason as with access rules;
            // each DeleteUnlockSchedule call can shrink SelectedItems while it is being walked.
            var itemsToDelete = new List<ElevatorUnlockSchedule>();

            foreach (ElevatorUnlockSchedule item in m_listUnlockSchedules.SelectedItems)
            {
                itemsToDelete.Add(item);
            }

            foreach (ElevatorUnlockSchedule item in itemsToDelete)
            {
                m_presenter.DeleteUnlockSchedule(item);
            }
            e.Handled = true;
        }


        #endregion

        #region GoToPage

        /// <summary>
        /// Handles the CanExecute event of the GoToPageCommand command. This command is used for multiple entity type.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandGoToPageOrCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no toolbar passed as parameter the event is left unhandled, so CanExecute keeps
            // its default of false and routing continues to outer bindings.
            if (e.Parameter == null)
                return;

            var editableListToolbar = e.Parameter as EditableListToolbar;
            if (editableListToolbar != null)
            {
                var listView = editableListToolbar.Content as SortableListView;
                // Navigation needs exactly one selected entry; with zero or several there is no
                // single entity to open, so the command stays disabled.
                e.CanExecute = listView != null && listView.SelectedItems != null && listView.SelectedItems.Count == 1;
            }

            // Marked handled even when the parameter is not an EditableListToolbar, which leaves
            // CanExecute false for that source.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the GoToPageCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandGoToPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // One handler serves both toolbars; the type of the selected item, not the toolbar,
            // decides which entity is opened.
            var editableListToolbar = e.Parameter as EditableListToolbar;
            if (editableListToolbar != null)
            {
                var accessRuleListView = editableListToolbar.Content as SortableListView;
                // Both checks read the same list view, so at most one branch runs for a given
                // selection.
                if (accessRuleListView?.SelectedItem is ElevatorAccessRule)
                {
                    IConfigurationService configuration = Presenter.Workspace.Services.Get<IConfigurationService>();
                    // If the workspace provides no configuration service, nothing is displayed and
                    // no error is raised.
                    configuration?.DisplayEntity((accessRuleListView.SelectedItem as ElevatorAccessRule).Guid);
                }

                var unlockRuleListView = editableListToolbar.Content as SortableListView;
                if (unlockRuleListView?.SelectedItem is ElevatorUnlockSchedule)
                {
                    IConfigurationService configuration = Presenter.Workspace.Services.Get<IConfigurationService>();
                    configuration?.DisplayEntity((unlockRuleListView.SelectedItem as ElevatorUnlockSchedule).Guid);
                }
            }

            e.Handled = true;
        }

        #endregion

        #endregion

        #region Command declaration

        // Elevator management
        public static RoutedUICommand AddAccessRule = new RoutedUICommand("AddAccessRule", "AddAccessRule", typeof(ElevatorAccessPage));
        /// <summary>
        /// The delete commands are also bound on each toolbar so the toolbar can resolve them
        /// locally with the same handlers as the page-level bindings.
        /// </summary>
        public static RoutedUICommand DeleteAccessRule = new RoutedUICommand("DeleteAccessRule", "DeleteAccessRule", typeof(ElevatorAccessPage));

        public static RoutedUICommand AddUnlockSchedule = new RoutedUICommand("AddUnlockSchedule", "AddUnlockSchedule", typeof(ElevatorAccessPage));
        public static RoutedUICommand DeleteUnlockSchedule = new RoutedUICommand("DeleteUnlockSchedule", "DeleteUnlockSchedule", typeof(ElevatorAccessPage));

        #endregion
    }
}
