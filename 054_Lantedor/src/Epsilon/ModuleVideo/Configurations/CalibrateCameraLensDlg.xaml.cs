/*
 * Shows a caller-supplied user control for configuring a camera lens inside a dialog, and reports
 * whether the user confirmed through DialogResult, which the OK and Cancel handlers set.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    using System.Windows;
    using System.Windows.Controls;
    using Lantedor.Platform.Windows.Controls;

    /// <summary>
    /// Interaction logic for CalibrateCameraLensDlg.xaml
    /// </summary>
    public partial class CalibrateCameraLensDlg : OnlineWindow
    {
        /// <summary>
        /// Registered with no change callback and a default of null, so the dialog itself does not
        /// react when a new control is assigned.
        /// </summary>
        public static readonly DependencyProperty CameraLensConfigControlProperty = DependencyProperty.Register("CameraLensConfigControl",
            typeof(UserControl), typeof(CalibrateCameraLensDlg), new UIPropertyMetadata((PropertyChangedCallback)null));

        public CalibrateCameraLensDlg()
        {
            InitializeComponent();
        }

        public UserControl CameraLensConfigControl
        {
            get
            {
                return (UserControl)GetValue(CameraLensConfigControlProperty);
            }
            set
            {
                SetValue(CameraLensConfigControlProperty, value);
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog closes it and
            // becomes the value ShowDialog returns.
            DialogResult = false;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
