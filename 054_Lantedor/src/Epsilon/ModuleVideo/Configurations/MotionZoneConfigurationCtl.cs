/*
 * Edits the motion detection zones of a video device in a WPF user control: the user draws a block
 * mask over live video, sets on and off thresholds, sensitivity and the events raised for the
 * selected zone, and can test one or all zones for motion. The host passes a workspace through
 * Initialize, a video surface through SetVideoMotion, and the detection configuration and its
 * capability flags through setters. It then loads a zone with UpdateMotionDetectionZone. Edits are
 * written straight into MotionZone and reported through MotionDetectionZoneChanged. A private
 * preview mode decides which mask is shown and whether live detection runs. MotionDetected results
 * fill per-zone test items kept in the same order as the configuration's zones.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.HealthMonitoring.Client;
using Lantedor.Platform.Common.Res;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Video.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Video;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Windows.Controls;
using Lantedor.Epsilon.ModuleVideo.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Interaction logic for MotionZoneConfigurationCtl.xaml
    /// </summary>
    public partial class MotionZoneConfigurationCtl : UserControl, IDisposable
    {
        /// <summary>
        /// Set while UpdateCustomEvents fills and preselects the two event combo boxes. The
        /// selection handlers then still store the chosen ids in MotionZone, but they do not raise
        /// MotionDetectionZoneChanged for that selection made in code.
        /// </summary>
        private bool m_isInitializingEventList;

        #region Private Fields
        /// <summary>
        /// Flag set given through the Capabilities setter. CheckMotionDetectionCapabilities tests
        /// single bits of it with masks to turn editing features on or off.
        /// </summary>
        private MotionDetectionCapabilities m_capabilities;
        /// <summary>
        /// True only inside UpdateMotionDetectionZone. While it is set, the threshold and
        /// sensitivity callbacks return early, so copying a zone's values into the dependency
        /// properties is neither written back into that zone nor reported as a change.
        /// </summary>
        private bool m_isInitializing;
        /// <summary>
        /// Detection configuration whose Zones list the test items mirror. MotionZone is expected
        /// to be one of these zones for the current test item to be found.
        /// </summary>
        private IMotionDetection m_motionDetection;

        /// <summary>
        /// One test item per entry of m_motionDetection.Zones, in the same order, so an index into
        /// Zones is also an index into this list. UpdateMotionZoneTestItems rebuilds it and Dispose
        /// sets it to null.
        /// </summary>
        private IList<MotionZoneTestItem> m_motionZoneTestItems = new List<MotionZoneTestItem>();
        /// <summary>
        /// Starts in edit mode. The mode methods below store the new value here before calling
        /// PreviewModeChanged and setting IsTesting, because both of those read it.
        /// </summary>
        private PreviewMode m_previewMode = PreviewMode.EditCurrent;
        /// <summary>
        /// Set on entering TestAll. While true, the mask shown is built from all zones, motion
        /// results are spread over every test item, and drawn masks are not copied into MotionZone.
        /// Only a return to EditCurrent clears it.
        /// </summary>
        private bool m_showAllMotionZones;
        /// <summary>
        /// Set on entering ViewAll. The mask shown is an all-clear map of the current zone's size,
        /// and drawn masks are ignored. Only a return to EditCurrent clears it.
        /// </summary>
        private bool m_showNoMotionZones;
        /// <summary>
        /// Video surface that shows the mask and runs detection. SetVideoMotion supplies it and
        /// Dispose disposes it.
        /// </summary>
        private IVideoMotion m_videoMotion;

        /// <summary>
        /// Source of the system configuration read by UpdateCustomEvents, so Initialize must run
        /// before a zone is loaded.
        /// </summary>
        private IWorkspace m_workspace;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Changing this value runs OnAreIrregularZoneShapeSupportedChanged, which pushes it to the
        /// video surface and may reset the drawing tool and learning mode.
        /// </summary>
        public static readonly DependencyProperty AreIrregularZoneShapeSupportedProperty =
            DependencyProperty.Register("AreIrregularZoneShapeSupported", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false, OnPropertyAreIrregularZoneShapeSupportedChanged));

        public static readonly DependencyProperty AreMotionZonesSupportedProperty =
            DependencyProperty.Register("AreMotionZonesSupported", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false, OnPropertyAreMotionZonesSupportedChanged));

        public static readonly DependencyProperty AreThresholdEnabledProperty =
            DependencyProperty.Register("AreThresholdEnabled", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsThresholdOffEnabledProperty =
            DependencyProperty.Register("IsThresholdOffEnabled", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        /// <summary>
        /// Test item of the zone being edited. The single-zone branch of
        /// OnVideoMotionMotionDetected writes motion results into it.
        /// </summary>
        public static readonly DependencyProperty CurrentMotionZoneTestItemProperty =
            DependencyProperty.Register("CurrentMotionZoneTestItem", typeof(MotionZoneTestItem), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsLearingModeEnabledProperty =
            DependencyProperty.Register("IsLearingModeEnabled", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false, OnPropertyIsLearingModeEnabledChanged));

        public static readonly DependencyProperty IsSoftwareDetectionSupportedProperty =
            DependencyProperty.Register("IsSoftwareDetectionSupported", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTestingAllProperty =
            DependencyProperty.Register("IsTestingAll", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTestingCurrentProperty =
            DependencyProperty.Register("IsTestingCurrent", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        /// <summary>
        /// The callback for IsTesting derives IsTestingCurrent, IsTestingAll and IsViewingAll from
        /// m_previewMode.
        /// </summary>
        public static readonly DependencyProperty IsTestingProperty =
            DependencyProperty.Register("IsTesting", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false, OnPropertyIsTestingChanged));

        public static readonly DependencyProperty IsViewingAllProperty =
            DependencyProperty.Register("IsViewingAll", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        public static readonly DependencyProperty MotionOffThresholdBlocksProperty =
            DependencyProperty.Register("MotionOffThresholdBlocks", typeof(string), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Both thresholds are decimals here. Their callbacks copy them into MotionZone as doubles.
        /// </summary>
        public static readonly DependencyProperty MotionOffThresholdProperty =
            DependencyProperty.Register("MotionOffThreshold", typeof(decimal), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(0m, OnPropertyMotionOffThresholdChanged));

        public static readonly DependencyProperty MotionOnThresholdBlocksProperty =
            DependencyProperty.Register("MotionOnThresholdBlocks", typeof(string), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MotionOnThresholdProperty =
            DependencyProperty.Register("MotionOnThreshold", typeof(decimal), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(0m, OnPropertyMotionOnThresholdChanged));

        /// <summary>
        /// Overall count of blocks with motion, copied from every MotionDetected event.
        /// </summary>
        public static readonly DependencyProperty TotalMotionBlockCountProperty =
            DependencyProperty.Register("TotalMotionBlockCount", typeof(int), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(0));

        /// <summary>
        /// Is video ready to be displayed
        /// </summary>
        public static readonly DependencyProperty IsVideoReadyProperty =
           DependencyProperty.Register("IsVideoReady", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));

        /// <summary>
        /// Sensitivity of the motion detector
        /// </summary>
        public static readonly DependencyProperty SensitivityProperty =
            DependencyProperty.Register("Sensitivity", typeof(uint), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(0u, OnPropertySensitivityChanged));

        public static readonly DependencyProperty IsSensitivityByZoneSupportedProperty =
            DependencyProperty.Register("IsSensitivityByZoneSupported", typeof(bool), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(false));


        /// <summary>
        /// The monitored recording channel, when there is no communication with device the recording indicator should be stopped
        /// </summary>
        public static readonly DependencyProperty RecordingProperty =
            DependencyProperty.Register("Recording", typeof(RecordingState), typeof(MotionZoneConfigurationCtl), new PropertyMetadata(RecordingState.Stop));
        #endregion

        #region Events
        /// <summary>
        /// Event fired when the motion zone is modified
        /// </summary>
        public event EventHandler MotionDetectionZoneChanged;
        #endregion

        #region Constructors
        public MotionZoneConfigurationCtl()
        {
            InitializeComponent();

            // Points the button's context menu at the button itself, so WPF places the menu
            // relative to it.
            m_btnTesting.ContextMenu.PlacementTarget = m_btnTesting;
        }


        #endregion

        /// <summary>
        /// Gets or sets the sensitivity of the motion detector.
        /// </summary>
        public uint Sensitivity
        {
            get
            {
                return (uint)GetValue(SensitivityProperty);
            }
            set
            {
                SetValue(SensitivityProperty, value);
            }
        }

        /// <summary>
        /// Sets the configuration page to allow the use of irregular zones on non-hardware competent motion detection.
        /// </summary>
        public bool AreIrregularZoneShapeSupported
        {
            get
            {
                return (bool)GetValue(AreIrregularZoneShapeSupportedProperty);
            }
            set
            {
                SetValue(AreIrregularZoneShapeSupportedProperty, value);
            }
        }

        /// <summary>
        /// Sets the configuration page to allow the use of multiple zones for non-hardware competent motion detection.
        /// </summary>
        public bool AreMotionZonesSupported
        {
            get
            {
                return (bool)GetValue(AreMotionZonesSupportedProperty);
            }
            set
            {
                SetValue(AreMotionZonesSupportedProperty, value);
            }
        }

        /// <summary>
        /// Setting this to false will hide the motion threshold sliders.
        /// </summary>
        public bool AreThresholdEnabled
        {
            get
            {
                return (bool)GetValue(AreThresholdEnabledProperty);
            }
            set
            {
                SetValue(AreThresholdEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the off threshold is enabled
        /// </summary>
        public bool IsThresholdOffEnabled
        {
            get
            {
                return (bool)GetValue(IsThresholdOffEnabledProperty);
            }
            set
            {
                SetValue(IsThresholdOffEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sensitivity by mask is supported
        /// </summary>
        public bool IsSensitivityByZoneSupported
        {
            get
            {
                return (bool)GetValue(IsSensitivityByZoneSupportedProperty);
            }
            set
            {
                SetValue(IsSensitivityByZoneSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the capabilities for the motion detection configuration.
        /// </summary>
        public MotionDetectionCapabilities Capabilities
        {
            set
            {
                m_capabilities = value;
                // The flags are also reapplied in the MotionDetection setter. The method returns
                // early until m_motionDetection is set, so whichever of the two setters runs last
                // applies the flags.
                CheckMotionDetectionCapabilities();
            }
        }

        /// <summary>
        /// Gets or sets the learning mode.
        /// </summary>
        public bool IsLearingModeEnabled
        {
            get
            {
                return (bool)GetValue(IsLearingModeEnabledProperty);
            }
            set
            {
                SetValue(IsLearingModeEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether software detection is supported.
        /// </summary>
        public bool IsSoftwareDetectionSupported
        {
            get
            {
                return (bool)GetValue(IsSoftwareDetectionSupportedProperty);
            }
            set
            {
                SetValue(IsSoftwareDetectionSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current motion zone is being tested or all motion zones.
        /// </summary>
        public bool IsTesting
        {
            get
            {
                return (bool)GetValue(IsTestingProperty);
            }
            set
            {
                SetValue(IsTestingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all motion zones are being tested.
        /// </summary>
        public bool IsTestingAll
        {
            get
            {
                return (bool)GetValue(IsTestingAllProperty);
            }
            set
            {
                SetValue(IsTestingAllProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current motion zone is being tested.
        /// </summary>
        public bool IsTestingCurrent
        {
            get
            {
                return (bool)GetValue(IsTestingCurrentProperty);
            }
            set
            {
                SetValue(IsTestingCurrentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all motion zones are being viewed.
        /// </summary>
        public bool IsViewingAll
        {
            get
            {
                return (bool)GetValue(IsViewingAllProperty);
            }
            set
            {
                SetValue(IsViewingAllProperty, value);
            }
        }

        /// <summary>
        /// Sets the instance of the video motion detection control
        /// </summary>
        public IMotionDetection MotionDetection
        {
            set
            {
                m_motionDetection = value;
                // The test items are rebuilt first so they match the new Zones list before the
                // capability flags are recomputed.
                UpdateMotionZoneTestItems();
                CheckMotionDetectionCapabilities();

                // A disabled configuration ends any running test, going back to edit mode, and
                // stops the video. An enabled one plays live video.
                if (m_motionDetection.Enabled)
                {
                    m_videoMotion.PlayLive();
                }
                else
                {
                    OnButtonStopClicked(this, null);
                    m_videoMotion.Stop();
                }

                // Restarting picks up the new configuration's sensitivity, consecutive frame
                // count, detector mode and H.264 weights, which StartMotionDetection reads only
                // when it starts.
                if (m_videoMotion != null && m_videoMotion.IsMotionDetectionEnabled)
                {
                    StopMotionDetection();
                    StartMotionDetection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the motion off threshold.
        /// </summary>
        public decimal MotionOffThreshold
        {
            get
            {
                return (decimal)GetValue(MotionOffThresholdProperty);
            }
            set
            {
                SetValue(MotionOffThresholdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Motion Off Threshold in nb of blocks.
        /// </summary>
        public string MotionOffThresholdBlocks
        {
            get
            {
                return (string)GetValue(MotionOffThresholdBlocksProperty);
            }
            set
            {
                SetValue(MotionOffThresholdBlocksProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the motion on threshold.
        /// </summary>
        public decimal MotionOnThreshold
        {
            get
            {
                return (decimal)GetValue(MotionOnThresholdProperty);
            }
            set
            {
                SetValue(MotionOnThresholdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Motion On Threshold in nb of blocks.
        /// </summary>
        public string MotionOnThresholdBlocks
        {
            get
            {
                return (string)GetValue(MotionOnThresholdBlocksProperty);
            }
            set
            {
                SetValue(MotionOnThresholdBlocksProperty, value);
            }
        }

        /// <summary>
        /// Gets the currently active motion zone.
        /// </summary>
        public IMotionDetectionZone MotionZone { get; private set; }

        /// <summary>
        /// Gets or sets the number of active blocks.
        /// </summary>
        public int TotalMotionBlockCount
        {
            get
            {
                return (int)GetValue(TotalMotionBlockCountProperty);
            }
            set
            {
                SetValue(TotalMotionBlockCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the test item of the current motion zone.
        /// </summary>
        internal MotionZoneTestItem CurrentMotionZoneTestItem
        {
            get
            {
                return (MotionZoneTestItem)GetValue(CurrentMotionZoneTestItemProperty);
            }
            set
            {
                SetValue(CurrentMotionZoneTestItemProperty, value);
            }
        }

        /// <summary>
        /// True to indicate that the video can be displayed
        /// </summary>
        public bool IsVideoReady
        {
            get
            {
                return (bool)GetValue(IsVideoReadyProperty);
            }
            set
            {
                SetValue(IsVideoReadyProperty, value);
            }
        }



        /// <summary>
        /// Get or set whether this device is currently recording
        /// </summary>
        public RecordingState Recording
        {
            get
            {
                return (RecordingState)GetValue(RecordingProperty);
            }
            set
            {
                SetValue(RecordingProperty, value);
            }
        }
        #region Public Methods
        /// <summary>
        /// Disposes the object and all its resources.
        /// </summary>
        public void Dispose()
        {
            // Handlers are removed before the surface is disposed so its events no longer reach
            // this control. Nulling the field makes a second Dispose skip this block.
            if (m_videoMotion != null)
            {
                UnsubscribeVideoMotion();
                m_videoMotion.Dispose();
                m_videoMotion = null;
            }

            // Clearing and nulling makes a second Dispose skip this block as well.
            if (m_motionZoneTestItems != null)
            {
                m_motionZoneTestItems.Clear();
                m_motionZoneTestItems = null;
            }
        }
        #endregion

        #region Dependency Property Callbacks
        /// <summary>
        /// The static callbacks below forward changes to instance methods. The type check makes
        /// them do nothing when the changed object is not this control, such as a
        /// MotionZoneTestItem, whose threshold properties register the same two callbacks.
        /// </summary>
        private static void OnPropertySensitivityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnSensitivityChanged();
            }
        }

        private static void OnPropertyAreIrregularZoneShapeSupportedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnAreIrregularZoneShapeSupportedChanged();
            }
        }

        private static void OnPropertyAreMotionZonesSupportedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnAreMotionZonesSupportedChanged();
            }
        }

        private static void OnPropertyIsLearingModeEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnIsLearingModeEnabledChanged();
            }
        }

        private static void OnPropertyIsTestingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnIsTestingChanged();
            }
        }

        private static void OnPropertyMotionOffThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnMotionOffThresholdChanged();
            }
        }

        private static void OnPropertyMotionOnThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MotionZoneConfigurationCtl ctrl)
            {
                ctrl.OnMotionOnThresholdChanged();
            }
        }

        /// <summary>
        /// Copies the new sensitivity into the edited zone and reports the change, except while a
        /// zone is being loaded.
        /// </summary>
        private void OnSensitivityChanged()
        {
            if (m_isInitializing)
            {
                return;
            }

            MotionZone.Sensitivity = Sensitivity;
            OnMotionDetectionZoneChanged();
        }

        /// <summary>
        /// Whenever support changes, an active pen or eraser tool is reset to none and the toggle
        /// buttons are resynced. Losing support also turns learning mode off, which stops detection
        /// through its own callback.
        /// </summary>
        private void OnAreIrregularZoneShapeSupportedChanged()
        {
            m_videoMotion.AreIrregularShapesSupported = AreIrregularZoneShapeSupported;

            if (m_videoMotion.DrawingMode == VideoMotionDrawingMode.Pen || m_videoMotion.DrawingMode == VideoMotionDrawingMode.Eraser)
            {
                m_videoMotion.DrawingMode = VideoMotionDrawingMode.None;
                UpdateDrawingTools();
            }
            if (!AreIrregularZoneShapeSupported)
            {
                IsLearingModeEnabled = false;
            }
        }

        /// <summary>
        /// Losing zone support clears the drawing tool so nothing more can be drawn. Gaining it
        /// leaves the tool as it was.
        /// </summary>
        private void OnAreMotionZonesSupportedChanged()
        {
            if (!AreMotionZonesSupported)
            {
                m_videoMotion.DrawingMode = VideoMotionDrawingMode.None;
                UpdateDrawingTools();
            }
        }
        /// <summary>
        /// These mask buttons edit the mask on the video surface. MotionZone itself changes only
        /// through OnVideoMotionMaskChanged.
        /// </summary>
        private void OnButtonClearMaskClicked(object sender, RoutedEventArgs e)
        {
            m_videoMotion.ClearMask();
        }

        /// <summary>
        /// Each drawing-mode button sets the tool on the surface, then resyncs the three toggle
        /// buttons so only the chosen one stays checked.
        /// </summary>
        private void OnButtonEraseModeClicked(object sender, RoutedEventArgs e)
        {
            m_videoMotion.DrawingMode = VideoMotionDrawingMode.Eraser;
            UpdateDrawingTools();
        }

        private void OnButtonFillMaskClicked(object sender, RoutedEventArgs e)
        {
            m_videoMotion.FillMask();
        }

        private void OnButtonInvertMaskClicked(object sender, RoutedEventArgs e)
        {
            m_videoMotion.InvertMask();
        }

        private void OnButtonPenModeClicked(object sender, RoutedEventArgs e)
        {
            m_videoMotion.DrawingMode = VideoMotionDrawingMode.Pen;
            UpdateDrawingTools();
        }

        private void OnButtonRectangleModeClicked(object sender, RoutedEventArgs e)
        {
            m_videoMotion.DrawingMode = VideoMotionDrawingMode.Rectangle;
            UpdateDrawingTools();
        }

        /// <summary>
        /// The stop, test, test-all and view-all buttons map directly to the public mode methods
        /// further down.
        /// </summary>
        private void OnButtonStopClicked(object sender, RoutedEventArgs e)
        {
            StopTest();
        }

        private void OnButtonTestAllClicked(object sender, RoutedEventArgs e)
        {
            TestAllZones();
        }

        private void OnButtonTestZoneClicked(object sender, RoutedEventArgs e)
        {
            TestZone();
        }

        private void OnButtonViewAllClicked(object sender, RoutedEventArgs e)
        {
            ViewAllMotion();
        }

        /// <summary>
        /// The learning flag is set before detection starts and cleared only after it stops.
        /// StartMotionDetection does nothing if detection is already running.
        /// </summary>
        private void OnIsLearingModeEnabledChanged()
        {
            if (IsLearingModeEnabled)
            {
                m_videoMotion.IsLearningMode = true;
                StartMotionDetection();
            }
            else
            {
                StopMotionDetection();
                m_videoMotion.IsLearningMode = false;
            }
        }

        /// <summary>
        /// m_previewMode must already hold the new mode here. Every mode method sets it before
        /// changing IsTesting.
        /// </summary>
        private void OnIsTestingChanged()
        {
            IsTestingCurrent = m_previewMode == PreviewMode.TestCurrent;
            IsTestingAll = m_previewMode == PreviewMode.TestAll;
            IsViewingAll = m_previewMode == PreviewMode.ViewAll;
        }

        /// <summary>
        /// Every edit path ends here. The test items are rebuilt so their block counts and
        /// thresholds in blocks reflect the edit, then listeners are told.
        /// </summary>
        private void OnMotionDetectionZoneChanged()
        {
            UpdateMotionZoneTestItems();
            MotionDetectionZoneChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts the set bits in the zone map, then raises MotionOnThreshold to at least one
        /// block's share of them as a percentage. Raising it goes through the property callback,
        /// which writes the zone and reports a change before the report at the end.
        /// </summary>
        private void OnMotionMaskChanged()
        {
            int numberOfActives = 0;
            for (int i = 0; i < MotionZone.Map.Count; i++)
            {
                if (MotionZone.Map[i])
                {
                    numberOfActives++;
                }
            }
            var minMotionOnThreshold = 0.01m;
            if (numberOfActives > 0)
            {
                // With 20 active blocks the floor is 1 / 20 * 100 = 5, so an on threshold of 3
                // becomes 5 and 8 stays. With no active block the floor stays 0.01.
                minMotionOnThreshold = 1.0m / numberOfActives * 100.0m;
            }

            if (MotionOnThreshold < minMotionOnThreshold)
            {
                MotionOnThreshold = minMotionOnThreshold;
            }

            OnMotionDetectionZoneChanged();
        }

        /// <summary>
        /// Copies the off threshold into the zone as a double and reports it. This is skipped while
        /// a zone is loading.
        /// </summary>
        private void OnMotionOffThresholdChanged()
        {
            if (m_isInitializing)
            {
                return;
            }

            MotionZone.MotionOffThreshold = (double)MotionOffThreshold;
            OnMotionDetectionZoneChanged();
        }

        private void OnMotionOnThresholdChanged()
        {
            if (m_isInitializing)
            {
                return;
            }

            MotionZone.MotionOnThreshold = (double)MotionOnThreshold;
            OnMotionDetectionZoneChanged();
        }

        /// <summary>
        /// When the off slider loses focus above the on value, on is raised to match, keeping off
        /// at or below on. The on slider's handler does the reverse by lowering off. The check runs
        /// on focus loss, not on every slider move.
        /// </summary>
        private void OnSliderMotionOffThresholdLostFocus(object sender, RoutedEventArgs e)
        {
            if (MotionOffThreshold > MotionOnThreshold)
            {
                MotionOnThreshold = MotionOffThreshold;
            }
        }

        private void OnSliderMotionOnThresholdLostFocus(object sender, RoutedEventArgs e)
        {
            if (MotionOnThreshold < MotionOffThreshold)
            {
                MotionOffThreshold = MotionOnThreshold;
            }
        }

        /// <summary>
        /// Only edits made in EditCurrent reach the zone. In test or view modes the mask shown is
        /// not the zone's own.
        /// </summary>
        private void OnVideoMotionMaskChanged(object sender, MotionMaskChangedEventArgs e)
        {
            if (m_previewMode != PreviewMode.EditCurrent)
            {
                return;
            }

            var mask = m_videoMotion.Mask;
            // The zone is written only when drawing is allowed and the mask differs from the
            // stored map, so an unchanged mask raises no change event.
            if (m_videoMotion.CanDraw && DidMotionMaskChange(mask))
            {
                // Block size is stream size divided by mask size, truncated. A 1280 by 720 stream
                // with a 40 by 30 mask gives blocks of 32 by 24 pixels.
                var macroBlockWidth = (int)(m_videoMotion.VideoViewer.StreamDimension.Width / mask.Width);
                var macroBlockHeight = (int)(m_videoMotion.VideoViewer.StreamDimension.Height / mask.Height);

                // Map, dimensions and block sizes are all replaced before OnMotionMaskChanged
                // checks the on threshold against the new count of active blocks.
                MotionZone.Map = new BitArray(mask.Values);
                MotionZone.MapWidth = (uint)mask.Width;
                MotionZone.MapHeight = (uint)mask.Height;
                MotionZone.MacroBlockWidth = (uint)macroBlockWidth;
                MotionZone.MacroBlockHeight = (uint)macroBlockHeight;
                OnMotionMaskChanged();
            }
        }

        /// <summary>
        /// In TestAll, results are matched to test items by position, which relies on
        /// m_motionZoneTestItems following the order of m_motionDetection.Zones. A zone missing
        /// from the counts keeps its previous block count, but its active flag is still refreshed.
        /// </summary>
        private void OnVideoMotionMotionDetected(object sender, MotionDetectedEventArgs e)
        {
            if (m_showAllMotionZones)
            {
                int actualItem = 0;
                foreach (var zone in m_motionDetection.Zones)
                {
                    if (e.MotionZonesBlockCount.ContainsKey(zone))
                    {
                        m_motionZoneTestItems[actualItem].MotionBlockCount = e.MotionZonesBlockCount[zone];
                    }
                    m_motionZoneTestItems[actualItem].IsActive = e.ActiveZones.Contains(zone);
                    actualItem++;
                }
            }
            else
            {
                // In single-zone modes each reported count is written into the current item in
                // turn, so with several entries the last one enumerated remains. The item is
                // active when any zone is reported active.
                if (e.MotionZonesBlockCount.Count > 0)
                {
                    foreach (int blockCount in e.MotionZonesBlockCount.Values)
                    {
                        CurrentMotionZoneTestItem.MotionBlockCount = blockCount;
                    }
                }
                CurrentMotionZoneTestItem.IsActive = e.ActiveZones.Count > 0;
            }
            // Updated on every event, in all modes.
            TotalMotionBlockCount = e.TotalMotionBlockCount;
        }

        private void OnVideoMotionVideoReadyChanged(object sender, EventArgs e)
        {
            IsVideoReady = m_videoMotion.IsVideoReady;
        }

        /// <summary>
        /// Stores the chosen event id in the zone. During UpdateCustomEvents the id is still
        /// stored, but no change is reported.
        /// </summary>
        private void OnMotionOnEventChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedCustomEvent = m_comboMotionOn.SelectedItem as MotionEventItem;
            if (selectedCustomEvent != null)
            {
                MotionZone.MotionOnEvent = (uint)selectedCustomEvent.EventId;

                if (!m_isInitializingEventList)
                {
                    OnMotionDetectionZoneChanged();
                }
            }
        }

        private void OnMotionOffEventChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedCustomEvent = m_comboMotionOff.SelectedItem as MotionEventItem;
            if (selectedCustomEvent != null)
            {
                MotionZone.MotionOffEvent = (uint)selectedCustomEvent.EventId;

                if (!m_isInitializingEventList)
                {
                    OnMotionDetectionZoneChanged();
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Activates the motion zone configuration ctl.
        /// </summary>
        public void Activate()
        {
            // Mode None skips everything. Otherwise the mask is redrawn for the current mode,
            // editing is enabled only in EditCurrent, and the capability flags and tool toggles
            // are resynced.
            if (m_previewMode != PreviewMode.None)
            {
                UpdateMotionDetectionMask();

                m_videoMotion.IsEditing = (m_previewMode == PreviewMode.EditCurrent);
                CheckMotionDetectionCapabilities();
                UpdateDrawingTools();
            }
        }

        /// <summary>
        /// Set video decoder
        /// </summary>
        public void SetVideoMotion(IVideoMotion videoMotion)
        {
            // Only the new surface is subscribed here. Detaching an earlier one is left to
            // ReleaseVideoMotion or Dispose.
            m_videoMotion = videoMotion;
            SubscribeVideoMotion();

            m_videoMotionPresenter.Content = m_videoMotion;

            // In edit mode, learning mode is reset, which through its callback stops detection on
            // the new surface.
            if (m_previewMode == PreviewMode.EditCurrent)
            {
                IsLearingModeEnabled = false;
            }
            // Takes the current readiness now. Later changes arrive through VideoReadyChanged.
            if (m_videoMotion != null)
            {
                IsVideoReady = m_videoMotion.IsVideoReady;
            }
        }

        /// <summary>
        /// Initializes the motion zone configuration ctl.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // Stored only. UpdateCustomEvents reads it when a zone is loaded.
            m_workspace = workspace;
        }

        /// <summary>
        /// Fills both event combos with a no-alarm entry with id 0, one fixed entry per list (1537
        /// for on, 1538 for off) and every custom event of the system configuration. It then
        /// preselects the zone's current on and off events.
        /// </summary>
        private void UpdateCustomEvents()
        {
            m_isInitializingEventList = true;

            // If the system configuration entity is not found, the combos are left untouched.
            var sysConf = m_workspace.Proxy.EntityManager.GetEntity<IBOSystemConfiguration>(Lantedor.Synergis.Common.Guids.SystemConfiguration);
            if (sysConf != null)
            {
                var customEventsOn = new List<MotionEventItem>();
                var customEventsOff = new List<MotionEventItem>();

                if (sysConf.CustomEvents != null)
                {
                    // The same no-alarm item and the same custom event items go into both lists.
                    // MotionEventItem keeps reference equality, so the Union below yields each
                    // shared item once.
                    var noAlarmChecker = new MotionEventItem(0, Lantedor.Sentinel.Resources.TLanguage.GetString(570));
                    customEventsOn.Add(noAlarmChecker);
                    customEventsOff.Add(noAlarmChecker);

                    customEventsOn.Add(new MotionEventItem(1537, Lantedor.Sentinel.Resources.TLanguage.GetString(1458)));
                    customEventsOff.Add(new MotionEventItem(1538, Lantedor.Sentinel.Resources.TLanguage.GetString(1459)));

                    foreach (var omnicastEvent in sysConf.CustomEvents)
                    {
                        var eventItem = new MotionEventItem(omnicastEvent.EventID, omnicastEvent.EventName);
                        customEventsOn.Add(eventItem);
                        customEventsOff.Add(eventItem);
                    }

                    m_comboMotionOn.ItemsSource = customEventsOn;
                    m_comboMotionOff.ItemsSource = customEventsOff;
                }

                var foundMotionOnEvent = false;
                var foundMotionOffEvent = false;

                // Searches both lists together and stops once both ids are matched. The first item
                // with a matching id wins, and an id with no match leaves that combo's selection
                // as it was. Setting SelectedItem raises the selection handlers, which copy the id
                // into MotionZone.
                foreach (var c in customEventsOn.Union(customEventsOff))
                {
                    if (!foundMotionOnEvent && c.EventId == MotionZone.MotionOnEvent)
                    {
                        m_comboMotionOn.SelectedItem = c;
                        foundMotionOnEvent = true;
                    }

                    if (!foundMotionOffEvent && c.EventId == MotionZone.MotionOffEvent)
                    {
                        m_comboMotionOff.SelectedItem = c;
                        foundMotionOffEvent = true;
                    }

                    if (foundMotionOnEvent && foundMotionOffEvent)
                    {
                        break;
                    }
                }

                m_isInitializingEventList = false;
            }
        }

        /// <summary>
        /// Releases the video motion.
        /// </summary>
        public void ReleaseVideoMotion()
        {
            // Detection is stopped while the handlers are still attached. The surface itself is
            // neither disposed nor cleared here.
            StopMotionDetection();
            UnsubscribeVideoMotion();
        }

        /// <summary>
        /// Stops testing motion zones.
        /// </summary>
        public void StopTest()
        {
            // StopTest, TestAllZones, TestZone and ViewAllMotion share one pattern. Each saves the
            // old mode and stores the new one, lets PreviewModeChanged reconfigure the surface and
            // detection, then sets IsTesting so its callback refreshes the mode flags.
            var previousMode = m_previewMode;
            m_previewMode = PreviewMode.EditCurrent;

            PreviewModeChanged(previousMode, m_previewMode);
            IsTesting = false;
        }

        /// <summary>
        /// Tests all the motion zones for motion.
        /// </summary>
        public void TestAllZones()
        {
            var previewMode = m_previewMode;
            m_previewMode = PreviewMode.TestAll;

            PreviewModeChanged(previewMode, m_previewMode);
            IsTesting = true;
        }

        /// <summary>
        /// Tests the current motion zone for motion.
        /// </summary>
        public void TestZone()
        {
            var previewMode = m_previewMode;
            m_previewMode = PreviewMode.TestCurrent;

            PreviewModeChanged(previewMode, m_previewMode);
            IsTesting = true;
        }

        /// <summary>
        /// Updates the displayed motion mask and the affected dependency properties.
        /// </summary>
        public void UpdateMotionDetectionMask()
        {
            // Nothing is drawn until UpdateMotionDetectionZone has loaded a zone.
            if (MotionZone == null)
            {
                return;
            }

            // Detection stops while the mask is replaced. It restarts only in test or view modes,
            // or in learning mode.
            StopMotionDetection();

            m_videoMotion.ResetMask();
            // TestAll shows every zone. ViewAll shows an all-clear map with the current zone's
            // size and bit count. Edit mode and single-zone testing show the current zone.
            if (m_showAllMotionZones)
            {
                m_videoMotion.SetMask(m_motionDetection.Zones);
            }
            else if (m_showNoMotionZones)
            {
                var mapWidth = (int)MotionZone.MapWidth;
                var mapHeight = (int)MotionZone.MapHeight;

                m_videoMotion.SetMask(mapWidth, mapHeight, new BitArray(MotionZone.Map.Length));
            }
            else
            {
                m_videoMotion.SetMask(MotionZone);
            }

            if (m_previewMode == PreviewMode.TestAll || m_previewMode == PreviewMode.TestCurrent || m_previewMode == PreviewMode.ViewAll || IsLearingModeEnabled)
            {
                StartMotionDetection();
            }
        }

        /// <summary>
        /// Updates the motion detection zone to track.
        /// </summary>
        public void UpdateMotionDetectionZone(IMotionDetectionZone detectionZone)
        {
            // m_isInitializing keeps the threshold and sensitivity callbacks from writing values
            // back into the zone while they are copied from it. The finally block clears it even
            // if a step throws.
            m_isInitializing = true;
            try
            {
                MotionZone = detectionZone;

                UpdateCustomEvents();

                // An infinite threshold is shown as 0 instead of being converted, since casting an
                // infinite double to decimal throws an OverflowException.
                MotionOnThreshold = double.IsInfinity(MotionZone.MotionOnThreshold) ? 0 : (decimal)MotionZone.MotionOnThreshold;
                MotionOffThreshold = double.IsInfinity(MotionZone.MotionOffThreshold) ? 0 : (decimal)MotionZone.MotionOffThreshold;
                Sensitivity = detectionZone.Sensitivity;
                CheckMotionDetectionCapabilities();

                // Loading a zone always ends in edit mode. If already editing, learning mode is
                // turned off and the mask redrawn. Otherwise the mode switch through
                // PreviewModeChanged redraws it.
                if (m_previewMode == PreviewMode.EditCurrent)
                {
                    IsLearingModeEnabled = false;
                    UpdateMotionDetectionMask();
                }
                else
                {
                    var previewMode = m_previewMode;
                    m_previewMode = PreviewMode.EditCurrent;

                    PreviewModeChanged(previewMode, m_previewMode);
                    IsTesting = false;
                }
                // The test item for the loaded zone is found by its position in Zones. A zone not
                // in the list leaves the previous item selected.
                if (m_motionDetection != null && m_motionDetection.Zones != null)
                {
                    int index = m_motionDetection.Zones.IndexOf(detectionZone);
                    if (index > -1)
                    {
                        CurrentMotionZoneTestItem = m_motionZoneTestItems[index];
                    }
                }
            }
            finally
            {
                m_isInitializing = false;
            }
        }

        /// <summary>
        /// Views all the motion zones.
        /// </summary>
        public void ViewAllMotion()
        {
            var previewMode = m_previewMode;
            m_previewMode = PreviewMode.ViewAll;

            PreviewModeChanged(previewMode, m_previewMode);
            IsTesting = true;
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// Works out which editing features the UI offers from the configuration and
        /// m_capabilities. When HardwareDetection is false, irregular shapes, thresholds, zones and
        /// the off threshold are all enabled without checking bits. When it is true, each is
        /// enabled only when its capability bit is set, or for the Hide bits, when that bit is
        /// clear.
        /// </summary>
        private void CheckMotionDetectionCapabilities()
        {
            if (m_motionDetection == null)
            {
                return;
            }
            else
            {
                if (m_videoMotion != null)
                {
                    m_videoMotion.AlwaysHideMotionMask = false;
                }
                // Everything is first reset to false. If AreIrregularZoneShapeSupported was true,
                // this runs its callback, which clears a pen or eraser tool and learning mode,
                // before the flags are recomputed.
                AreIrregularZoneShapeSupported = AreThresholdEnabled = AreMotionZonesSupported = IsSoftwareDetectionSupported = false;
                IsSoftwareDetectionSupported = ((m_capabilities & MotionDetectionCapabilities.SoftwareDetector) == MotionDetectionCapabilities.SoftwareDetector);

                if (m_motionDetection.HardwareDetection)
                {
                    AreIrregularZoneShapeSupported = ((m_capabilities & MotionDetectionCapabilities.IrregularZoneShape) == MotionDetectionCapabilities.IrregularZoneShape);
                    AreThresholdEnabled = !((m_capabilities & MotionDetectionCapabilities.HideMotionZoneThreshold) == MotionDetectionCapabilities.HideMotionZoneThreshold);
                    AreMotionZonesSupported = ((m_capabilities & MotionDetectionCapabilities.MotionZone) == MotionDetectionCapabilities.MotionZone);

                    IsThresholdOffEnabled = !((m_capabilities & MotionDetectionCapabilities.HideMotionOffThreshold) == MotionDetectionCapabilities.HideMotionOffThreshold);

                    // DisableSensitivity overrides SensitivityByZone, so with both bits set,
                    // per-zone sensitivity stays off.
                    if ((m_capabilities & MotionDetectionCapabilities.DisableSensitivity) != MotionDetectionCapabilities.DisableSensitivity)
                    {
                        IsSensitivityByZoneSupported = ((m_capabilities & MotionDetectionCapabilities.SensitivityByZone) == MotionDetectionCapabilities.SensitivityByZone);
                    }
                    else
                    {
                        IsSensitivityByZoneSupported = false;
                    }

                    // When the camera application handles zone configuration itself, the surface
                    // always hides the mask. The reset at the top clears this once the condition
                    // no longer holds.
                    if (m_videoMotion != null && m_motionDetection.CameraApplicationHardwareDetection == CameraApplicationHardwareDetection.Enabled && m_motionDetection.MotionAnalyticsConfig.IsZoneConfigHandledByCamera)
                    {
                        m_videoMotion.AlwaysHideMotionMask = true;
                    }
                }
                else
                {
                    AreIrregularZoneShapeSupported = true;
                    AreThresholdEnabled = true;
                    AreMotionZonesSupported = true;
                    IsThresholdOffEnabled = true;
                    IsSensitivityByZoneSupported = false;
                }
            }
        }

        /// <summary>
        /// In all-zone or no-zone display the mask shown is never the zone's own, so it is reported
        /// as unchanged.
        /// </summary>
        private bool DidMotionMaskChange(IMotionMask mask)
        {
            if (m_showAllMotionZones || m_showNoMotionZones)
            {
                return false;
            }

            // A different size or bit count counts as changed without comparing bits. For example,
            // a 40 by 30 mask against a stored 20 by 15 map is reported changed at once.
            bool isSameMask = mask.Width == MotionZone.MapWidth && mask.Height == MotionZone.MapHeight && mask.Values.Length == MotionZone.Map.Length;
            if (isSameMask)
            {
                for (int i = 0; i < mask.Values.Length; i++)
                {
                    if (mask.Values[i] != MotionZone.Map[i])
                    {
                        isSameMask = false;
                        break;
                    }
                }
            }

            return !isSameMask;
        }

        /// <summary>
        /// The steps run in this order: surface flags for the new mode, learning mode off when
        /// leaving edit, detection stopped when leaving a test or view mode, display flags set,
        /// mask redrawn, then detection started for test and view modes. UpdateMotionDetectionMask
        /// may already have started detection, in which case the final start does nothing.
        /// </summary>
        private void PreviewModeChanged(PreviewMode previousMode, PreviewMode currentMode)
        {
            m_videoMotion.IsEditing = currentMode == PreviewMode.EditCurrent;
            m_videoMotion.IsMotionTestMode = currentMode == PreviewMode.TestAll || currentMode == PreviewMode.TestCurrent;
            m_videoMotion.IsMotionViewMode = currentMode == PreviewMode.ViewAll;

            // Turn off learning mode if we left editing mode
            if (previousMode == PreviewMode.EditCurrent)
            {
                IsLearingModeEnabled = false;
            }

            // Stop motion detection test if we left an non editing mode
            if (previousMode == PreviewMode.TestCurrent || previousMode == PreviewMode.TestAll || previousMode == PreviewMode.ViewAll)
            {
                StopMotionDetection();
            }

            // Show all zones if test all motion zones mode
            if (currentMode == PreviewMode.TestAll)
            {
                m_showAllMotionZones = true;
            }

            // Show no zone when viewing all motion
            if (currentMode == PreviewMode.ViewAll)
            {
                m_showNoMotionZones = true;
            }

            // Hide all zone if not test all motion zones mode
            if (currentMode == PreviewMode.EditCurrent)
            {
                m_showAllMotionZones = m_showNoMotionZones = false;
            }

            // Update the displayed zone mask (self or all)
            UpdateMotionDetectionMask();

            // Start motion detection if we enter a test or view mode
            if (currentMode == PreviewMode.TestCurrent || currentMode == PreviewMode.TestAll || currentMode == PreviewMode.ViewAll)
            {
                StartMotionDetection();
            }
        }

        /// <summary>
        /// Starts only when not already running, so repeated calls do nothing more. The H.264
        /// weights are applied first so they are in place when detection starts. m_motionDetection
        /// must be set before this runs.
        /// </summary>
        private void StartMotionDetection()
        {
            if (m_videoMotion != null && !m_videoMotion.IsMotionDetectionEnabled)
            {
                if (m_motionDetection.IsH264)
                {
                    m_videoMotion.SetH264MotionCoefficient(m_motionDetection.H264LumaWeight,
                                                           m_motionDetection.H264ChromaWeight,
                                                           m_motionDetection.H264VectorWeight,
                                                           m_motionDetection.H264MacroBlockWeight);
                }

                m_videoMotion.StartMotionDetection(m_motionDetection.Sensitivity, m_motionDetection.ConsecutiveFrame, m_motionDetection.MotionDetectorMode);
            }
        }

        /// <summary>
        /// Stops only a running detector, so callers can call it before any mask or mode change.
        /// </summary>
        private void StopMotionDetection()
        {
            if (m_videoMotion != null && m_videoMotion.IsMotionDetectionEnabled)
            {
                m_videoMotion.StopMotionDetection();
            }
        }

        /// <summary>
        /// Subscribe and Unsubscribe handle the same three handlers, and both skip a null surface.
        /// </summary>
        private void SubscribeVideoMotion()
        {
            if (m_videoMotion != null)
            {
                m_videoMotion.MotionMaskChanged += OnVideoMotionMaskChanged;
                m_videoMotion.MotionDetected += OnVideoMotionMotionDetected;
                m_videoMotion.VideoReadyChanged += OnVideoMotionVideoReadyChanged;
            }
        }

        private void UnsubscribeVideoMotion()
        {
            if (m_videoMotion != null)
            {
                m_videoMotion.MotionMaskChanged -= OnVideoMotionMaskChanged;
                m_videoMotion.MotionDetected -= OnVideoMotionMotionDetected;
                m_videoMotion.VideoReadyChanged -= OnVideoMotionVideoReadyChanged;
            }
        }

        private void UpdateDrawingTools()
        {
            m_togglePen.IsChecked = (m_videoMotion.DrawingMode == VideoMotionDrawingMode.Pen);
            m_toggleEraser.IsChecked = (m_videoMotion.DrawingMode == VideoMotionDrawingMode.Eraser);
            m_toggleRectangle.IsChecked = (m_videoMotion.DrawingMode == VideoMotionDrawingMode.Rectangle);
        }

        /// <summary>
        /// Rebuilds the test items from m_motionDetection.Zones in order, named with the localized
        /// label and a 1-based number, such as "label 1", "label 2". BlockCount is the number of
        /// set map bits, and both thresholds are converted to block counts with
        /// GetMotionThresholdInBlocks.
        /// </summary>
        private void UpdateMotionZoneTestItems()
        {
            m_motionZoneTestItems.Clear();
            // The items control is detached here and reattached at the end so it shows the rebuilt
            // contents of the same list instance.
            m_motionZoneTestItemsControl.ItemsSource = null;

            var labelMotionZone = Lantedor.Sentinel.Resources.TLanguage.GetString(6843);

            foreach (var motionZone in m_motionDetection.Zones)
            {
                int blockCount = 0;
                for (int i = 0; i < motionZone.Map.Length; i++)
                {
                    if (motionZone.Map[i])
                    {
                        blockCount++;
                    }
                }

                var testItem = new MotionZoneTestItem();
                var zoneName = string.Format("{0} {1}", labelMotionZone, m_motionZoneTestItems.Count + 1);
                testItem.MotionZoneName = zoneName;
                testItem.BlockCount = blockCount;
                testItem.MotionOffThreshold = (decimal)MotionDetectionZoneXml.GetMotionThresholdInBlocks(motionZone.MotionOffThreshold, motionZone.Map);
                testItem.MotionOnThreshold = (decimal)MotionDetectionZoneXml.GetMotionThresholdInBlocks(motionZone.MotionOnThreshold, motionZone.Map);

                m_motionZoneTestItems.Add(testItem);
            }

            // Reselects the current zone's item. If MotionZone is not in Zones, the current item
            // is left as it was.
            int index = m_motionDetection.Zones.IndexOf(MotionZone);
            if (index > -1)
            {
                if (index < m_motionZoneTestItems.Count)
                {
                    CurrentMotionZoneTestItem = m_motionZoneTestItems[index];
                }
            }

            m_motionZoneTestItemsControl.ItemsSource = m_motionZoneTestItems;
        }
        #endregion
        #endregion

        #region Nested Types
        /// <summary>
        /// Event that can be selected for the motion on and motion off notifications.
        /// </summary>
        internal sealed class MotionEventItem
        {
            /// <summary>
            /// Id and name are fixed at construction. The id is compared with the zone's event ids
            /// and the name is shown in the combo boxes. There is no Equals override, so two items
            /// are equal only when they are the same object.
            /// </summary>
            public MotionEventItem(int id, string name)
            {
                EventId = id;
                EventName = name;
            }

            public int EventId { get; private set; }

            public string EventName { get; private set; }
        }
        #endregion

        #region Private Enums
        /// <summary>
        /// Used to know in which mode the motion zone configuration is.
        /// </summary>
        private enum PreviewMode
        {
            ViewAll,     // View all motion zones
            EditCurrent, // View the current motion zone in edition mode
            TestCurrent, // Test the current motion zone
            TestAll,     // Test all the motion zones for motion
            None         // No Motion Zone
        }
        #endregion

    }
}
