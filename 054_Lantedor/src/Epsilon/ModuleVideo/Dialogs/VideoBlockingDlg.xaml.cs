/*
 * A modal dialog that collects a video-blocking request for a camera. Initialize passes the
 * existing values into the embedded blocking control, and OK copies the user's choices back into
 * read-only properties, converting times to UTC through the workspace time-zone service. Callers
 * read StartTime, EndTime, Duration, BlockingLevel and UserLevel once DialogResult is true. Cancel
 * closes without setting DialogResult.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.ModuleVideo.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>
    /// Interaction logic for VideoBlockingDlg.xaml
    /// </summary>
    public partial class VideoBlockingDlg
    {
        #region Public properties

        public int BlockingLevel
        {
            get;
            private set;
        }

        public TimeSpan Duration
        {
            get;
            private set;
        }

        public DateTime EndTime
        {
            get;
            private set;
        }

        public DateTime StartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// The UserLevel property represents the user level for the custom blocking level.
        /// </summary>
        public int UserLevel
        {
        get;
        private set;
        }

        #endregion

        #region Private fields

        private Guid m_camera = Guid.Empty;

        #endregion

        #region Constructor

        public VideoBlockingDlg()
        {
            InitializeComponent();
        }

        #endregion

        #region Private events

        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Times are converted from the service's own time zone to UTC. The end-time mode decides
        /// which of EndTime and Duration carries meaning. Absolute sets a UTC EndTime and a zero
        /// Duration. Relative sets EndTime to DateTime.MinValue and takes the control's Duration.
        /// Infinite sets EndTime to DateTime.MaxValue. With an unrecognized mode, or with no
        /// registered time-zone service, the properties keep their prior values, but DialogResult
        /// is still set to true.
        /// </summary>
        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            var timeZoneService = Workspace.Services.Get<ITimeZoneService>();

            if (timeZoneService != null)
            {
                StartTime = timeZoneService.ConvertTimeToUTC(m_videoBlockingCtl.StartTime, timeZoneService.TimeZone);
                BlockingLevel = m_videoBlockingCtl.BlockingLevel;
                UserLevel = m_videoBlockingCtl.UserLevel;

                switch (m_videoBlockingCtl.EndTimeType)
                {
                    case EndTimeType.Absolute:
                        var endtime = m_videoBlockingCtl.EndTime;
                        EndTime = timeZoneService.ConvertTimeToUTC(endtime, timeZoneService.TimeZone);
                        Duration = TimeSpan.Zero;
                        break;
                    case EndTimeType.Relative:
                        EndTime = DateTime.MinValue;
                        Duration = m_videoBlockingCtl.Duration;
                        break;
                    case EndTimeType.Infinite:
                        EndTime = DateTime.MaxValue;
                        Duration = TimeSpan.Zero;
                        break;
                    default:
                        break;
                }
            }

            this.DialogResult = true;
            Close();
        }

        #endregion

        #region Public methods

        public void Initialize(IWorkspace workspace, Guid camera, DateTime startTime, DateTime endTime, TimeSpan duration, int blockingLevel, int userLevel)
        {
            // This sets Workspace, which the next lines read and hand to the blocking control, so
            // it must run first.
            Initialize(workspace);
            // A startTime equal to DateTime.MinValue makes the start time non-editable in the
            // control. Any other value leaves it editable.
            m_videoBlockingCtl.IsStartTimeConfigurable = (startTime != DateTime.MinValue);
            m_videoBlockingCtl.Initialize(Workspace, startTime, endTime, duration, blockingLevel, userLevel, camera);

        }

        #endregion
    }
}
