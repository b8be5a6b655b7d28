/*
 * Provides the camera-control buttons for a video tile: iris, focus and preset buttons each send a
 * PTZ command through the workspace's command manager. Nothing is sent until Initialize supplies a
 * workspace, since every handler first checks for one. Iris and focus commands carry the PTZ speed
 * from the shared settings. Preset buttons use a stopwatch started on mouse down and read on
 * click: a press held longer than 500 ms stores the preset, and a shorter one moves the camera to
 * it.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WorkspaceCommands = Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands;

namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    /// <summary>
    /// Interaction logic for PtzSimpleVideoControl.xaml
    /// </summary>
    public partial class PtzSimpleVideoControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Stays null until Initialize runs; all command handlers skip their work while it is null.
        /// </summary>
        private IWorkspace m_workspace;
        /// <summary>
        /// Shared by OnPresetMouseDown, which starts it, and HandlePresetClick, which stops and
        /// reads it, to time how long a preset button is held.
        /// </summary>
        private Stopwatch m_stopwatch = new Stopwatch();

        #endregion

        #region Constructors

        public PtzSimpleVideoControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Must be called before any button has an effect.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>
        /// Calculates how long the button has been hold.
        /// </summary>
        private bool HasToSetPreset()
        {
            // For example, a 700 ms hold returns true and stores the preset, while 300 ms or
            // exactly 500 ms returns false and moves to it. Resetting here makes the next press
            // start timing from zero.
            long elapsedTime = m_stopwatch.ElapsedMilliseconds;
            m_stopwatch.Reset();
            return elapsedTime > 500;
        }

        private void HandlePresetClick(int presetNumber)
        {
            if (m_workspace != null)
            {
                // Stopping before the read fixes the measured time at the moment of the click.
                m_stopwatch.Stop();

                // The context is only used when storing a preset.
                CommandContext context = new CommandContext(presetNumber);

                if (HasToSetPreset())
                {
                    // CurrentData is cast to ICommandThunk: a null value is passed as null, and
                    // content of any other type makes the cast throw.
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzSetPreset, context, (ICommandThunk)CurrentData);
                }
                else
                {
                    // Moving to a preset sends only the number, as a string.
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzGoToPreset, presetNumber.ToString());
                }
            }
        }

        #endregion

        #region Event Handlers

        private void OnBtnCloseIrisClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                // The speed is read from the settings singleton on each click, so a changed
                // setting applies to the next press.
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzIrisClose, Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed);
            }
        }

        private void OnBtnFocusFarClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzFocusFar, Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed);
            }
        }

        private void OnBtnFocusNearClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzFocusNear, Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed);
            }
        }

        private void OnBtnOpenIrisClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzIrisOpen, Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed);
            }
        }

        /// <summary>
        /// Unlike the start handlers, the stop handlers take MouseButtonEventArgs, so they are
        /// bound to a mouse-button event rather than to Click.
        /// </summary>
        private void OnBtnStopFocusClick(object sender, MouseButtonEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzStopFocus, Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed);
            }
        }

        private void OnBtnStopIrisClick(object sender, MouseButtonEventArgs e)
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzStopIris, Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed);
            }
        }

        private void OnPreset0Click(object sender, RoutedEventArgs e)
        {
            // The eight preset handlers differ only in the preset number, 0 through 7.
            HandlePresetClick(0);
        }

        private void OnPreset1Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(1);
        }

        private void OnPreset2Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(2);
        }

        private void OnPreset3Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(3);
        }

        private void OnPreset4Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(4);
        }

        private void OnPreset5Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(5);
        }

        private void OnPreset6Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(6);
        }

        private void OnPreset7Click(object sender, RoutedEventArgs e)
        {
            HandlePresetClick(7);
        }

        private void OnPresetMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Start does nothing to a running stopwatch. Because HandlePresetClick resets it after
            // each click, a press normally begins timing from zero.
            m_stopwatch.Start();
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// DependencyProperty for CurrentData
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty =
            DependencyProperty.Register("CurrentData", typeof(ITileContent), typeof(PtzSimpleVideoControl), new PropertyMetadata(null));

        /// <summary>
        /// CurrentData
        /// </summary>
        public ITileContent CurrentData
        {
            // Defaults to null until a tile's content is bound.
            get { return (ITileContent)GetValue(CurrentDataProperty); }
            set { SetValue(CurrentDataProperty, value); }
        }
        #endregion
    }
}
