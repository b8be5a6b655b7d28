/*
 * A view for a CCTV keyboard tray; its bindings read from the CctvKeyboardTray that Initialize
 * sets as the data context.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.VideoSurveillance.Module.Notifications;

namespace Lantedor.Epsilon.ModuleVideo.Notifications
{
    /// <summary>
    /// Interaction logic for CctvKeyboardTrayView.xaml
    /// </summary>
    public partial class CctvKeyboardTrayView : UserControl
    {
        public CctvKeyboardTrayView()
        {
            InitializeComponent();
        }

        public void Initialize(CctvKeyboardTray tray)
        {
            this.DataContext = tray;
        }
    }
}
