using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.IntrusionDetection.Module.Configurations.IntrusionArea;
using Lantedor.IntrusionDetection.Module.EntityItems;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
    /// <summary>
    /// Interaction logic for IntrusionAreaPropertyPage.xaml
    /// </summary>
    public partial class IntrusionAreaPropertyPage : ConfigurationSubPageView
    {
        #region Private

        #region Members
        IntrusionAreaPropertyPagePresenter m_presenter = null;
        #endregion

        #endregion

        #region Constructors

        public IntrusionAreaPropertyPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// CanExecute event handler for the Add command
        /// </summary>
        void OnCommandAddCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter != null ? m_presenter.CanAddRemoveInputs : false;
            e.Handled = true;
        }

        /// <summary>
        /// The Add button was pressed. Display the assign inputs dialog in order to let
        /// the user choose the input to assign
        /// </summary>
        void OnCommandAddExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Only reachable once CanExecute has reported true, which requires the presenter to be
            // set. The list is materialized before the dialog opens, so the dialog gets a fixed
            // snapshot.
            List<Guid> unassignedInputs = this.m_presenter.GetUnassignedInputs().ToList();
            using (var dialog = new IntrusionAreaAssignInputsDlg(Workspace, unassignedInputs))
            {
                var rslt = dialog.ShowDialog();
                // ShowDialog returns a nullable bool, so only an explicit true counts as
                // confirmation. An empty Guid means no input was chosen and nothing is added.
                if (rslt == true && dialog.Input != Guid.Empty)
                {
                    this.m_presenter.AddDevice(dialog.Input);
                }
            }
        }

        /// <summary>
        /// CanExecute event handler for the Delete command
        /// </summary>
        void OnCommandDeleteCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Remove also needs at least one selected row, unlike Add, which depends only on the
            // presenter.
            e.CanExecute = m_presenter != null && m_presenter.CanAddRemoveInputs && m_lvDevices.SelectedItems.Count > 0;
            e.Handled = true;
        }

        /// <summary>
        /// The Remove button was pressed. Remove the selected devices from the area
        /// </summary>
        void OnCommandDeleteExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Selection can change between the CanExecute check and execution, so an empty
            // selection is handled again here as a no-op.
            if (m_lvDevices.SelectedItems == null || m_lvDevices.SelectedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }

            // OfType silently drops selected rows that are not IntrusionDeviceItem, so the list
            // may hold fewer Guids than there are selected rows.
            var devicesGuids = m_lvDevices.SelectedItems.OfType<IntrusionDeviceItem>().Select(item => item.Guid).ToList();

            m_presenter.RemoveDevices(devicesGuids);

            e.Handled = true;
        }
        #endregion

        #region Methods
        protected override void Initialize()
        {
            base.Initialize();

            // Presenter is only assigned here, so the CanExecute handlers keep both commands
            // disabled until Initialize has run.
            this.m_presenter = (IntrusionAreaPropertyPagePresenter)Presenter;
        }
        #endregion
    }
}
