// Written from its callers in 054 (the motion detection page's editor of one schedule's motion detection; it has no
// XAML in the checkout: its plainest form holds the settings and the unit it was given, shows the first zone as the
// selected one, and raises no edit or calibration events, since nothing is edited in it).
using System;
using System.Linq;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Video;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public partial class MotionDetectionConfigurationCtl : System.Windows.Controls.UserControl, IDisposable
    {
        private IVideoMotion m_videoMotion;

        public event EventHandler MotionDetectionConfigurationChanged;
        public event EventHandler MotionDetectionZoneAdded;
        public event EventHandler MotionDetectionZoneRemoved;
        public event EventHandler<TabSelectionChangedEventArgs> MotionDetectionZoneSelectionChanged;
        public event EventHandler SensitivityCalibrationEnded;
        public event EventHandler<SensitivityCalibrationStartedEventArgs> SensitivityCalibrationStarted;

        public IMotionDetection MotionDetection { get; private set; }
        public MotionDetectionCapabilities Capabilities { get; private set; }
        public MotionDetectionAnalyticsCapabilities AnalyticsCapabilities { get; private set; }
        public int MaximumZoneNumber { get; private set; }
        public uint DefaultSensitivity { get; private set; }
        public bool EncryptionEnabled { get; private set; }

        /// <summary>The zone whose tab is selected: the first one.</summary>
        public IMotionDetectionZone SelectedMotionZone => MotionDetection?.Zones.FirstOrDefault();

        /// <summary>The selected zone's tab; none, since this form shows no zone tabs.</summary>
        public ConfigurationTabItem SelectedMotionZoneTabItem => null;

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The unit's extension, address and login, the encoder's input and codec, and the unit's own configuration
        /// (some makers keep motion detection there).</summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid extensionId, VideoCompressionAlgorithm encoder,
            string userName, string password, string ipAddress, int inputId, string configurationContent, bool encryptionEnabled)
        {
            Workspace = workspace;
            EncryptionEnabled = encryptionEnabled;
        }

        public void UpdateMotionDetection(IMotionDetection motionDetection, MotionDetectionCapabilities capabilities,
            MotionDetectionAnalyticsCapabilities analyticsCapabilities, int maximumZoneNumber, uint defaultSensitivity, bool encryptionEnabled)
        {
            MotionDetection = motionDetection;
            Capabilities = capabilities;
            AnalyticsCapabilities = analyticsCapabilities;
            MaximumZoneNumber = maximumZoneNumber;
            DefaultSensitivity = defaultSensitivity;
            EncryptionEnabled = encryptionEnabled;
        }

        /// <summary>The video motion the calibration measures against.</summary>
        public void SetVideoMotion(IVideoMotion videoMotion)
        {
            m_videoMotion = videoMotion;
        }

        public void StopSensitivityCalibration()
        {
        }

        public void Dispose()
        {
            m_videoMotion = null;
            MotionDetection = null;
            Workspace = null;
        }
    }
}
