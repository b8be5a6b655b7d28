/*
 * Code-behind for a page that lists associated cameras and forwards Add and Delete commands from
 * its list view to a CameraAssociationPagePresenter. Initialize caches the presenter from the base
 * class, and the command handlers do nothing until that has happened.
 */
using Lantedor.Platform.Windows.Controls.Configurations;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    public partial class CameraAssociationPage : ConfigurationSubPageView
    {
        #region Constructors

        public CameraAssociationPage()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Event Handler

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The field stays null until Initialize has run, so commands fired earlier are
            // ignored.
            if (m_presenter != null)
            {
                m_presenter.AddCamera();
            }
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the first selected item is checked, so one selected EntityItem is enough to
            // enable Delete.
            e.CanExecute = m_lvCameras.SelectedItems.Count > 0 && m_lvCameras.SelectedItems[0] is EntityItem;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_presenter != null)
            {
                // The selection is copied into a separate list, so later changes to the list
                // view's selection don't alter what is handed to the presenter.
                List<EntityItem> cameras = new List<EntityItem>();

                foreach (EntityItem camera in m_lvCameras.SelectedItems)
                {
                    cameras.Add(camera);
                }

                m_presenter.RemoveCameras(cameras);
            }
        }
        #endregion

        protected override void Initialize()
        {
            base.Initialize();

            // A Presenter of another type makes this cast throw; a null Presenter leaves the field
            // null.
            m_presenter = (CameraAssociationPagePresenter)Presenter;
        }

        #region Variables

        CameraAssociationPagePresenter m_presenter;

        #endregion
    }
}
