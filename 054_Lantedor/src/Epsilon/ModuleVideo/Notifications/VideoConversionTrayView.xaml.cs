/*
 * Displays a VideoConversionTray through data binding. Initialize must run before any click,
 * because a left mouse press calls the stored tray's ShowVideoConversionDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Notifications
{
    /// <summary>
    /// Interaction logic for VideoConversionTrayView.xaml
    /// </summary>
    public partial class VideoConversionTrayView : UserControl
    {
        private VideoConversionTray m_tray;

        public VideoConversionTrayView()
        {
            InitializeComponent();
        }

        void OnMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            m_tray.ShowVideoConversionDialog();
            // Marking the event handled stops it from routing further up the element tree.
            e.Handled = true;
        }


        public void Initialize(VideoConversionTray tray)
        {
            m_tray = tray;
            this.DataContext = tray;
        }
    }
}
