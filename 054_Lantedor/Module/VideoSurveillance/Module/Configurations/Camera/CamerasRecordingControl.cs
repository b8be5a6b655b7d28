// Written from its callers in 054 (the initial configuration wizard's recording page, whose XAML holds it and binds
// its recording mode and settings). Its plain form: the recording mode, the scheduled archiving modes (added,
// edited and deleted by the page's commands) and, in the detailed form, the folder the archiver records in.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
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

        internal readonly ComboBox m_recordingEnum = new ComboBox { ItemsSource = Enum.GetValues(typeof(RecordingMode)) };
        internal readonly ListView m_lvScheduledArchivingModes = new ListView { MinHeight = 80 };
        private readonly TextBox m_remotePath = new TextBox();
        private readonly StackPanel m_detailedConfig = new StackPanel { Visibility = Visibility.Collapsed };

        public CamerasRecordingControl()
        {
            m_recordingEnum.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(RecordingMode)) { Source = this, Mode = BindingMode.TwoWay });
            var commands = new StackPanel { Orientation = Orientation.Horizontal };
            commands.Children.Add(new Button { Content = "+", Command = ApplicationCommands.New });
            commands.Children.Add(new Button { Content = "-", Command = ApplicationCommands.Delete });
            commands.Children.Add(new Button { Content = "...", Command = ApplicationCommands.Properties });
            m_detailedConfig.Children.Add(m_remotePath);

            var panel = new StackPanel();
            panel.Children.Add(m_recordingEnum);
            panel.Children.Add(m_lvScheduledArchivingModes);
            panel.Children.Add(commands);
            panel.Children.Add(m_detailedConfig);
            Content = panel;
        }

        /// <summary>The scheduled archiving mode selected.</summary>
        public object SelectedItem
        {
            get { return m_lvScheduledArchivingModes.SelectedItem; }
        }

        /// <summary>Shows the folder the archiver records in (the page loads and saves it).</summary>
        public bool ShowDetailedConfig
        {
            get { return m_detailedConfig.Visibility == Visibility.Visible; }
            set { m_detailedConfig.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>The folder the archiver records in.</summary>
        public string RemotePath
        {
            get { return m_remotePath.Text; }
            set { m_remotePath.Text = value; }
        }

        /// <summary>The folder is a full path (a drive or a share) with no character a path refuses.</summary>
        public bool IsPathValid
        {
            get
            {
                string path = RemotePath;
                return !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 &&
                       (path.StartsWith(@"\\", StringComparison.Ordinal) || (path.Length >= 3 && char.IsLetter(path[0]) && path[1] == ':' && path[2] == '\\'));
            }
        }

        public void Initialize(IWorkspace workspace)
        {
        }
    }
}
