// Written from its callers in 054 (the initial configuration wizard's recording page, whose XAML holds it and binds
// its recording mode and settings).
using System.Windows;
using System.Windows.Controls;
using Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule;

namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public partial class CamerasRecordingControl : UserControl
    {
        public static readonly DependencyProperty RecordingModeProperty =
            DependencyProperty.Register(nameof(RecordingMode), typeof(RecordingMode), typeof(CamerasRecordingControl),
                new FrameworkPropertyMetadata(default(RecordingMode), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty VideoRecordingProperty =
            DependencyProperty.Register(nameof(VideoRecording), typeof(VideoRecordingInfo), typeof(CamerasRecordingControl));

        /// <summary>How the cameras record.</summary>
        public RecordingMode RecordingMode
        {
            get { return (RecordingMode)GetValue(RecordingModeProperty); }
            set { SetValue(RecordingModeProperty, value); }
        }

        /// <summary>The recording settings the cameras get.</summary>
        public VideoRecordingInfo VideoRecording
        {
            get { return (VideoRecordingInfo)GetValue(VideoRecordingProperty); }
            set { SetValue(VideoRecordingProperty, value); }
        }
    }
}
